using System;

namespace RENSAREN.CLSJVM.RefResolution
{
    /// <summary>
    /// Thrown when no such method can be found in a class. 
    /// </summary>
    public class NoSuchMethodException : Exception
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public NoSuchMethodException() : base()
        {
        }

        /// <summary>
        /// Constructor with Message
        /// </summary>
        /// <param name="message">Exception Message</param>
        public NoSuchMethodException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructs a new NoSuchMethodException with the
        /// specified message and cause.
        /// </summary>
        /// <param name="message">Exception Message</param>
        /// <param name="innerException">Inner Exception Info</param>
        public NoSuchMethodException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
