using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Collections.Specialized;
namespace Tachyon.Services;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;

/// <summary>
/// Mirrors a source dictionary onto a read-only view, applying changes through a synchronization context
/// as removals, replacements, and additions.
/// </summary>
/// <typeparam name="TKey">The type of key, which is unique within a dictionary.</typeparam>
/// <typeparam name="TValue">The type of value.</typeparam>
internal sealed class ClientDictionaryMirror<TKey, TValue> : IDisposable
    where TKey : notnull
{

    /// <summary>
    /// Initializes a new instance of the <see cref="ClientDictionaryMirror{TKey, TValue}"/> class, mirroring the specified dictionary.
    /// </summary>
    /// <param name="source">The source to mirror.</param>
    /// <param name="synchronizationContext">The context to apply changes through, or <see langword="null"/> to reflect the source directly.</param>
    public ClientDictionaryMirror(ObservableDictionary<TKey, TValue> source, SynchronizationContext? synchronizationContext)
    {
        this.source = source;
        this.synchronizationContext = synchronizationContext;
        if (synchronizationContext is null)
            Dictionary = new(source);
        else
        {
            // The snapshot both seeds the mirror and becomes the first latest, so an Apply that
            // runs before any change finds nothing to do.
            var snapshot = source.ToImmutableDictionary();
            latest = snapshot;
            mirror = new(snapshot);
            Dictionary = new(mirror);
            // Subscribing happens only when mirroring; with no context the view wraps the source
            // itself and needs no events.
            source.DictionaryChanged += HandleSourceDictionaryChanged;
        }
    }

    /// <summary>
    /// Applies the latest dictionary to the mirror.
    /// </summary>
    void Apply()
    {
        IReadOnlyDictionary<TKey, TValue> next;
        lock (gate)
        {
            if (isDisposed)
                return;
            // Only the newest snapshot is applied, so several queued Applies after a burst of
            // changes collapse into one update; later ones find nothing left to do.
            next = latest;
        }
        // Removals go first, then replacements, then additions, so a key that is dropped is never
        // touched by the later steps.
        var removed = mirror!.Keys.Where(key => !next.ContainsKey(key)).ToList();
        if (removed.Count > 0)
            mirror.RemoveRange(removed);
        var comparer = EqualityComparer<TValue>.Default;
        var added = new List<KeyValuePair<TKey, TValue>>();
        // Keys whose values compare equal are left alone, so an unchanged entry raises no replace
        // notification.
        foreach (var entry in next)
            if (!mirror.TryGetValue(entry.Key, out var value))
                added.Add(entry);
            else if (!comparer.Equals(value, entry.Value))
                mirror[entry.Key] = entry.Value;
        if (added.Count > 0)
            mirror.AddRange(added);
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        if (mirror is null)
            return;
        // Unsubscribing before setting the flag stops new snapshots; a change already inside the
        // handler is still turned away by the flag.
        source.DictionaryChanged -= HandleSourceDictionaryChanged;
        lock (gate)
            isDisposed = true;
    }

    readonly Lock gate = new();
    bool isDisposed;
    IReadOnlyDictionary<TKey, TValue> latest = ImmutableDictionary<TKey, TValue>.Empty;
    readonly ObservableDictionary<TKey, TValue>? mirror;
    readonly ObservableDictionary<TKey, TValue> source;
    readonly SynchronizationContext? synchronizationContext;

    /// <summary>
    /// Handles a change to the source dictionary, recording the new state and scheduling
    /// an update to the mirror.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event data.</param>
    void HandleSourceDictionaryChanged(object? sender, NotifyDictionaryChangedEventArgs<TKey, TValue> e)
    {
        lock (gate)
        {
            if (isDisposed)
                return;
            // The whole source is copied under the lock, so Apply always works from a consistent
            // state rather than from the individual change events.
            latest = source.ToImmutableDictionary();
        }
        // On the context's own thread the update happens at once; from any other thread it is
        // posted, so the mirror is only changed on that context.
        if (SynchronizationContext.Current == synchronizationContext)
            Apply();
        else
            synchronizationContext!.Post(_ => Apply(), null);
    }

    /// <summary>
    /// Applies pending changes to the view through the synchronization context, if there is one.
    /// </summary>
    /// <returns>A task that completes once the mirror has been brought up to date.</returns>
    public Task SynchronizeAsync() => synchronizationContext is null ? Task.CompletedTask : synchronizationContext.PostAsync(Apply);

    /// <summary>
    /// Gets the dictionary in which changes are observed.
    /// </summary>
    public ReadOnlyObservableRangeDictionary<TKey, TValue> Dictionary { get; }

}
