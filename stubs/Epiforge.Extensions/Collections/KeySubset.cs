// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
using System.Collections;
using System.Collections.Specialized;

namespace Epiforge.Extensions.Collections;

/// <summary>
/// The keys of a list that a key source also holds, kept up to date while the source tells of its changes.
/// </summary>
/// <typeparam name="TKey">The type of the keys.</typeparam>
public class KeySubset<TKey> : IReadOnlyList<TKey>, INotifyCollectionChanged
{
    readonly IReadOnlyList<TKey> keys;
    readonly bool orderBySource;
    readonly IEnumerable<TKey> source;
    IReadOnlyList<TKey> subset;

    /// <summary>
    /// Initializes the subset of <paramref name="keys"/> that <paramref name="source"/> holds.
    /// </summary>
    /// <param name="source">The key source; when it is <see cref="INotifyCollectionChanged"/>, the subset follows it.</param>
    /// <param name="keys">The keys of interest.</param>
    /// <param name="orderBySource">Whether the subset comes in the source's order rather than in the order of <paramref name="keys"/>.</param>
    public KeySubset(IEnumerable<TKey> source, IEnumerable<TKey> keys, bool orderBySource)
    {
        this.source = source;
        this.keys = [.. keys];
        this.orderBySource = orderBySource;
        subset = Compute();
        if (source is INotifyCollectionChanged notifying)
            notifying.CollectionChanged += (_, _) =>
            {
                var next = Compute();
                if (next.SequenceEqual(subset))
                    return;
                subset = next;
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            };
    }

    /// <inheritdoc/>
    public TKey this[int index] => subset[index];

    /// <inheritdoc/>
    public int Count => subset.Count;

    /// <summary>
    /// Occurs when the subset has changed.
    /// </summary>
    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    IReadOnlyList<TKey> Compute()
    {
        var held = source.ToHashSet();
        return orderBySource ? [.. source.Where(keys.Contains).Distinct()] : [.. keys.Where(held.Contains)];
    }

    /// <inheritdoc/>
    public IEnumerator<TKey> GetEnumerator() => subset.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
