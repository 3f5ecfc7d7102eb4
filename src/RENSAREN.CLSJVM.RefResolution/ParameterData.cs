/*
 * Holds one parameter's name, its TypeData and a varargs flag. TypeName parses into Type on
 * assignment and reads back from Type. Equality and hashing cover all three fields, so MethodData
 * parameter-list comparisons are sensitive to parameter names.
 */
using System;

namespace RENSAREN.CLSJVM.RefResolution
{
    /// <summary>
    /// Preps a JVM paramter for evaluation.
    /// </summary>
    public class ParameterData
    {
        #region Constructors

        /// <summary>
        /// Type is left null here until Type or TypeName is assigned.
        /// </summary>
        public ParameterData(string parameterName, bool isVarArgs = false)
        {
            ParameterName = parameterName;
            IsVarArgs = isVarArgs;
        }

        public ParameterData(string parameterName, TypeData type, bool isVarArgs = false)
        {
            ParameterName = parameterName;
            Type = type;
            IsVarArgs = isVarArgs;
        }
        public ParameterData()
        {
          ParameterName = null;
          IsVarArgs = false;
        }
        #endregion // Constructors

        #region Object Overrides

        public override int GetHashCode()
        {
          unchecked
          {
            int h = 17;
            // The name is part of the hash, matching Equals.
            h = (h * 31) + (ParameterName != null ? ParameterName.GetHashCode() : 0);
            h = (h * 31) + (Type != null ? Type.GetHashCode() : 0);
            h = (h * 31) + IsVarArgs.GetHashCode();

            return h;
          }
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (!(obj is ParameterData)) return false;

            ParameterData o = (ParameterData) obj;

            // Names are compared ordinally, so two parameters with the same type but different
            // names are unequal.
            return string.Equals(ParameterName, o.ParameterName, StringComparison.Ordinal)
                && Equals(Type, o.Type)
                && IsVarArgs == o.IsVarArgs;
        }

        public override string ToString()
        {
            string typeStr = Type != null ? Type.ToString() : "(null)";

            // E.g. a type printing as "int", varargs, named "count" gives "int... count"; without
            // a name only the type text is returned.
            if (IsVarArgs)
                typeStr += "...";

            return ParameterName == null ? typeStr : typeStr + " " + ParameterName;
        }
        #endregion // Object Overrides

        #region Properties

        /// <summary>
        /// Parameter name (may be late-added).
        /// </summary>
        public string ParameterName { get; set; }

        /// <summary>
        /// Whether this parameter is varargs.
        /// </summary>
        public bool IsVarArgs { get; set; }

        /// <summary>
        /// Type information about the parameter.
        /// </summary>
        public TypeData Type { get; set; }

        /// <summary>
        /// In addition to callings TypeData.Parse on assignment, we also mirror-back a string version.
        /// </summary>
        public string TypeName
        {
          get { return Type != null ? Type.TypeName : null; }
          // Assigning replaces Type with a newly parsed instance; reading returns null whenever
          // Type is null.
          set { Type = TypeData.Parse(value); }
        }

        #endregion // Properties
    }
}
