using System;

namespace RENSAREN.CLSJVM.RefResolution
{
    /// <summary>
    /// Class JVM's Class Not Found Exception
    /// </summary>
    public class ClassNotFoundException : SystemException
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ClassNotFoundException() : base()
        {
        }

        /// <summary>
        /// Constructor with Message
        /// </summary>
        /// <param name="message">Exception Message</param>
        public ClassNotFoundException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructs a new ClassNotFoundException with the
        /// specified message and cause.
        /// </summary>
        /// <param name="message">Exception Message</param>
        /// <param name="innerException">Inner Exception Info</param>
        public ClassNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
