using System.Collections.Generic;

namespace RENSAREN.CLSJVM.LookingGlass
{
    /// <summary>
    /// The parameters of a JVM method descriptor like "(I[Ljava/lang/String;)V".
    /// </summary>
    public class MethodDescriptor
    {
        #region Constructors

        public MethodDescriptor(string descriptor)
        {
            int index = descriptor.IndexOf('(') + 1;
            while (descriptor[index] != ')')
            {
                parameters.Add(MethodArgument.Read(descriptor, ref index));
            }
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// The descriptor's own argument objects, in order.
        /// </summary>
        public List<MethodArgument> GetParameters()
        {
            return parameters;
        }

        public void AddParameter(MethodArgument argument)
        {
            parameters.Add(argument);
        }

        #endregion // Methods

        #region Fields

        private readonly List<MethodArgument> parameters = new List<MethodArgument>();

        #endregion // Fields
    }
}
