using System;

namespace RENSAREN.CLSJVM.RefResolution;

/// <summary>
/// Represents criteria for finding a field in a class
/// </summary>
public class FieldCriteria
{
    /// <summary>
    /// Initializes a new instance of the FieldCriteria class
    /// </summary>
    public FieldCriteria()
    {
        // All members start null. The other constructors require a host class and a name, so only
        // this one or the setters yield a null HostClass or FieldName.
        FieldName = null;
        HostClass = null;
        Type = null;
    }


    /// <summary>
    /// Initializes a new instance of the FieldCriteria class
    /// </summary>
    /// <param name="hostClass">The class that hosts the field</param>
    /// <param name="fieldName">The field name</param>
    /// <exception cref="ArgumentNullException">Thrown when hostClass or fieldName is null</exception>
    public FieldCriteria(ClassCriteria hostClass, string fieldName)
    {
        HostClass = hostClass ?? throw new ArgumentNullException(nameof(hostClass), "The host class name cannot be null.");
        FieldName = fieldName ?? throw new ArgumentNullException(nameof(fieldName), "The field name cannot be null.");
        // With no type, ToString shows "(any)". Equals still treats a null Type as a value, so
        // this criteria does not equal one that has a type.
        Type = null;
    }


    /// <summary>
    /// Initializes a new instance of the FieldCriteria class
    /// </summary>
    /// <param name="hostClass">The class that hosts the field</param>
    /// <param name="fieldName">The field name</param>
    /// <param name="type">The field type (can be null)</param>
    /// <exception cref="ArgumentNullException">Thrown when hostClass or fieldName is null</exception>
    public FieldCriteria(ClassCriteria hostClass, string fieldName, TypeCriteria? type)
    {
        HostClass = hostClass ?? throw new ArgumentNullException(nameof(hostClass), "The host class name cannot be null.");
        FieldName = fieldName ?? throw new ArgumentNullException(nameof(fieldName), "The field name cannot be null.");
        Type = type;
    }


    /// <summary>
    /// Gets or sets the field name
    /// </summary>
    public string? FieldName { get; set; }


    /// <summary>
    /// Gets or sets the host class for the field
    /// </summary>
    public ClassCriteria? HostClass { get; set; }


    /// <summary>
    /// Gets or sets the field type. Can be null.
    /// </summary>
    public TypeCriteria? Type { get; set; }


    /// <summary>
    /// Returns a hash code for the field criteria
    /// </summary>
    public override int GetHashCode()
    {
        // HostClass's own hash is folded in. Changing the host class after insertion into a hashed
        // collection also changes this hash.
        int hash = 17;
        hash = (hash * 31) + (HostClass != null ? HostClass.GetHashCode() : 0);
        hash = (hash * 31) + (FieldName != null ? FieldName.GetHashCode() : 0);
        hash = (hash * 31) + (Type != null ? Type.GetHashCode() : 0);
        return hash;
    }


    /// <summary>
    /// Determines whether this instance equals another object
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is not FieldCriteria other)
        {
            return false;
        }

        if (object.ReferenceEquals(this, obj))
        {
            return true;
        }

        // object.Equals lets a null HostClass or Type match only another null.
        return object.Equals(HostClass, other.HostClass) &&
               string.Equals(FieldName, other.FieldName, StringComparison.Ordinal) &&
               object.Equals(Type, other.Type);
    }


    /// <summary>
    /// Returns a string representation of this criteria for debugging
    /// </summary>
    public override string ToString()
    {
        string classStr = HostClass != null ? HostClass.ToString() : "(null)";
        string typeStr = Type != null ? Type.ToString() : "(any)";

        // Host "java.lang.System", field "out" and type "java.io.PrintStream" print
        // "java.lang.System.out : java.io.PrintStream".
        return $"{classStr}.{FieldName ?? "(null)"} : {typeStr}";
    }
}
