namespace Tachyon.Services.Dynamo;

/// <summary>
/// Provides a set of initialization parameters for (<see cref="IDynamoAssignmentFactory.Schema(DynamoAssignmentInitArgs)"/>).
/// </summary>
/// <param name="Id">The identifier for the <see cref="IDynamoAssignment"/>.</param>
/// <param name="Person">The <see cref="IDynamoPerson"/> being assigned a <see cref="IDynamoWorkItem"/>.</param>
/// <param name="WorkItem">The <see cref="IDynamoWorkItem"/> to assign.</param>
public readonly record struct DynamoAssignmentInitArgs (Guid Id, IDynamoPerson Person, IDynamoWorkItem WorkItem);

/// <summary>
/// Represents an assignment of a <see cref="IDynamoWorkItem"/> to an <see cref="IDynamoPerson"/>.
/// </summary>
public class DynamoAssignment : DynamoEntity, IDynamoAssignment {
    /// <summary>
    /// Person and work item are readonly fields exposed through get-only properties, so an
    /// assignment cannot be moved to another person or item.
    /// </summary>
    readonly IDynamoPerson person;
    /// <summary>
    /// The Id in the init args sets the assignment's identifier; Person and WorkItem set these
    /// fields.
    /// </summary>
    readonly IDynamoWorkItem workItem;

    public DynamoAssignment(DynamoAssignmentInitArgs args) : base(args)
    {
        person = args.Person;
        workItem = args.WorkItem;
    }

    /// <summary>
    /// Gets the <see cref="IDynamoPerson"/>.
    /// </summary>
    public IDynamoPerson Person => person;

    /// <summary>
    /// Gets the <see cref="IDynamoWorkItem"/>.
    /// </summary>
    public IDynamoWorkItem WorkItem => workItem;
}
