/*
 * Interns type keys by name and array shape in a static dictionary, so each distinct key string
 * maps to one shared TypeKey instance. The two CreateTypeKey overloads build a string key with
 * MakeDictionaryKey, return the cached instance if there is one, and otherwise construct and store
 * a new one through the private constructors. The static primitive keys at the bottom are
 * pre-created through the same path when the class is first used. Equality and hashing still
 * compare name, array flag and dimensions, so two keys are also equal when they come from
 * different routes.
 */
using System;
using System.Collections.Generic;

namespace RENSAREN.CLSJVM.RefResolution
{
  /// <summary>
  /// Lookup key for a type - a Class, a Primitive or an array of either - 
  /// retained in a flyweight / instancing factory.
  /// </summary>
  public class TypeKey
  {
    /// <summary>
    /// The key here is just typeName, so this returns the same instance as CreateTypeKey(typeName,
    /// false, n) for any n.
    /// </summary>
    public static TypeKey CreateTypeKey(string typeName)
    {
        string key = MakeDictionaryKey(typeName, false, 0);
        TypeKey tk;
        if (!types.TryGetValue(key, out tk))
        {
            tk = new TypeKey(typeName);
            types[key] = tk;
        }
        return tk;
    }

    public static TypeKey CreateTypeKey(string typeName, bool isArray, int arrayDimensions)
    {
        // When isArray is false the dimensions are left out of the key, so CreateTypeKey("int",
        // false, 3) returns the cached non-array "int" with ArrayDimensions 0.
        string key = MakeDictionaryKey(typeName, isArray, arrayDimensions);
        TypeKey tk;
        if (!types.TryGetValue(key, out tk))
        {
            tk = new TypeKey(typeName, isArray, arrayDimensions);
            types[key] = tk;
        }
        return tk;
    }

    public override bool Equals(object obj)
    {
      bool equal = false;
      TypeKey other = obj as TypeKey;
      if (other != null)
        equal = this.TypeName == other.TypeName && this.IsArray == other.IsArray && this.ArrayDimensions == other.ArrayDimensions;
      
      return equal;
    }

    public override int GetHashCode()
    {
      int hash = 17;
      hash = (hash * 31) + (TypeName != null ? StringComparer.Ordinal.GetHashCode(TypeName) : 0);
      hash = (hash * 31) + IsArray.GetHashCode();
      hash = (hash * 31) + ArrayDimensions.GetHashCode();

      return hash;
    }

    public override string ToString()
    {
      string result = TypeName ?? "(null)";
      // Only the count of dimensions is printed, e.g. ("String", true, 2) gives "String[][]";
      // ArrayDimensions is ignored when IsArray is false.
      if (IsArray)
      {
        for (int i = 0; i < ArrayDimensions; i++)
          result += "[]";
      }
      // IsPrimitive tests only TypeName, so an int array prints as "int[] (primitive)".
      if (IsPrimitive)
        result += " (primitive)";
        
      return result;
    }

    public string TypeName { get; set; }
    
    public bool IsArray { get; set; }
    
    public int ArrayDimensions { get; set; }
    
    /// <summary>
    /// Whether the name of his type denotes a Java primitive (like "int").
    /// </summary>
    public bool IsPrimitive 
    { get 
      {
        // Linear scan of the primitives list by exact, case-sensitive name; "void" counts as
        // primitive and "Integer" does not.
        bool primitive = false;
        foreach (string primitiveName in primitives) 
          if (TypeName == primitiveName)
          {
            primitive = true;
            break;
          }
        return primitive;
      } 
    }

    #region Helpers

    private static string MakeDictionaryKey(string typeName, bool isArray, int arrayDimensions)
    {
        string key;
        if (!isArray)
            key = typeName;
        else
            key = typeName + "[" + arrayDimensions.ToString() + "]";
        return key;
    }

    private TypeKey(string typeName)
    {
        TypeName = typeName;
        IsArray = false;
        ArrayDimensions = 0;
    }

    private TypeKey(string typeName, bool isArray, int arrayDimensions)
    {
        TypeName = typeName;
        IsArray = isArray;
        ArrayDimensions = arrayDimensions;
    }

    #endregion // Helpers

    /// <summary>
    /// Declared before the statics below so it is ready when IsPrimitive runs.
    /// </summary>
    private static readonly string[] primitives 
      = { "int", "float", "double", "long", "short", "byte", "char", "boolean", "void" };

    #region Statics

    /// <summary>
    /// Static field initializers run in textual order, so this dictionary must stay above the keys
    /// that follow; otherwise CreateTypeKey would run against a null dictionary during type
    /// initialization.
    /// </summary>
    private static readonly Dictionary<string, TypeKey> types = new();

    public static readonly TypeKey INT     = TypeKey.CreateTypeKey("int");
    public static readonly TypeKey FLOAT   = TypeKey.CreateTypeKey("float");
    public static readonly TypeKey DOUBLE  = TypeKey.CreateTypeKey("double");
    public static readonly TypeKey LONG    = TypeKey.CreateTypeKey("long");
    public static readonly TypeKey SHORT   = TypeKey.CreateTypeKey("short");
    public static readonly TypeKey BYTE    = TypeKey.CreateTypeKey("byte");
    public static readonly TypeKey CHAR    = TypeKey.CreateTypeKey("char");
    public static readonly TypeKey BOOLEAN = TypeKey.CreateTypeKey("boolean");
    public static readonly TypeKey VOID    = TypeKey.CreateTypeKey("void");
    #endregion
  }
}
