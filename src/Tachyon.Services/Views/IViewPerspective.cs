/*
 * One person's perspective on a view, with its own parameter values, column order, ordering, chart
 * and alerting setting. It reports how many entities it holds and lists their ids. It opens pagers
 * and charts over those entities, takes snapshots of chosen entities, and writes its rows as CSV.
 * Mutations are asynchronous, Initialization completes when it is ready, and TerminateAsync ends
 * it.
 */
using Epiforge.Extensions.Collections.ObjectModel;
namespace Tachyon.Services.Views;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Tachyon.Data;

public interface IViewPerspective : IDisposable, INotifyPropertyChanged, INotifyPropertyChanging
{
    ChartDefinition Chart { get; }

    int EntityCount { get; }

    Guid Id { get; }

    Task Initialization { get; }

    bool IsAlerting { get; }

    ReadOnlyObservableCollection<IViewColumn> OrderedColumns { get; }

    ReadOnlyObservableRangeDictionary<Guid, IViewEntryValue> ParameterValues { get; }

    Guid PerspectivePersonId { get; }

    ReadOnlyObservableRangeDictionary<Guid, string> PredicateFaults { get; }

    (IFormulaNode? Formula, bool Descending) Ordering { get; }

    IView View { get; }

    Task<IReadOnlyList<Guid>> GetEntityIdsAsync();

    /// <summary>
    /// Takes the ids of the entities to include, for example some of those from GetEntityIdsAsync.
    /// </summary>
    Task<ViewPerspectiveSnapshot> GetSnapshotAsync(IReadOnlyCollection<Guid> entityIds);

    Task<bool> MoveColumnAsync(IViewColumn column, int order);

    Task<IChart> OpenChartAsync(ChartDefinition definition);

    Task<IViewPerspectivePager> OpenPagerAsync(bool isFirstColumnOnly, ViewPerspectivePagerPagination pagination);

    Task SetAlertingAsync(bool? isAlerting);

    Task SetChartAsync(ChartDefinition chart);

    Task<bool> SetParameterValueAsync(IViewParameter parameter, IViewEntryValue value);

    ValueTask TerminateAsync();

    Task<bool> UpdateOrderingAsync(IFormulaNode formula, bool descending);

    Task WriteCsvAsync(TextWriter writer);
}
