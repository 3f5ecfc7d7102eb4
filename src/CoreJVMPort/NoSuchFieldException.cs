using System;

namespace RENSAREN.CLSJVM.RefResolution
{
    /// <summary>
    /// Thrown when no such field can be found in a class. 
    /// </summary>
    public class NoSuchFieldException : Exception
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public NoSuchFieldException() : base()
        {
        }

        /// <summary>
        /// Constructor with Message
        /// </summary>
        /// <param name="message">Exception Message</param>
        public NoSuchFieldException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructs a new NoSuchFieldException with the
        /// specified message and cause.
        /// </summary>
        /// <param name="message">Exception Message</param>
        /// <param name="innerException">Inner Exception Info</param>
        public NoSuchFieldException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
