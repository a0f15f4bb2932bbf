using Epiforge.Extensions.Collections.ObjectModel;
namespace Tachyon.Services;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;

/// <summary>
/// Mirrors a source list onto a read-only view, applying each synchronization as a single reset.
/// </summary>
/// <typeparam name="T">The type of object in the list.</typeparam>
internal sealed class ClientListMirror<T> : IDisposable
{

    /// <summary>
    /// Initializes a new instance of the <see cref="ClientListMirror{T}"/> class, mirroring
    /// the specified list.
    /// </summary>
    /// <param name="source">The source to mirror.</param>
    /// <param name="synchronizationContext">The context to apply changes through, or <see langword="null"/> to reflect the source directly.</param>
    /// <param name="release">An action invoked on each item once it is no longer in the mirrored list, or <see langword="null"/>.</param>
    /// <remarks>
    /// Items that leave the source list are released at the next synchronization, or on disposal,
    /// when <paramref name="release"/> is not <see langword="null"/>.
    /// </remarks>
    public ClientListMirror(ObservableRangeCollection<T> source, SynchronizationContext? synchronizationContext, Action<T>? release = null)
    {
        this.source = source;
        this.synchronizationContext = synchronizationContext;
        this.release = release;
        if (synchronizationContext is null)
            Collection = new(source);
        else
        {
            // The initial copy seeds both latest and the mirror so that they start equal and the
            // first Apply skips its reset.
            latest = [.. source];
            var items = new ObservableRangeCollection<T>();
            foreach (var item in latest)
                items.Add(item);
            mirror = items;
            Collection = new(mirror);
            source.CollectionChanged += HandleSourceCollectionChanged;
        }
    }

    /// <summary>
    /// Applies the latest list to the mirror as a single reset when its contents have changed.
    /// </summary>
    void Apply()
    {
        IReadOnlyList<T> next;
        List<T> departed;
        lock (gate)
        {
            if (isDisposed)
                return;
            next = latest;
            // Pending releases are taken and cleared under the lock, so each departed item is
            // handed to release exactly once.
            departed = [.. pendingReleases];
            pendingReleases.Clear();
        }
        // A reset is raised only when the sequence differs, so a change that leaves the list as it
        // was produces no notification.
        if (!next.SequenceEqual(mirror!))
            mirror!.Reset(next);
        // Releases run after the reset, so by then no departed item is still visible in the
        // mirror.
        foreach (var item in departed)
            release!(item);
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        if (mirror is null)
            return;
        source.CollectionChanged -= HandleSourceCollectionChanged;
        List<T> departed;
        lock (gate)
        {
            // A second Dispose returns here, which keeps departed items from being released twice.
            if (isDisposed)
                return;
            isDisposed = true;
            departed = [.. pendingReleases];
            pendingReleases.Clear();
        }
        if (release is not null)
            foreach (var item in departed)
                release(item);
    }

    readonly Lock gate = new();
    bool isDisposed;
    IReadOnlyList<T> latest = [];
    readonly ObservableRangeCollection<T>? mirror;
    readonly List<T> pendingReleases = [];
    readonly Action<T>? release;
    readonly ObservableRangeCollection<T> source;
    readonly SynchronizationContext? synchronizationContext;

    /// <summary>
    /// Handles a collection change in the source list, recording the new state and scheduling
    /// an update to the mirror.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event data.</param>
    void HandleSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        lock (gate)
        {
            if (isDisposed)
                return;
            IReadOnlyList<T> next = [.. source];
            if (release is not null)
            {
                pendingReleases.AddRange(latest.Except(next));
                pendingReleases.RemoveAll(item => next.Contains(item));
            }
            latest = next;
        }
        // As with the dictionary mirror, the update runs inline on the target context and is
        // posted from elsewhere.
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
    /// Gets the list in which changes are observed.
    /// </summary>
    public ReadOnlyObservableCollection<T> Collection { get; }

    /// <summary>
    /// Gets a value indicating whether changes to the source are applied to a separate mirror
    /// through the synchronization context.
    /// </summary>
    public bool IsMirroring => mirror is not null;

}
