using System;

namespace RENSAREN.CLSJVM.RefResolution
{
    /// <summary>
    /// Type information of a field, parameter, return value or expression:
    /// a primitive, a class, or an array of either.
    /// </summary>
    public class TypeData
    {
        #region Constructors

        /// <summary>
        /// The type name may carry its "[]" pairs; when no arrayDimensions are
        /// given, those pairs tell how many dimensions there are.
        /// </summary>
        public TypeData(string typeName, bool isArray, int arrayDimensions)
        {
            // typeName must be non-null, because IndexOf is called on it. Parse checks for null
            // before calling this.
            int bracket = typeName.IndexOf('[');
            int pairs = 0;

            if (bracket >= 0)
            {
                // Every character from the first '[' on is taken as part of a "[]" pair. E.g.
                // "int[][]": bracket 3, length 7, (7 - 3) / 2 = 2.
                pairs = (typeName.Length - bracket) / 2;
                typeName = typeName.Substring(0, bracket);
            }

            TypeName = typeName;
            // A positive arrayDimensions wins over the bracket count. If isArray is true but there
            // are 0 dimensions, the type is an array whose ToString shows no brackets.
            ArrayDimensions = arrayDimensions > 0 ? arrayDimensions : pairs;
            IsArray = isArray || ArrayDimensions > 0;
        }

        #endregion // Constructors

        #region Object Overrides

        /// <summary>
        /// The source view of the type, like "java.lang.String[]".
        /// </summary>
        public override string ToString()
        {
            string result = TypeName;
            for (int i = 0; i < ArrayDimensions; i++)
            {
                result += "[]";
            }
            return result;
        }

        public override int GetHashCode()
        {
            // Built from ToString, so it agrees with Equals. IsArray takes part in neither.
            return ToString().GetHashCode();
        }

        /// <summary>
        /// Types are equal when their names and array dimensions are.
        /// </summary>
        public override bool Equals(object obj)
        {
            TypeData other = obj as TypeData;
            // Only name and dimensions count. An IsArray flag with 0 dimensions is not compared.
            return other != null && string.Equals(ToString(), other.ToString(), StringComparison.Ordinal);
        }

        #endregion // Object Overrides

        #region Properties

        /// <summary>
        /// Name of the type (or of the array's element type), without brackets.
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// Whether the type is an array.
        /// </summary>
        public bool IsArray { get; set; }

        /// <summary>
        /// The number of array dimensions (0 when the type is no array).
        /// </summary>
        public int ArrayDimensions { get; set; }

        /// <summary>
        /// The JVM descriptor of the type, like "[Ljava/lang/String;".
        /// </summary>
        public string Descriptor
        {
            get { return LookingGlass.DescriptorGenerator.Decode(ToString()); }
        }

        #endregion // Properties

        #region Statics

        /// <summary>
        /// Parses a source view like "int[][]" (null gives null).
        /// </summary>
        public static TypeData Parse(string typeName)
        {
            TypeData result = null;
            if (typeName != null)
            {
                result = new TypeData(typeName, false, 0);
            }
            return result;
        }

        #endregion // Statics
    }
}
