namespace Tachyon.Services.Dynamo;

/// <summary>
/// Defines a type that is associated with a Dynamo entity, providing access to the associated entity.
/// </summary>
public partial interface IDynamoEntityAssociated {
    /// <summary>
    /// Gets the entity associated with this instance, if any.
    /// </summary>
    IDynamoEntity Entity { get; }
}
