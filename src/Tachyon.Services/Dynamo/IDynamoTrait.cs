namespace Tachyon.Services.Dynamo;

/// <summary>
/// Defines a configurable characteristic that can be applied to join a <see cref="Tachyon.Data.Trait"/> with <see cref="Tachyon.Data.TraitValue"/> for a subject.
/// </summary>
/// <remarks><see cref="IDynamoTrait"/> instances are identified by a unique <see cref="IDynamoEntity.Id"/>. A <see cref="IDynamoTrait"/> must have a <see cref="DataType"/> and must be defined for a trait subject such as <see cref="Tachyon.Data.BuiltInType"/> or <see cref="IDynamoEntity"/>.</remarks>
public partial interface IDynamoTrait : global::Tachyon.Services.Dynamo.IDynamoEntity {
    /// <summary>
    /// Gets the data type.
    /// </summary>
    global::Tachyon.Data.DataType DataType { get; }
    /// <summary>
    /// Gets the trait's subject.
    /// </summary>
    global::OneOf.OneOf<global::System.Type, global::Tachyon.Services.Dynamo.IDynamoTrait> Subject { get; }
}
