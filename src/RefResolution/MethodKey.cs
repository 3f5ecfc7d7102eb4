using System;
using System.Collections.Generic;

namespace RENSAREN.CLSJVM.RefResolution
{
  /// <summary>
  /// As CATER performs class-chasing and building the overall 
  /// code model, a MethodKey is a lookup key that gets used 
  /// to look up methods in the collection.
  /// </summary>
  public class MethodKey
  {
    #region Constructors

    public MethodKey()
    {
      HostClass = null;
      MethodName = null;
      // Every constructor starts Parameters as a list, never null.
      MethodType = MethodType.Regular;
      ReturnTypeKey = null;
      Parameters = new List<ParameterKey>();
    }

    public MethodKey(ClassKey hostClass, string methodName, MethodType methodType)
    {
      HostClass = hostClass;
      MethodName = methodName;
      MethodType = methodType;
      ReturnTypeKey = null;
      Parameters = new List<ParameterKey>();
    }

    public MethodKey(ClassKey hostClass, string methodName, MethodType methodType, TypeKey returnTypeKey, List<ParameterKey> parameters)
    {
      HostClass = hostClass;
      MethodName = methodName;
      MethodType = methodType;
      ReturnTypeKey = returnTypeKey;
      // A null list becomes empty. A given list is stored by reference, so later edits by the
      // caller change this key and its hash.
      Parameters = parameters ?? new List<ParameterKey>();
    }

    #endregion // Constructors

    #region Object Overrides

    /// <summary>
    /// Parameters are hashed in order, matching the ordered compare in Equals, so (int, long) and
    /// (long, int) are distinct keys. All inputs are settable, so change none while the key is in a
    /// hash collection.
    /// </summary>
    public override int GetHashCode()
    {
      int h = 17;
      h = h * 31 + (HostClass != null ? HostClass.GetHashCode() : 0);
      h = h * 31 + (MethodName != null ? MethodName.GetHashCode() : 0);
      h = h * 31 + MethodType.GetHashCode();
      h = h * 31 + (ReturnTypeKey != null ? ReturnTypeKey.GetHashCode() : 0);
      
      if (Parameters != null)
      {
        foreach (var p in Parameters)
          h = h * 31 + (p != null ? p.GetHashCode() : 0);
      }
      return h;
    }

    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (!(obj is MethodKey)) return false;

      MethodKey o = (MethodKey)obj;

      if (!Equals(HostClass, o.HostClass)) return false;
      if (!string.Equals(MethodName, o.MethodName, StringComparison.Ordinal)) return false;
      if (MethodType != o.MethodType) return false;
      // The return type is part of identity. A null ReturnTypeKey matches only another null, even
      // though ToString shows it as "(any)".
      if (!Equals(ReturnTypeKey, o.ReturnTypeKey)) return false;

      // Compare parameters lists
      if (!(Parameters == null && o.Parameters == null))
      {
        // A null list never equals an empty one, though both hash the same.
        if (Parameters == null || o.Parameters == null) return false;
        if (Parameters.Count != o.Parameters.Count) return false;

        for (int i = 0; i < Parameters.Count; i++)
        {
          if (!Equals(Parameters[i], o.Parameters[i])) 
            return false;
        }
      }

      return true;
    }

    public override string ToString()
    {
      string hostClassStr = HostClass != null ? HostClass.ToString() : "(null)";
      string paramsStr = Parameters != null 
                          ? "(" + string.Join(", ", Parameters) + ")" 
                          : "(null)";
      string returnStr = ReturnTypeKey != null ? ReturnTypeKey.ToString() : "(any)";
      
      // Prints, for example, "java.lang.String.valueOf(int (primitive)) : java.lang.String
      // [Regular]".
      return $"{hostClassStr}.{MethodName ?? "(null)"}{paramsStr} : {returnStr} [{MethodType}]";
    }

    #endregion // Object Overrides

    #region Properties

    /// <summary>
    /// The class implementing this method.
    /// </summary>
    public ClassKey HostClass { get; set; }

    /// <summary>
    /// Name of the method.
    /// </summary>
    public string MethodName { get; set; }

    /// <summary>
    /// Whether it is a regular method implementation or a constructor.
    /// </summary>
    public MethodType MethodType { get; set; }

    /// <summary>
    /// The type of value returned by the method.
    /// </summary>
    public TypeKey ReturnTypeKey { get; set; }

    /// <summary>
    /// Returns true if the last parameter has IsVarArgs set.
    /// </summary>
    public bool IsVarArgs
    {
      get
      {
        bool lastIsVarArgs = false;
        // Only the last parameter counts, and a varargs flag on an earlier one is ignored.
        if (Parameters != null && Parameters.Count > 0)
        {
          var lastParam = Parameters[Parameters.Count - 1];
          lastIsVarArgs = lastParam != null && lastParam.IsVarArgs;
        }
        return lastIsVarArgs;
      }
    }

    /// <summary>
    /// All the parameters of the method.
    /// </summary>
    public List<ParameterKey> Parameters { get; set; }

    #endregion // Properties
  }
}
