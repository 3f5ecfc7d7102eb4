using System;
using System.Collections.Generic;

namespace RENSAREN.CLSJVM.RefResolution;

/// <summary>
/// Represents criteria for finding classes by their simple (unqualified) name within specific package hierarchies
/// </summary>
public class AmbiguousClassCriteria
{
    /// <summary>
    /// Initializes a new instance of the AmbiguousClassCriteria class
    /// </summary>
    /// <param name="candidateNamespaces">The list of candidate namespaces (package hierarchies) to search within</param>
    /// <param name="simpleClassName">The simple (unqualified) class name to search for</param>
    /// <exception cref="ArgumentNullException">Thrown when candidateNamespaces or simpleClassName is null</exception>
    public AmbiguousClassCriteria(List<string> candidateNamespaces, string simpleClassName)
    {
        // The list reference is stored as given, not copied. A caller that later edits the list
        // changes this instance's hash and equality. An empty list is accepted.
        CandidateNamespaces = candidateNamespaces ?? throw new ArgumentNullException(nameof(candidateNamespaces), "The candidate namespace list cannot be null.");
        SimpleClassName = simpleClassName ?? throw new ArgumentNullException(nameof(simpleClassName), "The simple class name cannot be null.");
    }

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
    /// Creates criteria for an anonymous class with the specified candidate namespaces, name, and index.
    /// </summary>
    /// <param name="candidateNamespaces">The list of candidate namespaces (package hierarchies) to search within</param>
    /// <param name="simpleClassName">The simple (unqualified) class name to search for</param>
    /// <param name="anonymousIndex">The anonymous class index (non-negative number)</param>
    /// <returns>A new AmbiguousClassCriteria instance configured for anonymous class searches</returns>
    public static AmbiguousClassCriteria ForAnonymousClass(List<string> candidateNamespaces, string simpleClassName, int anonymousIndex)
    {
        // The constructor would also reject both nulls. Only the index check below is new to this
        // factory.
        if (candidateNamespaces == null)
        {
            throw new ArgumentNullException(nameof(candidateNamespaces), "The candidate namespace list cannot be null.");
        }

        if (simpleClassName == null)
        {
            throw new ArgumentNullException(nameof(simpleClassName), "The simple class name cannot be null.");
        }

        // -1 marks "not anonymous", so any negative index is refused rather than stored.
        if (anonymousIndex < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(anonymousIndex), "The anonymous class index must be non-negative.");
        }

