// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Epiforge.Extensions.Collections.Specialized;
using Epiforge.Extensions.Components;

namespace Epiforge.Extensions.Collections.ObjectModel;

/// <summary>
/// A dictionary that raises <see cref="DictionaryChanged"/> after each change, and
/// <see cref="INotifyPropertyChanged.PropertyChanged"/> when its <see cref="Count"/> changes.
/// Like <see cref="Dictionary{TKey, TValue}"/>, it is not safe for concurrent writers.
/// </summary>
/// <typeparam name="TKey">The type of the keys.</typeparam>
/// <typeparam name="TValue">The type of the values.</typeparam>
public class ObservableDictionary<TKey, TValue> : PropertyChangeNotifier, IDictionary<TKey, TValue>, IReadOnlyDictionary<TKey, TValue>, INotifyDictionaryChanged<TKey, TValue>
    where TKey : notnull
{
    static readonly PropertyChangedEventArgs countChanged = new(nameof(Count));
    static readonly PropertyChangingEventArgs countChanging = new(nameof(Count));

    readonly Dictionary<TKey, TValue> dictionary;
    readonly DictionaryChangedEvents<TKey, TValue> events = new();

    /// <summary>
    /// Initializes an empty dictionary.
    /// </summary>
    public ObservableDictionary() =>
        dictionary = [];

    /// <summary>
    /// Initializes a dictionary holding the given entries.
    /// </summary>
    public ObservableDictionary(IEnumerable<KeyValuePair<TKey, TValue>> collection) =>
        dictionary = new(collection);

    /// <summary>
    /// Gets the value of a key, or adds or replaces it.
    /// </summary>
    /// <exception cref="KeyNotFoundException">Getting a key that is not in the dictionary.</exception>
    public TValue this[TKey key]
    {
        get => dictionary[key];
        set
        {
            if (dictionary.TryGetValue(key, out var oldValue))
            {
                dictionary[key] = value;
                events.Raise(this, new(NotifyDictionaryChangedAction.Replace, [new(key, value)], [new(key, oldValue)]));
            }
            else
                Add(key, value);
        }
    }

    /// <inheritdoc/>
    public int Count => dictionary.Count;

    bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly => false;

    /// <inheritdoc/>
    public ICollection<TKey> Keys => dictionary.Keys;

    IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys => dictionary.Keys;

    /// <inheritdoc/>
    public ICollection<TValue> Values => dictionary.Values;

    IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values => dictionary.Values;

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

    /// <summary>
    /// Adds an entry.
    /// </summary>
    /// <exception cref="ArgumentException">The key is already in the dictionary.</exception>
    public void Add(TKey key, TValue value) =>
        AddRange([new(key, value)]);

    void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) =>
        AddRange([item]);

    /// <summary>
    /// Adds entries, raising one notification for all of them.
    /// </summary>
    /// <exception cref="ArgumentException">A key is already in the dictionary or given twice; nothing is added.</exception>
    public void AddRange(IEnumerable<KeyValuePair<TKey, TValue>> keyValuePairs)
    {
        IReadOnlyList<KeyValuePair<TKey, TValue>> added = [.. keyValuePairs];
        var keys = new HashSet<TKey>(dictionary.Comparer);
        foreach (var entry in added)
            if (dictionary.ContainsKey(entry.Key) || !keys.Add(entry.Key))
                throw new ArgumentException($"An entry with the key {entry.Key} is already present.", nameof(keyValuePairs));
        if (added.Count == 0)
            return;
        OnPropertyChanging(countChanging);
        foreach (var entry in added)
            dictionary.Add(entry.Key, entry.Value);
        OnPropertyChanged(countChanged);
        events.Raise(this, new(NotifyDictionaryChangedAction.Add, added));
    }

    /// <summary>
    /// Wraps the dictionary in a live read-only view.
    /// </summary>
    public ReadOnlyObservableRangeDictionary<TKey, TValue> AsReadOnly() => new(this);

    /// <summary>
    /// Removes every entry.
    /// </summary>
    public void Clear()
    {
        if (dictionary.Count == 0)
            return;
        IReadOnlyList<KeyValuePair<TKey, TValue>> removed = [.. dictionary];
        OnPropertyChanging(countChanging);
        dictionary.Clear();
        OnPropertyChanged(countChanged);
        events.Raise(this, new(NotifyDictionaryChangedAction.Reset, oldItems: removed));
    }

    bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) =>
        ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Contains(item);

    /// <inheritdoc/>
    public bool ContainsKey(TKey key) => dictionary.ContainsKey(key);

    void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) =>
        ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).CopyTo(array, arrayIndex);

    /// <inheritdoc/>
    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => dictionary.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Removes a key.
    /// </summary>
    /// <returns><see langword="true"/> when the key was there.</returns>
    public bool Remove(TKey key) => RemoveRange([key]).Count > 0;

    bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) =>
        ((ICollection<KeyValuePair<TKey, TValue>>)this).Contains(item) && Remove(item.Key);

    /// <summary>
    /// Removes keys, raising one notification for all of them; keys not in the dictionary are skipped.
    /// </summary>
    /// <returns>The entries removed.</returns>
    public IReadOnlyList<KeyValuePair<TKey, TValue>> RemoveRange(IEnumerable<TKey> keys)
    {
        var present = keys.Where(dictionary.ContainsKey).Distinct(dictionary.Comparer).ToList();
        if (present.Count == 0)
            return [];
        OnPropertyChanging(countChanging);
        var removed = new List<KeyValuePair<TKey, TValue>>(present.Count);
        foreach (var key in present)
            if (dictionary.Remove(key, out var value))
                removed.Add(new(key, value));
        OnPropertyChanged(countChanged);
        events.Raise(this, new(NotifyDictionaryChangedAction.Remove, oldItems: removed));
        return removed;
    }

    /// <inheritdoc/>
    public bool TryGetValue(TKey key, [MaybeNullWhen(false)] out TValue value) =>
        dictionary.TryGetValue(key, out value);
}

/// <summary>
/// A live read-only view of an <see cref="ObservableDictionary{TKey, TValue}"/> that passes its
/// notifications on as its own.
/// </summary>
/// <typeparam name="TKey">The type of the keys.</typeparam>
/// <typeparam name="TValue">The type of the values.</typeparam>
public class ReadOnlyObservableRangeDictionary<TKey, TValue> : IReadOnlyDictionary<TKey, TValue>, INotifyDictionaryChanged<TKey, TValue>, INotifyPropertyChanged
    where TKey : notnull
{
    readonly ObservableDictionary<TKey, TValue> dictionary;
    readonly DictionaryChangedEvents<TKey, TValue> events = new();

    /// <summary>
    /// Initializes a view of <paramref name="dictionary"/>.
    /// </summary>
    public ReadOnlyObservableRangeDictionary(ObservableDictionary<TKey, TValue> dictionary)
    {
        this.dictionary = dictionary;
        dictionary.DictionaryChanged += (_, e) => events.Raise(this, e);
        dictionary.PropertyChanged += (_, e) => PropertyChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Gets the value of a key.
    /// </summary>
    /// <exception cref="KeyNotFoundException">The key is not in the dictionary.</exception>
    public TValue this[TKey key] => dictionary[key];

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

    /// <summary>
    /// Occurs after <see cref="Count"/> has changed.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <inheritdoc/>
    public bool ContainsKey(TKey key) => dictionary.ContainsKey(key);

    /// <inheritdoc/>
    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => dictionary.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <inheritdoc/>
    public bool TryGetValue(TKey key, [MaybeNullWhen(false)] out TValue value) => dictionary.TryGetValue(key, out value);
}
