using System;

namespace RENSAREN.CLSJVM.RefResolution
{
    /// <summary>
    /// Signals an Illegal Access Exception similar to Java's version.
    /// </summary>
    public class IllegalAccessException : Exception
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public IllegalAccessException() : base()
        {
        }

        /// <summary>
        /// Constructor with Message
        /// </summary>
        /// <param name="message">Exception Message</param>
        public IllegalAccessException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructs a new IllegalAccessException with the
        /// specified message and cause.
        /// </summary>
        /// <param name="message">Exception Message</param>
        /// <param name="innerException">Inner Exception Info</param>
        public IllegalAccessException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
