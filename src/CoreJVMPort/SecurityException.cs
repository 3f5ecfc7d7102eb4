using System;

namespace RENSAREN.CLSJVM.RefResolution
{
    /// <summary>
    /// Signals a Security Exception similar to Java's SecurityException.
    /// </summary>
    public class SecurityException : Exception
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public SecurityException() : base()
        {
        }

        /// <summary>
        /// Constructor with Message
        /// </summary>
        /// <param name="message">Exception Message</param>
        public SecurityException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructs a new SecurityException with the
        /// specified message and cause.
        /// </summary>
        /// <param name="message">Exception Message</param>
        /// <param name="innerException">Inner Exception Info</param>
        public SecurityException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
