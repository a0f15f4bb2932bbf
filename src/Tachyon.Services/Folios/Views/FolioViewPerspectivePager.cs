/*
 * Pages the entities of a folio view perspective into view entries. Page builds every page: under
 * entitiesLock it copies the perspective's entities, cuts out the pagination's range, reuses the
 * entries of entities still on the page, creates entries for new ones, disposes the rest and sets
 * EntryRange. After releasing that lock it calls each entries observer with the new list.
 * Construction, a change to the perspective's entities, a new pagination and a column change all
 * lead to Page; a column change first disposes every entry so all of them are rebuilt. Disposal
 * unhooks the perspective's events, disposes the entries and stops later paging.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Autofac;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable;
using Epiforge.Extensions.Expressions.Observable.Query;
using Nito.AsyncEx;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Views;

/// <summary>
/// Pages a <see cref="IFolioViewPerspective"/>
/// </summary>
public partial class FolioViewPerspectivePager : SyncDisposable, IViewPerspectivePager
{
    /// <summary>
    /// Event args are cached so each EntryRange or Pagination change does not allocate new ones.
    /// </summary>
    static readonly PropertyChangedEventArgs entryRangePropertyChangedEventArgs = new(nameof(EntryRange));
    static readonly PropertyChangingEventArgs entryRangePropertyChangingEventArgs = new(nameof(EntryRange));
    static readonly PropertyChangedEventArgs paginationPropertyChangedEventArgs = new(nameof(Pagination));
    static readonly PropertyChangingEventArgs paginationPropertyChangingEventArgs = new(nameof(Pagination));

    readonly IDynamoCore dynamoCore;
    readonly IObservableCollectionQuery<IDynamoEntity> entityQuery;
    readonly ObservableRangeCollection<IViewEntry> entries;
    readonly IFolioViewPerspective folioPerspective;
    /// <summary>
    /// Guards only the observer list; the entries and paging are guarded by entitiesLock.
    /// </summary>
    readonly Lock entriesLock = new();
    readonly List<Action<IReadOnlyList<IViewEntry>>> entriesObservers = [];
    /// <summary>
    /// Taken synchronously through Lock() by Page, the column handler and Dispose.
    /// </summary>
    readonly AsyncLock entitiesLock;
    Range entryRange = 0..0;
    readonly ILifetimeScope lifetimeScope;
    readonly IObservableExpression<IObservableCollectionQuery<IDynamoEntity>> observedSliceQuery;
    bool isDisposing;
    ViewPerspectivePagerPagination pagination;
    readonly IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives;
    readonly SynchronizationContext synchronizationContext;

    /// <inheritdoc/>
    public ReadOnlyObservableCollection<IViewEntry> Entries { get; }

    /// <inheritdoc/>
    public Range EntryRange { get => entryRange; private set => Set(entryRangePropertyChangedEventArgs, ref entryRange, in entryRangePropertyChangingEventArgs, in value); }

    /// <inheritdoc/>
    public Guid Id { get; }

    /// <inheritdoc/>
    public bool IsFirstColumnOnly { get; }

    /// <inheritdoc/>
    public ViewPerspectivePagerPagination Pagination { get => pagination; private set => Set(paginationPropertyChangedEventArgs, ref pagination, paginationPropertyChangingEventArgs, in value); }

    /// <inheritdoc/>
    public IViewPerspective Perspective { get; }

    sealed class EntriesObservation(FolioViewPerspectivePager pager, Action<IReadOnlyList<IViewEntry>> entriesObserver) : IDisposable
    {
        public void Dispose()
        {
            using (pager.entriesLock.EnterScope())
                pager.entriesObservers.Remove(entriesObserver);
        }
    }

    /// <summary>
    /// Made by <see cref="FolioViewPerspective.OpenPagerAsync(bool, ViewPerspectivePagerPagination, IReadOnlyDictionary{IEntityScope, IFolioViewPerspective})"/>
    /// through Autofac, which matches these arguments to the constructor's by name.
    /// </summary>
    public delegate FolioViewPerspectivePager Factory(IFolioViewPerspective perspective, bool isFirstColumnOnly, ViewPerspectivePagerPagination pagination, IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives);

    /// <summary>
    /// Pages the entities of <paramref name="perspective"/>, following them as they change.
    /// </summary>
    public FolioViewPerspectivePager(IFolioViewPerspective perspective, bool isFirstColumnOnly, ViewPerspectivePagerPagination pagination, IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives, IDynamoCore dynamoCore, ILifetimeScope lifetimeScope)
    {
        this.dynamoCore = dynamoCore;
        this.lifetimeScope = lifetimeScope;
        this.pagination = pagination;
        this.selectionPerspectives = selectionPerspectives;
        folioPerspective = perspective;
        Perspective = perspective;
        IsFirstColumnOnly = isFirstColumnOnly;
        Id = Guid.NewGuid();
        entitiesLock = new();
        // Falls back to a plain SynchronizationContext when the lifetime scope registers none.
        synchronizationContext = lifetimeScope.ResolveOptional<SynchronizationContext>() ?? new SynchronizationContext();
        entries = [];
        Entries = entries.AsReadOnly();
        ((INotifyCollectionChanged)perspective.Entities).CollectionChanged += PerspectiveEntitiesChanged;
        perspective.ColumnDisplaysChanged += PerspectiveColumnDisplaysChanged;
        // The first page is built in the constructor, so Entries is filled before the caller
        // receives the pager.
        Page();
    }

    /// <inheritdoc/>
    public IDisposable ObserveEntries(Action<IReadOnlyList<IViewEntry>> observer)
    {
        IReadOnlyList<IViewEntry> current;
        using (entriesLock.EnterScope())
        {
            entriesObservers.Add(observer);
            current = [.. entries];
        }
        // Called outside the lock with the copy, so the observer starts from the current page.
        observer(current);
        return new EntriesObservation(this, observer);
    }

    /// <inheritdoc/>
    public Task SetPaginationAsync(ViewPerspectivePagerPagination pagination)
    {
        // The new value is stored before Page runs, since Page reads the pagination field; paging
        // is synchronous, so the returned task is already complete.
        Pagination = pagination;
        Page();
        return Task.CompletedTask;
    }

    void PerspectiveEntitiesChanged(object? sender, NotifyCollectionChangedEventArgs e) => Page();

    /// <summary>
    /// A column change gives every entry new cells.
    /// </summary>
    void PerspectiveColumnDisplaysChanged(object? sender, EventArgs e)
    {
        // Emptying and disposing the entries leaves Page nothing to reuse, so every entry is
        // created again for the new columns.
        using (entitiesLock.Lock())
        {
            var previous = entries.ToList();
            entries.Clear();
            foreach (var entry in previous)
                entry.Dispose();
        }
        Page();
    }

    /// <summary>
    /// Shows the entries of the entities on the current page: an entity still on the page keeps its entry.
    /// </summary>
    void Page()
    {
        IReadOnlyList<IViewEntry> current;
        using (entitiesLock.Lock())
        {
            if (isDisposing)
                return;
            var entities = folioPerspective.Entities.ToList();
            // From-end indices are resolved against int.MaxValue, not the entity count; for 20..30
            // over 25 entities, start is 20 and count is 10, offset stays 20 and length becomes
            // min(10, 5) = 5, so the page holds entities 20 to 24 and EntryRange is 20..25. A
            // start past the end, such as 40..50, gives offset 25 and an empty page.
            var (start, count) = pagination.EntryRange.GetOffsetAndLength(int.MaxValue);
            var offset = Math.Min(start, entities.Count);
            var length = Math.Min(count, entities.Count - offset);
            var paged = entities.Skip(offset).Take(length).ToList();
            // Entries are keyed by entity ID; each reused entry is removed from kept, so what is
            // left afterwards belongs to entities that are off the page.
            var kept = entries.OfType<FolioViewEntry>().ToDictionary(entry => entry.EntityId);
            var next = paged.Select(entity => kept.Remove(entity.Id, out var entry) ? entry : new FolioViewEntry(folioPerspective, this, entity, IsFirstColumnOnly, selectionPerspectives, dynamoCore, lifetimeScope)).ToList();
            // Resetting only when order or membership differ avoids a collection reset
            // notification for an unchanged page.
            if (!next.SequenceEqual(entries))
                entries.Reset(next);
            // Dropped entries are disposed only after the collection no longer holds them.
            foreach (var gone in kept.Values)
                gone.Dispose();
            EntryRange = offset..(offset + length);
            current = next;
        }
        // Observers are called even when the page did not change, with the same list that Entries
        // now holds.
        List<Action<IReadOnlyList<IViewEntry>>> observers;
        using (entriesLock.EnterScope())
            observers = [.. entriesObservers];
        foreach (var observer in observers)
            observer(current);
    }

    /// <summary>
    /// The events are unhooked first, so a change arriving during teardown cannot start a new page.
    /// </summary>
    protected override bool Dispose(bool disposing)
    {
        if (disposing)
        {
            folioPerspective.ColumnDisplaysChanged -= PerspectiveColumnDisplaysChanged;
            ((INotifyCollectionChanged)folioPerspective.Entities).CollectionChanged -= PerspectiveEntitiesChanged;
            using (entitiesLock.Lock())
            {
                // Set under entitiesLock, so a Page in progress finishes before the entries are
                // disposed, and any later Page returns at once.
                isDisposing = true;
                foreach (var entry in entries)
                    entry.Dispose();
                entries.Clear();
            }
        }
        return true;
    }
}