        // Return a new criteria instance with the basic properties plus anonymous class information
        return new(candidateNamespaces, simpleClassName)
        {
            AnonymousClassIndex = anonymousIndex,
            InnerClassName = anonymousIndex.ToString(), // Anonymous classes use their index as their name
        };
    }


    /// <summary>
    /// Creates criteria for an inner class with the specified candidate namespaces, name, and index.
    /// </summary>
    /// <param name="candidateNamespaces">The list of candidate namespaces (package hierarchies) to search within</param>
    /// <param name="simpleClassName">The simple (unqualified) class name to search for</param>
    /// <param name="innerClassName">The inner (named) class name to search for</param>
    /// <returns>A new AmbiguousClassCriteria instance configured for inner class searches</returns>
    public static AmbiguousClassCriteria ForInnerClass(List<string> candidateNamespaces, string simpleClassName, string innerClassName)
    {
        if (candidateNamespaces == null)
        {
            throw new ArgumentNullException(nameof(candidateNamespaces), "The candidate namespace list cannot be null.");
        }

        if (simpleClassName == null)
        {
            throw new ArgumentNullException(nameof(simpleClassName), "The simple class name cannot be null.");
        }

        // Inner classes get AnonymousClassIndex -1 explicitly. An inner criteria named "2"
        // therefore never equals an anonymous one with index 2, even though both have
        // InnerClassName "2".
        if (innerClassName == null)
        {
            throw new ArgumentNullException(nameof(innerClassName), "The inner class name cannot be null.");
        }

        // Return a new criteria instance with the basic properties plus inner class information
        return new(candidateNamespaces, simpleClassName)
        {
            InnerClassName = innerClassName,
            AnonymousClassIndex = -1,
        };
    }

    /// <summary>
    /// Gets or sets the simple (unqualified) class name to search for
    /// </summary>
    public string? SimpleClassName { get; set; }


    /// <summary>
    /// Gets or sets the list of candidate namespaces (package hierarchies) to search within
    /// </summary>
    public List<string>? CandidateNamespaces { get; set; }


    /// <summary>
    /// Returns a hash code for the ambiguous class criteria
    /// </summary>
    public override int GetHashCode()
    {
        // This is a 17/31 multiply-add that wraps on overflow in the default unchecked context.
        // With a SimpleClassName hash h, the first step gives 17*31 + h = 527 + h.
        // string.GetHashCode is randomized per process on .NET Core, so these values must not be
        // persisted or compared across runs.
        int hash = 17;
        hash = (hash * 31) + (SimpleClassName != null ? SimpleClassName.GetHashCode() : 0);

        // Include hash codes for all namespaces in the list
        if (CandidateNamespaces != null)
        {
            // Namespaces are folded in list order, matching the positional comparison in Equals. A
            // null list and an empty list hash the same, but Equals treats them as different.
            foreach (string ns in CandidateNamespaces)
            {
                hash = (hash * 31) + (ns != null ? ns.GetHashCode() : 0);
            }
        }

        // Include inner class information in the hash calculation
        hash = (hash * 31) + (InnerClassName != null ? InnerClassName.GetHashCode() : 0);
        // This hashes every field Equals compares. Changing any of them after the instance is used
        // as a dictionary key changes its hash.
        hash = (hash * 31) + AnonymousClassIndex.GetHashCode();

        return hash;
    }


    /// <summary>
    /// Determines whether this instance equals another object
    /// </summary>
    public override bool Equals(object? obj)
    {

        // The type test comes first, so null or a foreign object returns false. The reference
        // check after it is only a shortcut.
        if (obj is not AmbiguousClassCriteria other)
        {
            return false;
        }

        if (object.ReferenceEquals(this, obj))
        {
            return true;
        }

        // The comparison is ordinal, so names differing only in case are distinct criteria.
        if (!string.Equals(SimpleClassName, other.SimpleClassName, StringComparison.Ordinal))
        {
            return false;
        }

        // Handle null lists
        if (CandidateNamespaces == null && other.CandidateNamespaces == null)
        {
            // Both null, continue checking other fields
        }
        else if (CandidateNamespaces == null || other.CandidateNamespaces == null)
        {
            return false; // One is null, the other is not
        }
        else
        {
            // Check list lengths
            if (CandidateNamespaces.Count != other.CandidateNamespaces.Count)
            {
                return false;
            }

            // Check each item in the lists
            for (int i = 0; i < CandidateNamespaces.Count; i++)
            {
                // The comparison is order-sensitive: the same namespaces in a different order are
                // not equal.
                if (!string.Equals(CandidateNamespaces[i], other.CandidateNamespaces[i], StringComparison.Ordinal))
                {
                    return false;
                }
            }
        }

        // Check inner class information
        return string.Equals(InnerClassName, other.InnerClassName, StringComparison.Ordinal) &&
               this.AnonymousClassIndex == other.AnonymousClassIndex;
    }


    /// <summary>
    /// Returns a string representation of this criteria for debugging
    /// </summary>
    public override string ToString()
    {
        // Namespaces ["java.util", "java.io"], name "Map" and inner "Entry" print as
        // "[java.util|java.io].Map$Entry".
        string namespaces = CandidateNamespaces != null
            ? string.Join("|", CandidateNamespaces)
            : "(null)";

        string result = $"[{namespaces}].{SimpleClassName ?? "(null)"}";

        // ForAnonymousClass sets InnerClassName to the index text, so those instances print
        // through this branch, e.g. index 2 gives "$2". The index branch is reached only when the
        // index was set directly and InnerClassName left null.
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
