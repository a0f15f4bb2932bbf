using System.Buffers;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Expressions.Observable.Query;
using Nito.AsyncEx;
using OneOf;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Views;

/// <summary>
///   Defines an instance view.
/// </summary>
public interface IFolioView : IView, IDisposable, INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    ///   Gets the initial ordering formula and descending flag.
    /// </summary>
    (IFormulaNode Formula, bool Descending) InitialOrdering { get; }

    /// <summary>
    ///   Gets the instance columns by ID.
    /// </summary>
    ReadOnlyObservableRangeDictionary<Guid, IViewColumn> RuntimeColumns { get; }

    /// <summary>
    ///   Gets the instance parameters by ID.
    /// </summary>
    ReadOnlyObservableRangeDictionary<Guid, IViewParameter> RuntimeParameters { get; }

    /// <summary>
    ///   Gets the instance selection predicate.
    /// </summary>
    IRuntimeFormulaNode RuntimePredicate { get; }

    /// <summary>
    ///   Gets the instance visibility predicate.
    /// </summary>
    IRuntimeFormulaNode RuntimeVisibility { get; }

    /// <summary>
    ///   Applies a set of changes to the instance.
    /// </summary>
    Task<bool> ApplyChangesAsync(ViewChanges changes);

    /// <summary>
    ///   Determines whether a formula is valid for use in the instance.
    /// </summary>
    Task<bool> IsFormulaValidAsync(IFormulaNode formula);

    /// <summary>
    ///   Acquires access to the instance columns for reading, including the right to touch their runtime formulas.
    /// </summary>
    Task<IDisposable> LockColumnsAsync();

    /// <summary>
    ///   Acquires access to the instance predicate for reading, including the right to touch its runtime formula.
    /// </summary>
    Task<IDisposable> LockPredicateAsync();
}

/// <summary>
///   Defines a column of an instance view.
/// </summary>
public interface IFolioViewColumn : IViewColumn, IDisposable
{
    /// <summary>
    ///   Gets the instance display formula.
    /// </summary>
    IRuntimeFormulaNode RuntimeDisplay { get; }

    /// <summary>
    ///   Applies a name and display formula.
    /// </summary>
    Task ApplyAsync(string name, IRuntimeFormulaNode runtimeDisplay);
}

/// <summary>
///   Defines a parameter of an instance view.
/// </summary>
public interface IFolioViewParameter : IViewParameter, INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    ///   Applies a name.
    /// </summary>
    void ApplyName(string name);
}

/// <summary>
///   Defines a presentation of an instance view’s entities, ordering, and columns.
/// </summary>
public interface IFolioViewPerspective : IViewPerspective, IDisposable, INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    ///   Gets the source formula for each ordered column.
    /// </summary>
    IReadOnlyList<KeyValuePair<Guid, IRuntimeFormulaNode>> ColumnDisplays { get; }

    /// <summary>
    ///   Gets the entities in the perspective’s order.
    /// </summary>
    ReadOnlyObservableCollection<IDynamoEntity> Entities { get; }

    /// <summary>
    ///   Gets the formula expression building options of the perspective.
    /// </summary>
    FormulaExpressionBuildingOptions FormulaExpressionBuildingOptions { get; }

    /// <summary>
    ///   Occurs when the source formulas of the ordered columns change.
    /// </summary>
    event EventHandler? ColumnDisplaysChanged;

    /// <summary>
    ///   Gets the perspective’s ordering formula and descending flag.
    /// </summary>
    (IRuntimeFormulaNode Formula, bool Descending) RuntimeOrdering { get; }

    /// <summary>
    ///   Gets the perspective’s ordered columns.
    /// </summary>
    ReadOnlyObservableCollection<IViewColumn> RuntimeOrderedColumns { get; }

    /// <summary>
    ///   Applies a new ordering.
    /// </summary>
    void ApplyOrdering(IRuntimeFormulaNode formula, bool descending);

    /// <summary>
    ///   Gets the perspective’s entities in its order.
    /// </summary>
    Task<IReadOnlyList<IDynamoEntity>> GetEntitiesAsync();

    /// <summary>
    ///   Acquires access to the perspective’s ordered columns for reading, including the right to touch their
    ///   runtime formulas.
    /// </summary>
    Task<IDisposable> LockOrderedColumnsAsync();

    /// <summary>
    ///   Acquires access to the perspective’s ordering for reading, including the right to touch its runtime
    ///   formula.
    /// </summary>
    Task<IDisposable> LockOrderingAsync();

    /// <summary>
    ///   Begins watching the perspective’s entities, invoking the handler whenever they change.
    /// </summary>
    Task ObserveEntitiesAsync(NotifyCollectionChangedEventHandler handler);

    /// <summary>
    ///   Observes a dictionary built from the first ordered column.
    /// </summary>
    IObservableDictionaryQuery<TKey, TValue> ObserveFirstOrderedColumnToDictionary<TKey, TValue>(Expression<Func<IFolioViewColumn, TKey>> keySelector, Expression<Func<IFolioViewColumn, TValue>> valueSelector);

    /// <summary>
    ///   Observes a dictionary built from the ordered columns.
    /// </summary>
    IObservableDictionaryQuery<TKey, TValue> ObserveOrderedColumnsToDictionary<TKey, TValue>(Expression<Func<IFolioViewColumn, TKey>> keySelector, Expression<Func<IFolioViewColumn, TValue>> valueSelector);

    /// <summary>
    ///   Opens a chart over this perspective.
    /// </summary>
    Task<IChart> OpenChartAsync(ChartDefinition definition, IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives);

    /// <summary>
    ///   Opens a pager over this perspective.
    /// </summary>
    Task<IViewPerspectivePager> OpenPagerAsync(bool isFirstColumnOnly, ViewPerspectivePagerPagination pagination, IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives);
}

/// <summary>
///   Defines a set of view options.
/// </summary>
public interface IViewOptions
{
    /// <summary>
    ///   Reader-writer synchronization lock for the view’s collections.
    /// </summary>
    AsyncReaderWriterLock CollectionSynchronizationReaderWriterLock { get; }

    /// <summary>
    ///   Gets the observable query of people in the view.
    /// </summary>
    IObservableCollectionQuery<IDynamoPerson> PeopleQuery { get; }
}

/// <summary>
///   Exports entity entries as CSV documents.
/// </summary>
internal static class ViewCsv
{
    /// <summary>
    /// A CSV field holding a quote, a comma or a line break must be wrapped in quotes, with inner
    /// quotes doubled. For example, a"b is written as "a""b".
    /// </summary>
    static readonly char[] quotedCharacters = ['"', ',', '\n', '\r'];

    /// <summary>
    /// Writes the columns of a snapshot as a header line, then a line for each row.
    /// </summary>
    public static async Task WriteAsync(TextWriter writer, ViewPerspectiveSnapshot snapshot)
    {
        await writer.WriteLineAsync(Line(snapshot.Columns.Select(column => column.Name))).ConfigureAwait(false);
        foreach (var row in snapshot.Rows)
            await writer.WriteLineAsync(Line(row.Values.Select(value => Text(value, null)))).ConfigureAwait(false);
    }

    /// <summary>
    /// One line of fields separated by commas.
    /// </summary>
    public static string Line(IEnumerable<string> fields) =>
        string.Join(',', fields.Select(field => field.IndexOfAny(quotedCharacters) < 0 ? field : $"\"{field.Replace("\"", "\"\"")}\""));

    public static string Text(IViewEntryValue value, TimeZoneInfo? timeZone) => value.ToText(timeZone);
}
