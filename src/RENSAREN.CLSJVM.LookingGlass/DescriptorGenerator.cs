using System.Collections.Generic;
using RENSAREN.CLSJVM.RefResolution;

namespace RENSAREN.CLSJVM.LookingGlass
{
    /// <summary>
    /// Turns Java type names as the source writes them ("int", "java.lang.String[]")
    /// into JVM descriptors ("I", "[Ljava/lang/String;").
    /// </summary>
    public static class DescriptorGenerator
    {
        #region Methods

        /// <summary>
        /// The descriptor of one type; "void", "null" and null give "V", the code
        /// that method matching reads as the null type.
        /// </summary>
        public static string Decode(string typeName)
        {
            string result = "V";
            char code;

            if (typeName != null && !string.Equals(typeName, "null", System.StringComparison.Ordinal))
            {
                TypeData type = TypeData.Parse(typeName);
                result = PrimitiveCodes.TryGetValue(type.TypeName, out code)
                    ? code.ToString()
                    : "L" + type.TypeName.Replace('.', '/') + ";";
                result = new string('[', type.ArrayDimensions) + result;
            }
            return result;
        }

        /// <summary>
        /// The descriptor of a method, like "(I[Ljava/lang/String;)V".
        /// </summary>
        public static string Decode(string[] parameterTypes, string returnType)
        {
            string result = "(";
            foreach (string parameterType in parameterTypes)
            {
                result += Decode(parameterType);
            }
            return result + ")" + Decode(returnType);
        }

        #endregion // Methods

        #region Statics

        /// <summary>
        /// The primitive types by their Java names, with their descriptor codes.
        /// </summary>
        internal static readonly Dictionary<string, char> PrimitiveCodes = new Dictionary<string, char>()
        {
            { "byte", 'B' },
            { "char", 'C' },
            { "double", 'D' },
            { "float", 'F' },
            { "int", 'I' },
            { "long", 'J' },
            { "short", 'S' },
            { "boolean", 'Z' },
            { "void", 'V' }
        };

        #endregion // Statics
    }
}
