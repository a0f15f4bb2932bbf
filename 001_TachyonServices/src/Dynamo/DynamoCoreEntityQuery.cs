using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable.Query;
namespace Tachyon.Services.Dynamo;

using System.Collections.Specialized;
using System.ComponentModel;

/// <summary>
/// Observable list of entities exposed through the store; also reports faults raised while the
/// query is evaluated.
/// </summary>
public class DynamoCoreEntityQuery : SyncDisposable, IDynamoEntityQuery
{
    /// <summary>
    /// Shared event args so each change notification does not allocate.
    /// </summary>
    static readonly PropertyChangedEventArgs entityFaultsChanged = new(nameof(EntityFaults));
    static readonly PropertyChangingEventArgs entityFaultsChanging = new(nameof(EntityFaults));

    readonly DynamoCore core;
    readonly IObservableCollectionQuery<IDynamoEntity> observable;

    public event NotifyCollectionChangedEventHandler? CollectionChanged;
}
