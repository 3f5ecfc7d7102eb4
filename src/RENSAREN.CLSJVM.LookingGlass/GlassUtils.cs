using System.Collections.Generic;
using RENSAREN.CLSJVM.RefResolution;

namespace RENSAREN.CLSJVM.LookingGlass
{
    /// <summary>
    /// Reads Java names out of field descriptors.
    /// </summary>
    public static class GlassUtils
    {
        #region Methods

        /// <summary>
        /// The Java name of the descriptor's element type: "java.lang.String", "int".
        /// </summary>
        public static string FindType(string descriptor)
        {
            MethodArgument argument = Read(descriptor);
            string result = argument.ClassName;

            foreach (KeyValuePair<string, char> primitive in DescriptorGenerator.PrimitiveCodes)
            {
                if (primitive.Value == argument.TypeCode)
                {
                    result = primitive.Key;
                }
            }
            return result;
        }

        /// <summary>
        /// The number of array dimensions of the descriptor.
        /// </summary>
        public static int FindDimension(string descriptor)
        {
            return Read(descriptor).Dimensions;
        }

        /// <summary>
        /// The type as the source writes it: "java.lang.String[]".
        /// </summary>
        public static string FindFieldSourceView(string descriptor)
        {
            return new TypeData(FindType(descriptor), false, FindDimension(descriptor)).ToString();
        }

        private static MethodArgument Read(string descriptor)
        {
            int index = 0;
            return MethodArgument.Read(descriptor, ref index);
        }

        #endregion // Methods
    }
}
