namespace Tachyon.Services.Dynamo;

/// <summary>
/// Defines a core entity within the dynamic system, representing a component that can be managed and manipulated by
/// users. Entities implementing this interface are associated with a core engine and identified by a unique
/// identifier.
/// </summary>
public partial interface IDynamoEntity : global::Tachyon.Services.Dynamo.IDynamoEntityAssociated, global::System.IEquatable<global::Tachyon.Services.Dynamo.IDynamoEntity>, global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging {
    /// <summary>
    /// Gets the core instance associated with this entity.
    /// </summary>
    IDynamoCore Core { get; }
    /// <summary>
    /// Gets the unique identifier associated with this entity.
    /// </summary>
    Guid Id { get; }
}
