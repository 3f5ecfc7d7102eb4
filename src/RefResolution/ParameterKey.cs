using System;

namespace RENSAREN.CLSJVM.RefResolution
{
  /// <summary>
  /// As CATER performs class-chasing and building the overall code model, 
  /// a ParameterKey describes one parameter of a MethodKey.
  /// </summary>
  public class ParameterKey
  {
    #region Constructors

    public ParameterKey()
    {
      ParameterTypeKey = null;
      IsVarArgs = false;
    }

    public ParameterKey(TypeKey parameterTypeKey)
    {
      ParameterTypeKey = parameterTypeKey;
      IsVarArgs = false;
    }

    public ParameterKey(TypeKey parameterTypeKey, bool isVarArgs)
    {
      ParameterTypeKey = parameterTypeKey;
      IsVarArgs = isVarArgs;
    }

    #endregion // Constructors

    #region Object Overrides

    /// <summary>
    /// A bool hashes as 1 or 0, so a null type gives 16337 when plain and 16338 as varargs.
    /// </summary>
    public override int GetHashCode()
    {
      return unchecked(
                17 * 31 + (ParameterTypeKey != null ? ParameterTypeKey.GetHashCode() : 0)) * 31 +
                IsVarArgs.GetHashCode();
    }

    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (!(obj is ParameterKey)) return false;

      ParameterKey o = (ParameterKey) obj;

      if (!Equals(ParameterTypeKey, o.ParameterTypeKey)) return false;
      // Varargs is part of identity, so "int..." and "int" are different keys.
      if (IsVarArgs != o.IsVarArgs) return false;

      return true;
    }

    public override string ToString()
    {
      string typeStr = ParameterTypeKey != null ? ParameterTypeKey.ToString() : "(null)";
      // "..." is appended after the type text, giving "int (primitive)..." for an int varargs.
      if (IsVarArgs)
        typeStr += "...";
      
      return typeStr;
    }

    #endregion // Object Overrides

    #region Properties

    /// <summary>
    /// The type of this parameter.
    /// </summary>
    public TypeKey ParameterTypeKey { get; set; }

    /// <summary>
    /// Whether this parameter is varargs.
    /// 
    /// It is much the same as if you as a developer choose 
    /// to spell the API contract as (Object[] args), but the 
    /// method may be called with multiple OR no arguments.
    /// </summary>
    public bool IsVarArgs { get; set; }
    
    #endregion // Properties
  }
}
