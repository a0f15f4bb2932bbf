/*
 * Wraps a FolioPersonStatusSet that may be shared: statuses and observation pass straight through
 * to the set, and disposal hands the set back to the FolioStatusManager through its Release
 * method.
 */
using System.Collections.ObjectModel;
using Epiforge.Extensions.Components;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Folios.Views;
using Tachyon.Services.Statuses;

namespace Tachyon.Services.Folios.Statuses;

/// <summary>
/// Represents a folio person's status
/// </summary>
internal sealed class FolioPersonStatuses : SyncDisposable, IPersonStatuses
{
    FolioStatusManager manager;

    /// <inheritdoc/>
    public Guid PersonId { get; }

    FolioPersonStatusSet set;

    /// <inheritdoc/>
    public ReadOnlyObservableCollection<IPersonStatus> Statuses { get; }

    internal FolioPersonStatuses(FolioStatusManager manager, FolioPersonStatusSet set)
    {
        this.manager = manager;
        this.set = set;
        PersonId = set.PersonId;
        Statuses = set.Statuses;
    }

    /// <inheritdoc/>
    public IDisposable ObserveStatuses(Action<IReadOnlyList<IPersonStatus>> observer) =>
        set.ObserveStatuses(observer);

    /// <summary>
    /// Only disposal through Dispose, not finalization, gives the set back to the manager.
    /// </summary>
    protected override bool Dispose(bool disposing)
    {
        if (disposing)
            manager.Release(set);
        return true;
    }
}
