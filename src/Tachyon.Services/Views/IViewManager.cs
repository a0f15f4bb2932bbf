/*
 * Holds every view and routes operations to a view by its id, so most methods match those on IView
 * with a leading viewId. Only user views, together with their parameters, can be created or
 * deleted here, and batches of changes go through ApplyViewChangesAsync. Per-person work, such as
 * perspectives, pagers, charts, column order, parameter values and ordering, also takes the
 * person's id. Mutations report success as a bool. Initialization completes when the manager is
 * ready, and TerminateAsync ends it.
 */
using Epiforge.Extensions.Expressions.Observable;
using Epiforge.Extensions.Expressions.Observable.Query;
namespace Tachyon.Services.Views;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Tachyon.Data;

public interface IViewManager : IDisposable
{
    Task Initialization { get; }

    ReadOnlyObservableCollection<IView> Views { get; }

    Task<bool> ApplyViewChangesAsync(ViewChanges changes);

    Task<bool> CreateColumnAsync(Guid viewId, Guid id, string name, IFormulaNode display);

    /// <summary>
    /// Parameters are given as a map from parameter id to name, data type and optional trait id,
    /// and are created with the view; entityScope may be null.
    /// </summary>
    Task<bool> CreateUserViewAsync(Guid id,
                                   IEntityScope? entityScope,
                                   string name,
                                   IFormulaNode predicate,
                                   IFormulaNode visibility,
                                   IReadOnlyDictionary<Guid, (string Name, DataType DataType, Guid? TraitId)> parameters);

    Task<bool> CreateUserViewParameterAsync(Guid viewId, Guid id, string name, DataType dataType, Guid? traitId);

    Task<bool> DeleteColumnAsync(Guid viewId, Guid id);

    Task<bool> DeleteParameterAsync(Guid viewId, Guid id);

    Task<bool> DeleteUserViewAsync(Guid id);

    /// <summary>
    /// The caller owns the returned query and must dispose it.
    /// </summary>
    [return: DisposeWhenDiscarded]
    ValueTask<IObservableCollectionQuery<IViewPerspective>> GetViewPerspectivesAsync(Guid personId);

    Task<bool> MoveColumnAsync(Guid viewId, Guid perspectivePersonId, Guid columnId, int order);

    Task<IChart> OpenChartAsync(Guid viewId, Guid perspectivePersonId, ChartDefinition definition);

    Task<IViewPerspectivePager> OpenPagerAsync(Guid viewId, Guid perspectivePersonId, bool isFirstColumnOnly, ViewPerspectivePagerPagination pagination);

    Task<bool> SetViewAlertingByDefaultAsync(Guid viewId, bool isAlertingByDefault);

    Task<bool> SetUserViewParameterValueAsync(Guid viewId, Guid perspectivePersonId, Guid parameterId, IViewEntryValue value);

    ValueTask TerminateAsync();

    Task<bool> UpdateColumnAsync(Guid viewId, Guid id, string name, IFormulaNode display);

    Task<bool> UpdateViewAsync(Guid id, string name, IFormulaNode predicate, IFormulaNode visibility);

    Task<bool> UpdateParameterAsync(Guid viewId, Guid id, string name);

    Task<bool> UpdateViewPerspectiveOrderingAsync(Guid viewId, Guid perspectivePersonId, IFormulaNode formula, bool descending);
}
