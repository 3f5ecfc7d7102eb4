using System;

namespace RENSAREN.CLSJVM.RefResolution
{
  /// <summary>
  /// As CATER performs class-chasing and building the overall 
  /// code model, a FieldKey is a lookup key that gets used to 
  /// look up fields in the collection.
  /// </summary>
  public class FieldKey
  {
    #region Constructors
    public FieldKey()
    {
      HostClass = null;
      FieldTypeKey = null;
      FieldName = null;
    }

    public FieldKey(ClassKey hostClass, TypeKey fieldType, string fieldName)
    {
      HostClass = hostClass;
      FieldTypeKey = fieldType;
      FieldName = fieldName;
    }

    #endregion // Constructors

    #region Object Overrides

    /// <summary>
    /// Hashes the same three fields that Equals compares, and string hashing is ordinal like the
    /// name check. All three are settable, so change none while the key is stored in a hash
    /// collection.
    /// </summary>
    public override int GetHashCode()
    {
      // With every field null this gives 17*31*31*31 = 506447.
      return (unchecked(17 * 31 + (HostClass != null ? HostClass.GetHashCode() : 0)) * 31 +
               (FieldName != null ? FieldName.GetHashCode() : 0)) * 31 +
               (FieldTypeKey != null ? FieldTypeKey.GetHashCode() : 0);
    }

    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (!(obj is FieldKey)) return false;

      FieldKey o = (FieldKey)obj;

      // Static object.Equals treats two nulls as equal and otherwise defers to ClassKey.Equals.
      if (!Equals(HostClass, o.HostClass)) return false;
      if (!string.Equals(FieldName, o.FieldName, StringComparison.Ordinal)) return false;
      
      // Compare field type keys
      if (!Equals(FieldTypeKey, o.FieldTypeKey)) return false;

      return true;
    }

    public override string ToString()
    {
      string hostClassStr = HostClass != null ? HostClass.ToString() : "(null)";
      string fieldTypeStr = FieldTypeKey != null ? FieldTypeKey.ToString() : "(null)";
      
      // Prints, for example, "java.lang.System.out : java.io.PrintStream".
      return $"{hostClassStr}.{FieldName ?? "(null)"} : {fieldTypeStr}";
    }

    #endregion // Object Overrides

    #region Properties

    /// <summary>
    /// The class that holds this field.
    /// </summary>
    public ClassKey HostClass { get; set; }

    /// <summary>
    /// The type of the field.
    /// </summary>
    public TypeKey FieldTypeKey { get; set; }

    /// <summary>
    /// The name of the field.
    /// </summary>
    public string FieldName { get; set; }
    
    #endregion // Properties
  }
}
