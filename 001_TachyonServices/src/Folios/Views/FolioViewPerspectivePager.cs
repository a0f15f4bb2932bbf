using System.Collections.ObjectModel;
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
    /// Event argument instances are cached once per type so raising a property change allocates
    /// nothing per notification.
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
    /// Guards entriesObservers only; entity work is serialized separately by entitiesLock, which is
    /// supplied by the caller and may be shared.
    /// </summary>
    readonly Lock entriesLock = new();
    readonly List<Action<IReadOnlyList<IViewEntry>>> entriesObservers = [];
    readonly AsyncLock entitiesLock;
    /// <summary>
    /// Starts empty (0..0) until entries are loaded, so EntryRange never denotes entries that are
    /// not there.
    /// </summary>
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

    /// <summary>
    /// Handle returned to an entries observer; disposing it unsubscribes that observer.
    /// </summary>
    sealed class EntriesObservation(FolioViewPerspectivePager pager, Action<IReadOnlyList<IViewEntry>> entriesObserver) : IDisposable
    {
        public void Dispose()
        {
            // Removal takes the same lock as observer registration, so the list is never changed
            // while it is being walked. A second Dispose finds nothing to remove and has no
            // effect.
            using (pager.entriesLock.EnterScope())
                pager.entriesObservers.Remove(entriesObserver);
        }
    }
}
