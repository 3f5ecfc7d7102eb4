namespace RENSAREN.CLSJVM.LookingGlass
{
    /// <summary>
    /// One parameter of a method descriptor: a type code, array dimensions and,
    /// for a class, its dotted name.
    /// </summary>
    public class MethodArgument
    {
        #region Constructors

        private MethodArgument(char typeCode, int dimensions, string className)
        {
            TypeCode = typeCode;
            Dimensions = dimensions;
            ClassName = className;
        }

        #endregion // Constructors

        #region Object Overrides

        /// <summary>
        /// The descriptor of the argument, like "[Ljava/lang/String;".
        /// </summary>
        public override string ToString()
        {
            string result = TypeCode == 'L'
                ? "L" + ClassName.Replace('.', '/') + ";"
                : TypeCode.ToString();
            return new string('[', Dimensions) + result;
        }

        #endregion // Object Overrides

        #region Properties

        /// <summary>
        /// B C D F I J S Z V, or L for a class; an array carries its element's code.
        /// </summary>
        public char TypeCode { get; }

        /// <summary>
        /// The number of array dimensions.
        /// </summary>
        public int Dimensions { get; set; }

        /// <summary>
        /// The dotted class name when TypeCode is L, else null.
        /// </summary>
        public string ClassName { get; }

        #endregion // Properties

        #region Statics

        /// <summary>
        /// Reads the field descriptor that starts at index, and moves index past it.
        /// </summary>
        internal static MethodArgument Read(string descriptor, ref int index)
        {
            int dimensions = 0;
            string className = null;

            while (descriptor[index] == '[')
            {
                dimensions++;
                index++;
            }
            char typeCode = descriptor[index++];
            if (typeCode == 'L')
            {
                int end = descriptor.IndexOf(';', index);
                className = descriptor.Substring(index, end - index).Replace('/', '.');
                index = end + 1;
            }
            return new MethodArgument(typeCode, dimensions, className);
        }

        #endregion // Statics
    }
}
