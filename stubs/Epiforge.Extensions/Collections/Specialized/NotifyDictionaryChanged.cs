// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
namespace Epiforge.Extensions.Collections.Specialized;

/// <summary>
/// Describes how a dictionary changed.
/// </summary>
public enum NotifyDictionaryChangedAction
{
    /// <summary>Entries were added.</summary>
    Add,
    /// <summary>Entries were removed.</summary>
    Remove,
    /// <summary>The value of an entry was replaced.</summary>
    Replace,
    /// <summary>The contents changed too much to describe; read the dictionary again.</summary>
    Reset
}

/// <summary>
/// Provides data for a dictionary's <c>DictionaryChanged</c> event.
/// </summary>
/// <typeparam name="TKey">The type of the keys.</typeparam>
/// <typeparam name="TValue">The type of the values.</typeparam>
public class NotifyDictionaryChangedEventArgs<TKey, TValue> : EventArgs
{
    /// <summary>
    /// Describes a change: <paramref name="newItems"/> are the entries added or the replacements,
    /// <paramref name="oldItems"/> the entries removed or replaced.
    /// </summary>
    public NotifyDictionaryChangedEventArgs(NotifyDictionaryChangedAction action, IReadOnlyList<KeyValuePair<TKey, TValue>>? newItems = null, IReadOnlyList<KeyValuePair<TKey, TValue>>? oldItems = null)
    {
        Action = action;
        NewItems = newItems ?? [];
        OldItems = oldItems ?? [];
    }

    /// <summary>
    /// Gets how the dictionary changed.
    /// </summary>
    public NotifyDictionaryChangedAction Action { get; }

    /// <summary>
    /// Gets the entries added, or the new entries of a replacement.
    /// </summary>
    public IReadOnlyList<KeyValuePair<TKey, TValue>> NewItems { get; }

    /// <summary>
    /// Gets the entries removed, or the old entries of a replacement.
    /// </summary>
    public IReadOnlyList<KeyValuePair<TKey, TValue>> OldItems { get; }
}

/// <summary>
/// A dictionary that tells its listeners of changes, without regard to its key and value types.
/// </summary>
public interface INotifyDictionaryChanged
{
    /// <summary>
    /// Occurs when the dictionary changes.
    /// </summary>
    event EventHandler<NotifyDictionaryChangedEventArgs<object, object?>>? DictionaryChanged;
}

/// <summary>
/// A dictionary that tells its listeners of changes.
/// </summary>
/// <typeparam name="TKey">The type of the keys.</typeparam>
/// <typeparam name="TValue">The type of the values.</typeparam>
public interface INotifyDictionaryChanged<TKey, TValue> : INotifyDictionaryChanged
{
    /// <summary>
    /// Occurs when the dictionary changes.
    /// </summary>
    new event EventHandler<NotifyDictionaryChangedEventArgs<TKey, TValue>>? DictionaryChanged;
}

/// <summary>
/// Holds the handlers of <see cref="INotifyDictionaryChanged{TKey, TValue}"/> and of its non-generic
/// form for a dictionary, and raises both.
/// </summary>
sealed class DictionaryChangedEvents<TKey, TValue>
{
    readonly Lock gate = new();
    EventHandler<NotifyDictionaryChangedEventArgs<TKey, TValue>>? generic;
    EventHandler<NotifyDictionaryChangedEventArgs<object, object?>>? nonGeneric;

    public void Add(EventHandler<NotifyDictionaryChangedEventArgs<TKey, TValue>>? handler)
    {
        lock (gate)
            generic += handler;
    }

    public void Add(EventHandler<NotifyDictionaryChangedEventArgs<object, object?>>? handler)
    {
        lock (gate)
            nonGeneric += handler;
    }

    public void Remove(EventHandler<NotifyDictionaryChangedEventArgs<TKey, TValue>>? handler)
    {
        lock (gate)
            generic -= handler;
    }

    public void Remove(EventHandler<NotifyDictionaryChangedEventArgs<object, object?>>? handler)
    {
        lock (gate)
            nonGeneric -= handler;
    }

    public void Raise(object sender, NotifyDictionaryChangedEventArgs<TKey, TValue> e)
    {
        generic?.Invoke(sender, e);
        if (nonGeneric is { } handler)
            handler(sender, new NotifyDictionaryChangedEventArgs<object, object?>(e.Action, Box(e.NewItems), Box(e.OldItems)));
    }

    static IReadOnlyList<KeyValuePair<object, object?>> Box(IReadOnlyList<KeyValuePair<TKey, TValue>> items) =>
        [.. items.Select(item => new KeyValuePair<object, object?>(item.Key!, item.Value))];
}
