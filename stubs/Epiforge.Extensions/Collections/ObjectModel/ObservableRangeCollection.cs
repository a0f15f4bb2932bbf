// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Epiforge.Extensions.Collections.ObjectModel;

/// <summary>
/// An <see cref="ObservableCollection{T}"/> that can also add, replace and sort many items with one notification.
/// </summary>
/// <typeparam name="T">The type of the items.</typeparam>
public class ObservableRangeCollection<T> : ObservableCollection<T>
{
    static readonly PropertyChangedEventArgs countChanged = new(nameof(Count));
    static readonly PropertyChangedEventArgs indexerChanged = new("Item[]");

    /// <summary>
    /// Initializes an empty collection.
    /// </summary>
    public ObservableRangeCollection()
    {
    }

    /// <summary>
    /// Initializes a collection holding the given items.
    /// </summary>
    public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
    {
    }

    /// <summary>
    /// Appends items, raising one <see cref="NotifyCollectionChangedAction.Add"/> for all of them.
    /// </summary>
    public void AddRange(IEnumerable<T> items)
    {
        List<T> added = [.. items];
        if (added.Count == 0)
            return;
        CheckReentrancy();
        var startingIndex = Count;
        foreach (var item in added)
            Items.Add(item);
        OnPropertyChanged(countChanged);
        OnPropertyChanged(indexerChanged);
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, startingIndex));
    }

    /// <summary>
    /// Wraps the collection in a live read-only view.
    /// </summary>
    public ReadOnlyObservableRangeCollection<T> AsReadOnly() => new(this);

    /// <summary>
    /// Keeps this collection in step with a key source: each key the source holds contributes the
    /// item <paramref name="selector"/> gives for it, added when the key arrives and removed when it leaves.
    /// </summary>
    /// <returns>An object whose disposal stops following the source; the items stay.</returns>
    public IDisposable ConnectToKeySource<TKey>(IEnumerable<TKey> keySource, Func<TKey, T> selector) =>
        new KeySourceConnection<TKey, TKey>(this, keySource, key => key, selector);

    /// <summary>
    /// Keeps this collection in step with a source of items, each known by the key
    /// <paramref name="keySelector"/> gives: an item is added when its key arrives in the source
    /// and removed when it leaves.
    /// </summary>
    /// <returns>An object whose disposal stops following the source; the items stay.</returns>
    public IDisposable ConnectToKeySource<TKey>(IEnumerable<T> source, Func<T, TKey> keySelector) =>
        new KeySourceConnection<T, TKey>(this, source, keySelector, item => item);

    /// <summary>
    /// Readies the collection for its observers. Notifications are always on in this stand-in, so
    /// there is nothing left to do.
    /// </summary>
    public void Engage()
    {
    }

    /// <summary>
    /// Gets the first item that matches <paramref name="predicate"/>.
    /// </summary>
    /// <exception cref="InvalidOperationException">No item matches.</exception>
    public T Get(Func<T, bool> predicate) => Items.First(predicate);

    /// <summary>
    /// Replaces the whole contents with <paramref name="newItems"/>, raising one <see cref="NotifyCollectionChangedAction.Reset"/>.
    /// </summary>
    public void Reset(IEnumerable<T> newItems)
    {
        List<T> items = [.. newItems];
        CheckReentrancy();
        Items.Clear();
        foreach (var item in items)
            Items.Add(item);
        OnPropertyChanged(countChanged);
        OnPropertyChanged(indexerChanged);
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    /// <summary>
    /// Sorts the items in place (a stable sort), raising one <see cref="NotifyCollectionChangedAction.Reset"/>
    /// when the order changed.
    /// </summary>
    public void SortInPlace(IComparer<T> comparer)
    {
        List<T> sorted = [.. Items.Order(comparer)];
        if (!sorted.SequenceEqual(Items))
            Reset(sorted);
    }

    /// <summary>
    /// Follows a source for <see cref="ConnectToKeySource{TKey}(IEnumerable{TKey}, Func{TKey, T})"/>.
    /// </summary>
    sealed class KeySourceConnection<TSourceItem, TKey> : IDisposable
    {
        readonly ObservableRangeCollection<T> collection;
        List<(TKey Key, T Item)> contributed = [];
        readonly Func<TSourceItem, TKey> keySelector;
        readonly Func<TSourceItem, T> itemSelector;
        readonly IEnumerable<TSourceItem> source;

        public KeySourceConnection(ObservableRangeCollection<T> collection, IEnumerable<TSourceItem> source, Func<TSourceItem, TKey> keySelector, Func<TSourceItem, T> itemSelector)
        {
            this.collection = collection;
            this.source = source;
            this.keySelector = keySelector;
            this.itemSelector = itemSelector;
            Synchronize();
            if (source is INotifyCollectionChanged notifying)
                notifying.CollectionChanged += HandleSourceChanged;
        }

        public void Dispose()
        {
            if (source is INotifyCollectionChanged notifying)
                notifying.CollectionChanged -= HandleSourceChanged;
        }

        void HandleSourceChanged(object? sender, NotifyCollectionChangedEventArgs e) => Synchronize();

        /// <summary>
        /// Removes the items of keys that left the source and adds those of keys that arrived;
        /// a key given several times counts as many times.
        /// </summary>
        void Synchronize()
        {
            var keys = source.Select(keySelector).ToList();
            var kept = new List<(TKey Key, T Item)>();
            var departed = new List<T>();
            var comparer = EqualityComparer<TKey>.Default;
            foreach (var entry in contributed)
            {
                var index = keys.FindIndex(key => comparer.Equals(key, entry.Key));
                if (index < 0)
                    departed.Add(entry.Item);
                else
                {
                    keys.RemoveAt(index);
                    kept.Add(entry);
                }
            }
            foreach (var item in departed)
                collection.Remove(item);
            var arrived = source.Where(sourceItem => keys.Remove(keySelector(sourceItem))).Select(sourceItem => (Key: keySelector(sourceItem), Item: itemSelector(sourceItem))).ToList();
            collection.AddRange(arrived.Select(entry => entry.Item));
            contributed = [.. kept, .. arrived];
        }
    }
}

/// <summary>
/// A live read-only view of an <see cref="ObservableRangeCollection{T}"/>.
/// </summary>
/// <typeparam name="T">The type of the items.</typeparam>
/// <param name="list">The collection to view.</param>
public class ReadOnlyObservableRangeCollection<T>(ObservableRangeCollection<T> list) : ReadOnlyObservableCollection<T>(list)
{
}
