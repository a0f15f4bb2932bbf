// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
using System.Collections.Specialized;
using Epiforge.Extensions.Collections.Specialized;
using Epiforge.Extensions.Components;

namespace Epiforge.Extensions.Expressions.Observable;

/// <summary>
/// What observable expressions and queries share: one lock under which they all evaluate and raise
/// their events, on whatever thread a source changed, so that chained observers never take locks
/// in opposite orders; and a way to follow any collection or dictionary that tells of its changes.
/// </summary>
static class Observation
{
    /// <summary>
    /// The lock (reentrant) held while an observable expression or query evaluates and raises events.
    /// </summary>
    public static readonly object Gate = new();

    /// <summary>
    /// Calls <paramref name="onChange"/> whenever <paramref name="source"/> raises
    /// <see cref="INotifyCollectionChanged.CollectionChanged"/> or <see cref="INotifyDictionaryChanged.DictionaryChanged"/>.
    /// </summary>
    /// <returns>An object whose disposal stops the calls, or <see langword="null"/> when the source tells of no changes.</returns>
    public static IDisposable? FollowChanges(object? source, Action onChange)
    {
        NotifyCollectionChangedEventHandler? collectionHandler = null;
        EventHandler<NotifyDictionaryChangedEventArgs<object, object?>>? dictionaryHandler = null;
        if (source is INotifyCollectionChanged collection)
            collection.CollectionChanged += collectionHandler = (_, _) => onChange();
        if (source is INotifyDictionaryChanged dictionary)
            dictionary.DictionaryChanged += dictionaryHandler = (_, _) => onChange();
        if (collectionHandler is null && dictionaryHandler is null)
            return null;
        return new DisposableAction(() =>
        {
            if (collectionHandler is not null)
                ((INotifyCollectionChanged)source!).CollectionChanged -= collectionHandler;
            if (dictionaryHandler is not null)
                ((INotifyDictionaryChanged)source!).DictionaryChanged -= dictionaryHandler;
        });
    }

    /// <summary>
    /// Turns <paramref name="current"/> into a list whose keys are <paramref name="target"/>, by
    /// removals, moves and insertions, reporting each step after making it. Equal runs at the start
    /// and the end are left alone, so a small change to a long list costs little.
    /// </summary>
    public static void Transform<TItem, TKey>(List<TItem> current, IReadOnlyList<TKey> target, Func<TItem, TKey> keyOf, Func<TKey, TItem> create, Action<int, TItem>? removed = null, Action<int, TItem>? inserted = null, Action<int, int, TItem>? moved = null)
    {
        var comparer = EqualityComparer<TKey>.Default;
        var start = 0;
        while (start < current.Count && start < target.Count && comparer.Equals(keyOf(current[start]), target[start]))
            ++start;
        int currentEnd = current.Count, targetEnd = target.Count;
        while (currentEnd > start && targetEnd > start && comparer.Equals(keyOf(current[currentEnd - 1]), target[targetEnd - 1]))
        {
            --currentEnd;
            --targetEnd;
        }
        // Items of the middle that the target's middle lacks go first, from the back so the
        // indices reported stay right.
        var unmatched = new List<TKey>(targetEnd - start);
        for (var index = start; index < targetEnd; ++index)
            unmatched.Add(target[index]);
        var keep = new bool[currentEnd - start];
        for (var index = start; index < currentEnd; ++index)
        {
            var match = unmatched.FindIndex(key => comparer.Equals(key, keyOf(current[index])));
            if (keep[index - start] = match >= 0)
                unmatched.RemoveAt(match);
        }
        for (var index = currentEnd - 1; index >= start; --index)
            if (!keep[index - start])
            {
                var item = current[index];
                current.RemoveAt(index);
                --currentEnd;
                removed?.Invoke(index, item);
            }
        // Then each position of the middle is filled from further on, or by a new item.
        for (var index = start; index < targetEnd; ++index)
        {
            if (index < currentEnd && comparer.Equals(keyOf(current[index]), target[index]))
                continue;
            var from = -1;
            for (var later = index + 1; later < currentEnd; ++later)
                if (comparer.Equals(keyOf(current[later]), target[index]))
                {
                    from = later;
                    break;
                }
            if (from >= 0)
            {
                var item = current[from];
                current.RemoveAt(from);
                current.Insert(index, item);
                moved?.Invoke(from, index, item);
            }
            else
            {
                var item = create(target[index]);
                current.Insert(index, item);
                ++currentEnd;
                inserted?.Invoke(index, item);
            }
        }
    }
}
