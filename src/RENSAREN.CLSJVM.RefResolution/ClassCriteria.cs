using System;

namespace RENSAREN.CLSJVM.RefResolution;

/// <summary>
/// Represents criteria for finding a class by its fully qualified name
/// </summary>
public class ClassCriteria
{
    /// <summary>
    /// Initializes a new instance of the ClassCriteria class
    /// </summary>
    /// <param name="fullClassName">The fully qualified class name (e.g., "java.util.concurrent.ThreadLocalRandom")</param>
    /// <exception cref="ArgumentNullException">Thrown when the fullClassName is null</exception>
    public ClassCriteria(string fullClassName)
    {
        // Only the full name is required. InnerClassName stays null and AnonymousClassIndex stays
        // -1 unless they are set afterwards.
        FullClassName = fullClassName ?? throw new ArgumentNullException(nameof(fullClassName), "The fully qualified class name cannot be null.");
    }


    /// <summary>
    /// Gets or sets the fully qualified class name
    /// </summary>
    public string? FullClassName { get; set; }


    /// <summary>
    /// Gets or sets the inner class name (if any)
    /// </summary>
    public string? InnerClassName { get; set; }

    /// <summary>
    /// Gets or sets the anonymous class index (if any)
    /// The type is an int. -1 means it is not an anonymous class.
    /// </summary>

    public int AnonymousClassIndex { get; set; } = -1;


    /// <summary>
    /// Returns a hash code for the class criteria
    /// </summary>
    public override int GetHashCode()
    {
        // This uses the same 17/31 scheme over the three fields Equals compares. String hashes
        // differ between processes.
        int hash = 17;
        hash = (hash * 31) + (FullClassName != null ? FullClassName.GetHashCode() : 0);
        hash = (hash * 31) + (InnerClassName != null ? InnerClassName.GetHashCode() : 0);
        hash = (hash * 31) + AnonymousClassIndex.GetHashCode();
        return hash;
    }


    /// <summary>
    /// Determines whether this instance equals another object
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is not ClassCriteria other)
        {
            return false;
        }

        if (object.ReferenceEquals(this, obj))
        {
            return true;
        }

        // All names are compared ordinally and case-sensitively. Changing InnerClassName or
        // AnonymousClassIndex after the instance is used as a dictionary key changes its hash.
        return string.Equals(FullClassName, other.FullClassName, StringComparison.Ordinal) &&
               string.Equals(InnerClassName, other.InnerClassName, StringComparison.Ordinal) &&
               this.AnonymousClassIndex == other.AnonymousClassIndex;
    }


    /// <summary>
    /// Returns a string representation of this criteria for debugging
    /// </summary>
    public override string ToString()
    {
        // "java.util.Map" with inner "Entry" prints "java.util.Map$Entry". When both an inner name
        // and an index are set, only the inner name is shown.
        string result = FullClassName ?? "(null)";

        if (InnerClassName != null)
        {
            result += $"${InnerClassName}";
        }
        else if (this.AnonymousClassIndex >= 0)
        {
            result += $"${this.AnonymousClassIndex}";
        }

        return result;
    }
}
