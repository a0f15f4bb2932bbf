// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using Epiforge.Extensions.Collections.Specialized;

namespace Epiforge.Extensions.Collections.ObjectModel;

/// <summary>
/// A dictionary safe for concurrent readers and writers that raises <see cref="DictionaryChanged"/>
/// after each change, on the thread that made it.
/// </summary>
/// <typeparam name="TKey">The type of the keys.</typeparam>
/// <typeparam name="TValue">The type of the values.</typeparam>
public class ObservableConcurrentDictionary<TKey, TValue> : IReadOnlyDictionary<TKey, TValue>, INotifyDictionaryChanged<TKey, TValue>
    where TKey : notnull
{
    readonly ConcurrentDictionary<TKey, TValue> dictionary = new();
    readonly DictionaryChangedEvents<TKey, TValue> events = new();

    /// <summary>
    /// Gets the value of a key, or adds or replaces it.
    /// </summary>
    /// <exception cref="KeyNotFoundException">Getting a key that is not in the dictionary.</exception>
    public TValue this[TKey key]
    {
        get => dictionary[key];
        set
        {
            for (;;)
                if (dictionary.TryGetValue(key, out var oldValue))
                {
                    if (dictionary.TryUpdate(key, value, oldValue))
                    {
                        events.Raise(this, new(NotifyDictionaryChangedAction.Replace, [new(key, value)], [new(key, oldValue)]));
                        return;
                    }
                }
                else if (TryAdd(key, value))
                    return;
        }
    }

    /// <inheritdoc/>
    public int Count => dictionary.Count;

    /// <inheritdoc/>
    public IEnumerable<TKey> Keys => dictionary.Keys;

    /// <inheritdoc/>
    public IEnumerable<TValue> Values => dictionary.Values;

    /// <summary>
    /// Occurs after the dictionary has changed.
    /// </summary>
    public event EventHandler<NotifyDictionaryChangedEventArgs<TKey, TValue>>? DictionaryChanged
    {
        add => events.Add(value);
        remove => events.Remove(value);
    }

    event EventHandler<NotifyDictionaryChangedEventArgs<object, object?>>? INotifyDictionaryChanged.DictionaryChanged
    {
        add => events.Add(value);
        remove => events.Remove(value);
    }

    /// <inheritdoc/>
    public bool ContainsKey(TKey key) => dictionary.ContainsKey(key);

    /// <inheritdoc/>
    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => dictionary.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Adds an entry unless the key is already there.
    /// </summary>
    /// <returns><see langword="true"/> when the entry was added.</returns>
    public bool TryAdd(TKey key, TValue value)
    {
        if (!dictionary.TryAdd(key, value))
            return false;
        events.Raise(this, new(NotifyDictionaryChangedAction.Add, [new(key, value)]));
        return true;
    }

    /// <inheritdoc/>
    public bool TryGetValue(TKey key, [MaybeNullWhen(false)] out TValue value) => dictionary.TryGetValue(key, out value);

    /// <summary>
    /// Removes a key when it is there.
    /// </summary>
    /// <returns><see langword="true"/> when the entry was removed.</returns>
    public bool TryRemove(TKey key, [MaybeNullWhen(false)] out TValue value)
    {
        if (!dictionary.TryRemove(key, out value))
            return false;
        events.Raise(this, new(NotifyDictionaryChangedAction.Remove, oldItems: [new(key, value)]));
        return true;
    }
}
