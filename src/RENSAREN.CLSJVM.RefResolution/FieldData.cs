using System;

namespace RENSAREN.CLSJVM.RefResolution
{
    /// <summary>
    /// Describes one field by host class, name, type and modifiers, with AssetOrigin recording
    /// whether it came from compiled or source assets.
    /// </summary>
    public class FieldData
    {
        #region Constructors

        /// <summary>
        /// In this constructor, we deal the "lazy" way with arrayDimensions.
        /// Just tell us whether it isArray (and if-so the type name should then tell us 
        /// how many dimensions)
        /// </summary>
        public FieldData(ClassData hostClass, string fieldName,
            MemberAccessModifiers modifiers,
            string typeName = null,
            bool isArray = false,
            int arrayDimensions = 0)
        {
            FieldName = fieldName;
            HostClass = hostClass;
            Modifiers = modifiers;
            // With no type name, Type stays null. TypeData counts the "[]" pairs in the name only
            // when arrayDimensions is 0, so "int[][]" with 0 gives two dimensions.
            Type = typeName != null ? new TypeData(typeName, isArray, arrayDimensions) : null;
        }

        /// <summary>
        /// In this constructor, we deal the "strictly typed" way with this information.
        /// </summary>
        public FieldData(ClassData hostClass, string fieldName, TypeData type)
        {
            FieldName = fieldName;
            HostClass = hostClass;
            // This constructor takes no modifiers, so they always start as None.
            Modifiers = MemberAccessModifiers.None;
            Type = type;
        }

        public FieldData(ClassData hostClass, string fieldName)
        {
            FieldName = fieldName;
            HostClass = hostClass;
            Modifiers = MemberAccessModifiers.None;
        }
        public FieldData()
        {
          HostClass = null;
          FieldName = null;
          Modifiers = MemberAccessModifiers.None;
        }
        #endregion // Constructors

        #region Object Overrides

        /// <summary>
        /// AssetOrigin is hashed to match Equals. FunctionalEquals ignores it, so two functionally
        /// equal fields may still hash differently.
        /// </summary>
        public override int GetHashCode()
        {
          unchecked
          {
            int h = 17;
            h = (h * 31) + (FieldName != null ? FieldName.GetHashCode() : 0);
            h = (h * 31) + (HostClass != null ? HostClass.GetHashCode() : 0);
            h = (h * 31) + (Type != null ? Type.GetHashCode() : 0);
            h = (h * 31) + Modifiers.GetHashCode();
            h = (h * 31) + AssetOrigin.GetHashCode();

            return h;
          }
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (!(obj is FieldData)) return false;

            FieldData o = (FieldData) obj;

            return string.Equals(FieldName, o.FieldName, StringComparison.Ordinal)
                && Equals(HostClass, o.HostClass)
                && Equals(Type, o.Type)
                && AssetOrigin == o.AssetOrigin
                && Modifiers == o.Modifiers;
        }

        /// <summary>
        /// Same as Equals but without AssetOrigin, so a compiled field and its source twin compare
        /// equal here.
        /// </summary>
        public virtual bool FunctionalEquals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (!(obj is FieldData)) return false;

            FieldData o = (FieldData) obj;

            return string.Equals(FieldName, o.FieldName, StringComparison.Ordinal)
                && Equals(HostClass, o.HostClass)
                && Equals(Type, o.Type)
                && Modifiers == o.Modifiers;
        }

        public override string ToString()
        {
            string hostClassStr = HostClass != null ? HostClass.ToString() : "(null)";
            string typeStr = Type != null ? Type.ToString() : "(null)";

            return $"{hostClassStr}.{FieldName ?? "(null)"} : {typeStr} [{AssetOrigin}]";
        }
        #endregion // Object Overrides

        #region Properties

        /// <summary>
        /// The asset origin: compiled (.class or in a JAR) or source (.java).
        /// </summary>
        public AssetOrigin AssetOrigin { get; set; }

        /// <summary>
        /// Name of the field.
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Class that hosts this field.
        /// </summary>
        public ClassData HostClass { get; set; }

        /// <summary>
        /// The type information for this field.
        /// </summary>
        public TypeData Type { get; set; }

        /// <summary>
        /// Consults Type (if/when it is non-null) and lets that object's 
        /// methods perform the parsing and load the data.
        /// </summary>
        public string TypeName
        {
          get { return Type != null ? Type.TypeName : null; }
          // Assigning replaces the whole Type, and null clears it. Brackets are parsed off, so
          // setting "int[][]" reads back as "int".
          set { this.Type = TypeData.Parse(value); }
        }

        /// <summary>
        /// Access modifiers for this field.
        /// </summary>
        public MemberAccessModifiers Modifiers { get; set; }

        /// <summary>
        /// End-consumers should use this property, to get the
        /// information on this field's type in the form of a 
        /// descriptor string.
        /// </summary>
        public string Descriptor
        {
          get 
          {
            return Type != null
                   ? Type.Descriptor
                   : LookingGlass.DescriptorGenerator.Decode(null);
          }
        }

        #endregion // Properties
    }
}
