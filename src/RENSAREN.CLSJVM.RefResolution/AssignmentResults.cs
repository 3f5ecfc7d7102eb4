using System;

namespace RENSAREN.CLSJVM.RefResolution;

/// <summary>
/// Represents the results of an assignment operation
/// </summary>
public class AssignmentResults
{
    /// <summary>
    /// Initializes a new instance of the AssignmentResults class
    /// </summary>
    /// <param name="kind">The assignment kind</param>
    /// <param name="sourceType">The source type</param>
    /// <param name="targetType">The target type</param>
    /// <exception cref="ArgumentNullException">Thrown when sourceType or targetType is null</exception>
    public AssignmentResults(AssignmentKind kind, TypeCriteria? sourceType, TypeCriteria? targetType)
    {
        // Kind is stored unchecked. Valid is false only for AssignmentKind.None, so every other
        // kind counts as a valid assignment.
        Kind = kind;
        // The parameters are typed nullable, but null is rejected here. After construction both
        // types are non-null, but the setters do not recheck.
        SourceType = sourceType ?? throw new ArgumentNullException(nameof(sourceType), "The source type cannot be null.");
        TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType), "The target type cannot be null.");
    }


    /// <summary>
    /// Gets a value indicating whether the assignment is valid
    /// </summary>
    public bool Valid => this.Kind != AssignmentKind.None;

    /// <summary>
    /// Gets or sets the kind of assignment
    /// </summary>
    public AssignmentKind Kind { get; set; }


    /// <summary>
    /// Gets or sets the source type of the assignment
    /// </summary>
    public TypeCriteria SourceType { get; set; }


    /// <summary>
    /// Gets or sets the target type of the assignment
    /// </summary>
    public TypeCriteria TargetType { get; set; }
}
