/*
 * The statuses of one person, readable as an observable collection or through an observer
 * subscription, released on dispose.
 */
namespace Tachyon.Services.Statuses;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public interface IPersonStatuses : IDisposable
{
    Guid PersonId { get; }

    ReadOnlyObservableCollection<IPersonStatus> Statuses { get; }

    IDisposable ObserveStatuses(Action<IReadOnlyList<IPersonStatus>> observer);
}
