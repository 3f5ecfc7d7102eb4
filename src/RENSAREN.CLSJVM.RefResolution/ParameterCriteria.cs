using System;

namespace RENSAREN.CLSJVM.RefResolution;

/// <summary>
/// Represents criteria for finding a method parameter
/// </summary>
public class ParameterCriteria
{
    /// <summary>
    /// Initializes a new instance of the ParameterCriteria class
    /// </summary>
    /// <param name="type">The parameter type</param>
    /// <exception cref="ArgumentNullException">Thrown when type is null</exception>
    public ParameterCriteria(TypeCriteria type)
    {
        // Without a name argument, ParameterName stays null and IsVarArgs false.
        Type = type ?? throw new ArgumentNullException(nameof(type), "The parameter type cannot be null.");
    }


    /// <summary>
    /// Initializes a new instance of the ParameterCriteria class
    /// </summary>
    /// <param name="type">The parameter type</param>
    /// <param name="parameterName">The parameter name</param>
    /// <param name="isVarArgs">Whether this parameter is a varargs parameter</param>
    /// <exception cref="ArgumentNullException">Thrown when type is null</exception>
    public ParameterCriteria(TypeCriteria type, string? parameterName, bool isVarArgs = false)
    {
        // parameterName may be null, and Equals then matches only other parameters without a name.
        Type = type ?? throw new ArgumentNullException(nameof(type), "The parameter type cannot be null.");
        ParameterName = parameterName;
        IsVarArgs = isVarArgs;
    }


    /// <summary>
    /// Gets or sets the parameter type
    /// </summary>
    public TypeCriteria Type { get; set; }


    /// <summary>
    /// Gets or sets the parameter name
    /// </summary>
    public string? ParameterName { get; set; }

    /// <summary>
    /// Gets or sets a flag used to determine if a parameter is to be considered as
    /// a vararg parameter for a method.
    /// </summary>
    public bool IsVarArgs { get; set; }


    /// <summary>
    /// Returns a hash code for the parameter criteria
    /// </summary>
    public override int GetHashCode()
    {
        // This hashes the three fields Equals compares. The Type setter is not checked, so a null
        // Type is tolerated here and in ToString.
        int hash = 17;
        hash = (hash * 31) + (Type != null ? Type.GetHashCode() : 0);
        hash = (hash * 31) + (ParameterName != null ? ParameterName.GetHashCode() : 0);
        hash = (hash * 31) + IsVarArgs.GetHashCode();
        return hash;
    }


    /// <summary>
    /// Determines whether this instance equals another object
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is not ParameterCriteria other)
        {
            return false;
        }

        if (object.ReferenceEquals(this, obj))
        {
            return true;
        }

        // The name is compared ordinally as well, so "int a" and "int b" are different criteria.
        return object.Equals(Type, other.Type) &&
               string.Equals(ParameterName, other.ParameterName, StringComparison.Ordinal) &&
               this.IsVarArgs == other.IsVarArgs;
    }


    /// <summary>
    /// Returns a string representation of this criteria for debugging
    /// </summary>
    public override string ToString()
    {
        string typeStr = Type != null ? Type.ToString() : "(null)";

        if (IsVarArgs)
        {
            // "..." follows the whole type text, markers included. A primitive int array parameter
            // named xs prints "int[] (primitive)... xs".
            typeStr += "..."; // Indicate varargs
        }

        if (ParameterName == null)
        {
            return typeStr;
        }
        else
        {
            return $"{typeStr} {ParameterName}";
        }
    }


}
