namespace Tachyon.Services.Dynamo;

/// <summary>
/// Defines a live query that provides access to entities retrieved from the Dynamo engine.
/// </summary>
/// <remarks>Instances of this interface support observability, enabling consumers to react to changes in the
/// underlying collection. The provided information allows for more granular change detection than the standard collection
/// notifications. Entities are regually committed to Dynamo causing a live query to be updated to reflect the revised
/// contents of the queried range.</remarks>
public partial interface IDynamoEntityQuery : global::System.IDisposable, global::Epiforge.Extensions.Components.IDisposalStatus, global::Epiforge.Extensions.Components.INotifyDisposalOverridden, global::Epiforge.Extensions.Components.INotifyDisposed, global::Epiforge.Extensions.Components.INotifyDisposing, global::System.Collections.Specialized.INotifyCollectionChanged, global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging, global::System.Collections.Generic.IReadOnlyList<global::Tachyon.Services.Dynamo.IDynamoEntity>, global::System.Collections.Generic.IEnumerable<global::Tachyon.Services.Dynamo.IDynamoEntity>, global::System.Collections.IEnumerable, global::System.Collections.Generic.IReadOnlyCollection<global::Tachyon.Services.Dynamo.IDynamoEntity> {
    /// <summary>
    /// Gets a dictionary that maps entity to exceptions that occurred during the processing of each entity.
    /// </summary>
    IReadOnlyDictionary<global::Tachyon.Services.Dynamo.IDynamoEntity, global::System.Exception> EntityFaults { get; }
}
