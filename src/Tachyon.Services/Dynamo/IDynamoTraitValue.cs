namespace Tachyon.Services.Dynamo;

/// <summary>
/// Represents a trait name/value pair.
/// </summary>
public partial interface IDynamoTraitValue : global::Tachyon.Services.Dynamo.IDynamoEntityAssociated, global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging {
    /// <summary>
    /// Gets the subject's trait.
    /// </summary>
    IDynamoTrait Trait { get; }
    /// <summary>
    /// Gets the trait value's value.
    /// </summary>
    object Value { get; }
}
