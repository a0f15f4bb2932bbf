namespace Tachyon.Services.Dynamo;

/// <summary>
/// Represents an assignment to a person, indicating responsibility for a specific work item.
/// </summary>
public partial interface IDynamoAssignment : global::Tachyon.Services.Dynamo.IDynamoEntity {
    /// <summary>
    /// Gets the person associated with the work item.
    /// </summary>
    IDynamoPerson Person { get; }
    /// <summary>
    /// Gets the work item associated with this assignment.
    /// </summary>
    IDynamoWorkItem WorkItem { get; }
}
