using System;
using System.Text;

namespace RENSAREN.CLSJVM.RefResolution;

/// <summary>
/// Represents criteria for finding a type
/// </summary>
public class TypeCriteria
{
    /// <summary>
    /// Initializes a new instance of the TypeCriteria class
    /// </summary>
    /// <param name="typeName">The type name</param>
    /// <exception cref="ArgumentNullException">Thrown when typeName is null</exception>
    public TypeCriteria(string typeName)
    {
        TypeName = typeName ?? throw new ArgumentNullException(nameof(typeName), "The type name cannot be null.");
    }


    /// <summary>
    /// Initializes a new instance of the TypeCriteria class with array dimensions and primitive flag
    /// </summary>
    /// <param name="typeName">The base type name</param>
    /// <param name="isArray">Whether this type represents an array</param>
    /// <param name="arrayDimensions">The number of array dimensions</param>
    /// <param name="isPrimitive">Whether this type is a primitive</param>
    /// <exception cref="ArgumentNullException">Thrown when typeName is null</exception>
    public TypeCriteria(string typeName, bool isArray, int arrayDimensions, bool isPrimitive)
    {
        // Values are stored without validation. ArrayDimensions may be nonzero while IsArray is
        // false, and both still take part in Equals.
        TypeName = typeName ?? throw new ArgumentNullException(nameof(typeName), "The type name cannot be null.");
        IsArray = isArray;
        ArrayDimensions = arrayDimensions;
        IsPrimitive = isPrimitive;
    }

    /// <summary>
    /// Creates a TypeCriteria instance for a primitive type.
    /// </summary>
    /// <param name="primitiveName">The primitive type name (e.g., "int", "boolean")</param>
    public static TypeCriteria ForPrimitive(string primitiveName)
    {
        if (primitiveName == null)
        {
            throw new ArgumentNullException(nameof(primitiveName), "The primitive type name cannot be null.");
        }

        // This factory never produces an array. An array of a primitive goes through ForArray.
        return new(primitiveName, isArray: false, arrayDimensions: 0, isPrimitive: true);
    }


    /// <summary>
    /// Creates a TypeCriteria instance for an array type.
    /// </summary>
    /// <param name="elementType">The element type</param>
    /// <param name="dimensions">The array dimensions (1 for single array, 2 for 2D array, etc.)</param>
    public static TypeCriteria ForArray(TypeCriteria elementType, int dimensions)
    {
        if (elementType == null)
        {
            throw new ArgumentNullException(nameof(elementType), "The element type cannot be null.");
        }

        // Zero or negative dimensions are rejected, so the result always has IsArray true and at
        // least one "[]".
        if (dimensions < 1)
        {
            throw new ArgumentOutOfRangeException(nameof(dimensions), "Array dimensions must be at least one.");
        }

        // Only the element's name and primitive flag carry over, and its own array dimensions are
        // dropped. ForArray on a one-dimensional int array with 2 gives int[][], not int[][][].
        return new(elementType.TypeName, isArray: true, arrayDimensions: dimensions, isPrimitive: elementType.IsPrimitive);
    }


    /// <summary>
    /// Gets or sets a boolean indicating if the type is an array.
    /// </summary>
    public bool IsArray { get; set; }


    /// <summary>
    /// Gets or sets the array dimensions (only relevant when IsArray is true)
    /// </summary>
    public int ArrayDimensions { get; set; }


    /// <summary>
    /// Gets or sets the type name
    /// </summary>
    public string? TypeName { get; set; }


    /// <summary>
    /// Gets or sets a boolean flag indicating if the parameter is a Java primitive.
    /// </summary>
    public bool IsPrimitive { get; set; }


    /// <summary>
    /// Returns a hash code for the type criteria
    /// </summary>
    public override int GetHashCode()
    {
        // This covers the same fields as Equals. String hash values differ between processes.
        int hash = 17;
        hash = (hash * 31) + (TypeName != null ? TypeName.GetHashCode() : 0);
        hash = (hash * 31) + IsArray.GetHashCode();
        hash = (hash * 31) + ArrayDimensions.GetHashCode();
        hash = (hash * 31) + IsPrimitive.GetHashCode();
        return hash;
    }


    /// <summary>
    /// Determines whether this instance equals another object
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is not TypeCriteria other)
        {
            return false;
        }

        if (object.ReferenceEquals(this, obj))
        {
            return true;
        }

        // IsPrimitive is compared, so "int" built with the one-argument constructor (IsPrimitive
        // false) does not equal ForPrimitive("int").
        return string.Equals(TypeName, other.TypeName, StringComparison.Ordinal) &&
               this.IsArray == other.IsArray &&
               this.ArrayDimensions == other.ArrayDimensions &&
               this.IsPrimitive == other.IsPrimitive;
    }


    /// <summary>
    /// Returns the code representation of the type criteria (e.g., "int[][]")
    /// </summary>
    /// <returns>The code representation of the type criteria</returns>
    public string ToCodeView()
    {
        // "int" with IsArray true and 2 dimensions gives "int[][]". Brackets appear only when
        // IsArray is true, and IsPrimitive is not shown.
        StringBuilder sb = new StringBuilder();
        sb.Append(TypeName ?? "null");
        if (this.IsArray)
        {
            for (int i = 0; i < ArrayDimensions; i++)
            {
                sb.Append("[]");
            }
        }
        return sb.ToString();
    }


    /// <summary>
    /// Returns a string representation of this criteria for debugging
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(TypeName ?? "(null)");

        if (this.IsArray == true)
        {
            // Add dimension information
            for (int i = 0; i < ArrayDimensions; i++)
            {
                sb.Append("[]");
            }
        }

        // Unlike ToCodeView, ToString appends the primitive marker after the brackets, e.g.
        // "int[][] (primitive)".
        if (this.IsPrimitive == true)
        {
            sb.Append(" (primitive)");
        }

        return sb.ToString();
    }
}
