using System;

namespace RENSAREN.CLSJVM.RefResolution
{
    /// <summary>
    /// Signals an IO Exception similar to Java's IOException.
    /// </summary>
    public class JVMIOException : Exception
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public JVMIOException() : base()
        {
        }

        /// <summary>
        /// Constructor with Message
        /// </summary>
        /// <param name="message">Exception Message</param>
        public JVMIOException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructs a new JVMIOException with the
        /// specified message and cause.
        /// </summary>
        /// <param name="message">Exception Message</param>
        /// <param name="innerException">Inner Exception Info</param>
        public JVMIOException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
