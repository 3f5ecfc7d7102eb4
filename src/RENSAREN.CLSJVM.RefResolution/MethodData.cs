/*
 * Holds one method's name, host class, return type, modifiers, flags and ordered parameter list.
 * The constructors, ReturnTypeName and Descriptor all use ReturnType as the stored return type.
 * Equals and GetHashCode compare every field, including AssetOrigin. FunctionalEquals leaves
 * AssetOrigin out. CompareTo orders instances by their ToString text, so the field layout of
 * ToString also decides sort order. Descriptor collects each parameter's type text and the return
 * type text and hands them to DescriptorGenerator.
 */
using System;
using System.Collections.Generic;

namespace RENSAREN.CLSJVM.RefResolution
{
    public class MethodData: IComparable
    {
        #region Constructors

        /// <summary>
        /// Parameters starts as an empty list rather than null, so ToString and Descriptor work
        /// before any parameter is added.
        /// </summary>
        public MethodData()
        {
            MethodName = null;
            HostClass = null;
            // This goes through the ReturnTypeName setter, so ReturnType is whatever
            // TypeData.Parse yields for null.
            ReturnTypeName = null;
            Modifiers = MemberAccessModifiers.None;
            IsConstructor = false;
            IsVarArgs = false;
            Parameters = new List<ParameterData>();
        }

        public MethodData(string methodName, ClassData hostClass)
        {
            MethodName = methodName;
            HostClass = hostClass;
            ReturnTypeName = null;
            Modifiers = MemberAccessModifiers.None;
            IsConstructor = false;
            IsVarArgs = false;
            Parameters = new List<ParameterData>();
        }

        public MethodData(string methodName, ClassData hostClass,
          string returnTypeName, MemberAccessModifiers modifiers,
          bool isConstructor, bool isVarArgs, List<ParameterData> parameters)
        {
            MethodName = methodName;
            HostClass = hostClass;
            // The string form is parsed into ReturnType by the property setter, so only the parsed
            // TypeData is kept.
            ReturnTypeName = returnTypeName;
            Modifiers = modifiers;
            IsConstructor = isConstructor;
            IsVarArgs = isVarArgs;
            // A null list is replaced by a new empty list; a non-null list is stored by reference,
            // so later changes to the caller's list show here.
            Parameters = parameters ?? new List<ParameterData>();
        }

        /// <summary>
        /// Typed constructor (ReturnType instead of string).
        /// </summary>
        public MethodData(string methodName, ClassData hostClass,
                  TypeData returnType, MemberAccessModifiers modifiers,
                  bool isConstructor, bool isVarArgs, List<ParameterData> parameters)
        {
            MethodName = methodName;
            HostClass = hostClass;
            // The typed TypeData is stored directly with no parsing.
            ReturnType = returnType;
            Modifiers = modifiers;
            IsConstructor = isConstructor;
            IsVarArgs = isVarArgs;
            Parameters = parameters ?? new List<ParameterData>();
        }
        #endregion // Constructors

        #region Object Overrides

