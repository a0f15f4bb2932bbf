/*
 * Presents a live query of entities as a read-only list that raises its own change events. The
 * constructor subscribes to the wrapped query's collection and property events and re-raises them
 * from this object. The indexer, Count and enumeration read straight through to the wrapped query,
 * so they always show its current contents. Dispose unsubscribes the three handlers and then
 * disposes the wrapped query, which this object owns from construction on.
 */
using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable.Query;
namespace Tachyon.Services.Dynamo;

using System.Collections.Specialized;
using System.ComponentModel;

public class DynamoCoreEntityQuery : SyncDisposable, IDynamoEntityQuery
{
    static readonly PropertyChangedEventArgs entityFaultsChanged = new(nameof(EntityFaults));
    static readonly PropertyChangingEventArgs entityFaultsChanging = new(nameof(EntityFaults));

    readonly DynamoCore core;
    readonly IObservableCollectionQuery<IDynamoEntity> observable;

    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    /// <summary>
    /// Takes ownership of the live query, passing on its changes as its own.
    /// </summary>
    public DynamoCoreEntityQuery(DynamoCore core, IObservableCollectionQuery<IDynamoEntity> observable)
    {
        this.core = core;
        this.observable = observable;
        // These three subscriptions are undone one for one in Dispose. A handler added here and
        // not removed there would keep forwarding events after disposal.
        observable.CollectionChanged += HandleObservableCollectionChanged;
        observable.PropertyChanging += HandleObservablePropertyChanging;
        observable.PropertyChanged += HandleObservablePropertyChanged;
    }

    public IDynamoEntity this[int index] => observable[index];

    public int Count => observable.Count;

    /// <summary>
    /// The live query leaves out an entity whose predicate faults without telling why, so no fault
    /// is known to report.
    /// </summary>
    public IReadOnlyDictionary<IDynamoEntity, Exception> EntityFaults { get; } = new Dictionary<IDynamoEntity, Exception>();

    protected override bool Dispose(bool disposing)
    {
        if (disposing)
        {
            // Unsubscribing before disposing the wrapped query keeps any events raised during its
            // teardown from reaching this object's subscribers.
            observable.CollectionChanged -= HandleObservableCollectionChanged;
            observable.PropertyChanging -= HandleObservablePropertyChanging;
            observable.PropertyChanged -= HandleObservablePropertyChanged;
            observable.Dispose();
        }
        return true;
    }

    public IEnumerator<IDynamoEntity> GetEnumerator() => observable.GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// The sender is replaced with this wrapper, so handlers see the object they subscribed to and
    /// not the inner query.
    /// </summary>
    void HandleObservableCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) => CollectionChanged?.Invoke(this, e);

    /// <summary>
    /// The inner event args are passed on unchanged, so the property names reported are the wrapped
    /// query's own.
    /// </summary>
    void HandleObservablePropertyChanged(object? sender, PropertyChangedEventArgs e) => OnPropertyChanged(e);

    void HandleObservablePropertyChanging(object? sender, PropertyChangingEventArgs e) => OnPropertyChanging(e);
}
