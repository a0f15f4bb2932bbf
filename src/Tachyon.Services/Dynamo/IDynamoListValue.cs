namespace Tachyon.Services.Dynamo;

/// <summary>
/// Defines a value stored in a trait whose data type is a list.
/// </summary>
/// <remarks><see cref="IDynamoListValue"/> instances are identified by a unique <see cref="IDynamoEntity.Id"/>.</remarks>
public partial interface IDynamoListValue : global::Tachyon.Services.Dynamo.IDynamoEntity {
    /// <summary>
    /// Gets the trait associated with this list value.
    /// </summary>
    IDynamoTrait Trait { get; }
}