        public override int GetHashCode()
        {
          // Uses the 17/31 multiply-add scheme over the same fields Equals compares; unchecked
          // lets the arithmetic wrap on overflow.
          unchecked
          {
            int h = 17;
            h = (h * 31) + (MethodName != null ? MethodName.GetHashCode() : 0);
            h = (h * 31) + (HostClass != null ? HostClass.GetHashCode() : 0);
            h = (h * 31) + (ReturnType != null ? ReturnType.GetHashCode() : 0);
            h = (h * 31) + Modifiers.GetHashCode();
            h = (h * 31) + IsConstructor.GetHashCode();
            h = (h * 31) + IsVarArgs.GetHashCode();
            h = (h * 31) + AssetOrigin.GetHashCode();

            if (Parameters != null)
            {
                // Parameters are folded in list order, so the same parameters in a different order
                // usually hash differently; a null entry contributes 0.
                foreach (var p in Parameters)
                    h = (h * 31) + (p != null ? p.GetHashCode() : 0);
            }
            return h;
          }
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (!(obj is MethodData)) return false;

            MethodData o = (MethodData) obj;

            // MethodName is compared ordinally; a null name equals only another null name.
            if (!string.Equals(MethodName, o.MethodName, StringComparison.Ordinal)) return false;
            if (!Equals(HostClass, o.HostClass)) return false;

            if (!Equals(ReturnType, o.ReturnType)) return false;

            if (Modifiers != o.Modifiers) return false;
            if (IsConstructor != o.IsConstructor) return false;
            // Because AssetOrigin takes part here, a Compiled and a Source record of the same
            // method are not equal.
            if (AssetOrigin != o.AssetOrigin) return false;
            if (IsVarArgs != o.IsVarArgs) return false;

            // Compare parameter lists
            if (!(Parameters == null && o.Parameters == null))
            {
                if (Parameters == null || o.Parameters == null) return false;
                if (Parameters.Count != o.Parameters.Count) return false;

                for (int i = 0; i < Parameters.Count; i++)
                {
                    // Parameters are compared pairwise by position with ParameterData.Equals,
                    // which also compares parameter names.
                    if (!Equals(Parameters[i], o.Parameters[i])) return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares the same fields as Equals except AssetOrigin. Two instances that match here can
        /// still have different GetHashCode values, because the hash includes AssetOrigin.
        /// </summary>
        public virtual bool FunctionalEquals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (!(obj is MethodData)) return false;

            MethodData o = (MethodData)obj;

            if (!string.Equals(MethodName, o.MethodName, StringComparison.Ordinal)) return false;
            if (!Equals(HostClass, o.HostClass)) return false;

            if (!Equals(ReturnType, o.ReturnType)) return false;

            if (Modifiers != o.Modifiers) return false;
            if (IsConstructor != o.IsConstructor) return false;
            if (IsVarArgs != o.IsVarArgs) return false;

            // Compare parameter lists
            if (!(Parameters == null && o.Parameters == null))
            {
                if (Parameters == null || o.Parameters == null) return false;
                if (Parameters.Count != o.Parameters.Count) return false;

                for (int i = 0; i < Parameters.Count; i++)
                {
                    if (!Equals(Parameters[i], o.Parameters[i])) return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Orders this MethodData instance against another instance, enabling sorting.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
          // A null or non-MethodData argument yields 1, so such values sort before this instance.
          int rc = 1;

          MethodData other = null;
          if (obj is MethodData)
          {
            other = (MethodData)obj;
            // Uses culture-sensitive string.CompareTo on the full ToString text, so the host class
            // text decides order first, then the name.
            rc = this.ToString().CompareTo(other.ToString());
          }

          return rc;
        }

        public override string ToString()
        {
            string hostClassStr = HostClass != null ? HostClass.ToString() : "(null)";

            // Constructors print "ctor" whatever MethodName holds.
            string nameStr = IsConstructor ? "ctor"
                                           : (MethodName ?? "(null)");

            string returnStr = ReturnType != null ? ReturnType.ToString() : "(void)";

            // The "..." suffix follows the method name, not the last parameter; each ParameterData
            // adds its own "..." as well.
            string varargsSuffix = IsVarArgs ? "..." : string.Empty;

            string parametersStr = Parameters != null ? string.Join(", ", Parameters) : string.Empty;

            // The layout is host.name(params) : return [origin]; a null ReturnType prints as
            // "(void)".
            return $"{hostClassStr}.{nameStr}{varargsSuffix}({parametersStr}) : {returnStr} [{AssetOrigin}]";
        }
        #endregion // Object Overrides

        #region Properties

        /// <summary>
        /// The asset origin: compiled (.class or in a JAR) or source (.java).
        /// </summary>
        public AssetOrigin AssetOrigin { get; set; }

        /// <summary>
        /// The method name.
        /// </summary>
        public string MethodName { get; set; }

        /// <summary>
        /// Class hosting the method.
        /// </summary>
        public ClassData HostClass { get; set; }

        /// <summary>
        /// Primitive/Class/Array type information for the return value.
        /// </summary>
        public TypeData ReturnType { get; set; }

        /// <summary>
        /// Mirrors back the name of the return type, for the basic 
        /// "Name and Type" contract.
        /// 
        /// Each accessor consults ReturnType; the setter lets TypeData 
        /// perform the parsing and load the data.
        /// </summary>
        public string ReturnTypeName
        {
          // Returns null when ReturnType is null.
          get { return ReturnType != null ? ReturnType.TypeName : null; }
          // The setter replaces ReturnType with a newly parsed instance.
          set { this.ReturnType = TypeData.Parse(value); }
        }

        /// <summary>
        /// Access modifiers: public, private, static, etc.
        /// </summary>
        public MemberAccessModifiers Modifiers { get; set; }

        /// <summary>
        /// Whether this method is a constructor.
        /// </summary>
        public bool IsConstructor { get; set; }

        /// <summary>
        /// If the final parameter is declared with ellipsis (...), signaling to the JVM that the final parameter is a variable-arity parameter.
        /// </summary>
        public bool IsVarArgs { get; set; }

        /// <summary>
        /// List of parameters for this method.
        /// </summary>
        public List<ParameterData> Parameters { get; set; }

        /// <summary>
        /// End-consumers should use this property, to get the assembled method descriptor.
        /// </summary>
        public string Descriptor
        {
          get
          {
            // A null Parameters list yields an empty type array, not an exception.
            var paramTypes = Parameters ?? new List<ParameterData>();
            var types = new string[paramTypes.Count];
            // When a parameter's Type is null, its TypeName getter also returns null, so that slot
            // is null.
            for (int i = 0; i < paramTypes.Count; i++)
              types[i] = paramTypes[i].Type != null
                              ? paramTypes[i].Type.ToString()
                              : paramTypes[i].TypeName;

            // Constructors always use "void". Otherwise ReturnType's text is used, and since
            // ReturnTypeName is null whenever ReturnType is null, that path also falls back to
            // "void".
            string retType = IsConstructor
                              ? "void"
                              : (ReturnType != null
                                    ? ReturnType.ToString()
                                    : (ReturnTypeName ?? "void"));

            // The parameter types, in order, and the return type text are passed to
            // DescriptorGenerator.Decode, which builds the descriptor string.
            return LookingGlass.DescriptorGenerator.Decode(types, retType);
          }
        }
        #endregion // Properties
    }
}
