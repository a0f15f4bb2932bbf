/*
 * Keeps the set of status definitions, applies batches of changes to it, and opens per-person
 * status sets. It also sets a person's alerting on a status from a nullable flag. Initialization
 * completes when the manager is ready, and TerminateAsync shuts it down.
 */
using Epiforge.Extensions.Expressions.Observable;
namespace Tachyon.Services.Statuses;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Tachyon.Data;

public interface IStatusManager : IDisposable
{
    Task Initialization { get; }

    ReadOnlyObservableCollection<IStatus> Statuses { get; }

    Task<bool> ApplyStatusChangesAsync(StatusChanges changes);

    Task<IDisposable> ObserveStatusesAsync(Action<IReadOnlyList<IStatus>> observer);

    /// <summary>
    /// The caller owns the returned set and must dispose it.
    /// </summary>
    [return: DisposeWhenDiscarded]
    Task<IPersonStatuses> OpenPersonStatusesAsync(Guid personId);

    Task<bool> SetPersonStatusAlertingAsync(Guid personId, Guid statusId, bool? isAlerting);

    ValueTask TerminateAsync();
}
