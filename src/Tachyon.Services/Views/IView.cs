/*
 * A view: a named filter over entities, given by a predicate formula and a visibility formula. It
 * has columns whose display formulas compute values, and typed parameters whose values are set per
 * person. Each person sees the view through a perspective with its own column order, ordering and
 * parameter values, so calls that touch these take a perspectivePersonId. Mutating methods are
 * asynchronous and report success as a bool. Initialization completes when the view is ready, and
 * TerminateAsync ends it.
 */
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Expressions.Observable;
using Epiforge.Extensions.Expressions.Observable.Query;
namespace Tachyon.Services.Views;

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using OneOf;
using Tachyon.Data;

public interface IView : IDisposable, INotifyPropertyChanged, INotifyPropertyChanging
{
    ReadOnlyObservableRangeDictionary<Guid, IViewColumn> Columns { get; }

    Guid Id { get; }

    Task Initialization { get; }

    bool IsAlertingByDefault { get; }

    /// <summary>
    /// Exactly one of four kinds; the manager creates only the user kind directly.
    /// </summary>
    OneOf<UserViewKind, SelectionViewKind, TraitSubjectViewKind, ActiveAssignmentsViewKind> Kind { get; }

    string Name { get; }

    ReadOnlyObservableRangeDictionary<Guid, IViewParameter> Parameters { get; }

    IFormulaNode Predicate { get; }

    IViewManager ViewManager { get; }

    ReadOnlyObservableCollection<IViewPerspective> ViewPerspectives { get; }

    IFormulaNode Visibility { get; }

    /// <summary>
    /// Fault messages keyed by Guid.
    /// </summary>
    ReadOnlyObservableRangeDictionary<Guid, string> VisibilityFaults { get; }

    Task<bool> CreateColumnAsync(Guid id, string name, IFormulaNode display);

    Task<bool> CreateParameterAsync(Guid id, string name, DataType dataType, Guid? traitId);

    Task<bool> DeleteColumnAsync(Guid id);

    Task<bool> DeleteParameterAsync(Guid id);

    Task<bool> HasColumnAsync(Guid id);

    Task<bool> MoveColumnAsync(Guid perspectivePersonId, Guid columnId, int order);

    /// <summary>
    /// The caller owns the returned query and must dispose it.
    /// </summary>
    [return: DisposeWhenDiscarded]
    IObservableCollectionQuery<IViewParameter> ObserveParametersOrderedByName();

    Task<IChart> OpenChartAsync(Guid perspectivePersonId, ChartDefinition definition);

    Task<IViewPerspectivePager> OpenPagerAsync(Guid perspectivePersonId, bool isFirstColumnOnly, ViewPerspectivePagerPagination pagination);

    Task<bool> SetAlertingByDefaultAsync(bool isAlertingByDefault);

    Task<bool> SetParameterValueAsync(Guid perspectivePersonId, Guid parameterId, IViewEntryValue value);

    ValueTask TerminateAsync();

    Task<bool> UpdateAsync(string name, IFormulaNode predicate, IFormulaNode visibility);

    Task<bool> UpdateColumnAsync(Guid id, string name, IFormulaNode display);

    Task<bool> UpdateParameterAsync(Guid id, string name);

    Task<bool> UpdatePerspectiveOrderingAsync(Guid perspectivePersonId, IFormulaNode formula, bool descending);
}
