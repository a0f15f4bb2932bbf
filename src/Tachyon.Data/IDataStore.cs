/*
 * Declares the store behind a workspace, covering views with their columns, parameters and
 * perspectives, action and formula patterns, timing formulas, statuses, and per-person settings
 * such as dashboards, alerting, switch views and work schedules. Every operation is asynchronous:
 * single results come back as ValueTask and collections are streamed as IAsyncEnumerable. Besides
 * InitializeAsync and TerminateAsync it extends IDisposable, so whoever owns an instance must
 * dispose it. Failure surfaces both through the Faulted event and the IsFaulted property, so
 * callers can subscribe or poll. ReadSnapshotAsync yields the WorkspaceSnapshot that IFolioWriter
 * writes out.
 */
using System.Collections;

namespace Tachyon.Data;

public interface IDataStore : IDisposable
{
    event EventHandler<DataStoreFaultedEventArgs> Faulted;

    bool IsFaulted { get; }

    ValueTask ApplyActionChangesAsync(ActionChanges changes);

    ValueTask ApplyStatusChangesAsync(StatusChanges changes);

    ValueTask ApplyTimingFormulaChangesAsync(TimingFormulaChanges changes);

    /// <summary>
    /// Takes the ordering formulas as a separate map keyed by perspective id alongside the view
    /// changes.
    /// </summary>
    ValueTask ApplyViewChangesAsync(ViewChanges changes,
        IReadOnlyDictionary<Guid, IFormulaNode> orderingFormulasByPerspectiveId);

    ValueTask CreateActiveAssignmentsViewAsync(Guid id, string name);

    ValueTask CreateActionPatternAsync(ActionPattern pattern);

    ValueTask CreateFormulaPatternAsync(FormulaPattern pattern);

    /// <summary>
    /// System views are identified by an entity scope or, in the next overload, a trait subject;
    /// unlike CreateUserViewAsync neither takes a predicate or visibility formula, yet
    /// GetSystemViewAsync returns both.
    /// </summary>
    ValueTask CreateSystemViewAsync(Guid id,
        IEntityScope entityScope,
        string name);

    ValueTask CreateSystemViewAsync(Guid id,
        ITraitSubject traitSubject,
        string name);

    ValueTask CreateViewColumnAsync(Guid id,
        Guid viewId,
        string name,
        IFormulaNode display);

    /// <summary>
    /// Takes viewId before id, the reverse of CreateViewColumnAsync and CreateViewPerspectiveAsync;
    /// both are Guids, so swapped arguments still compile.
    /// </summary>
    ValueTask CreateViewParameterAsync(Guid viewId,
        Guid id,
        string name,
        DataType dataType,
        Guid? traitId);

    ValueTask CreateViewPerspectiveAsync(Guid id,
        Guid viewId,
        Guid perspectivePersonId);

    ValueTask CreateUserViewAsync(Guid id,
        IEntityScope entityScope,
        string name,
        IFormulaNode predicate,
        IFormulaNode visibility);

    ValueTask DeleteActionPatternAsync(Guid id);

    ValueTask DeleteFormulaPatternAsync(Guid id);

    ValueTask DeleteViewsAsync(IEnumerable<Guid> ids);

    ValueTask DeleteViewPerspectivesAsync(IEnumerable<Guid> ids);

    ValueTask DeleteViewColumnAsync(Guid id);

    IAsyncEnumerable<ActionPattern> GetActionPatternsAsync();

    IAsyncEnumerable<ActionDefinition> GetActionsAsync();

    /// <summary>
    /// Read without an id, and returns the same tuple shape as GetSystemViewAsync.
    /// </summary>
    ValueTask<(Guid Id, string Name, IFormulaNode Predicate, IFormulaNode Visibility)> GetActiveAssignmentsViewAsync();

    IAsyncEnumerable<FormulaPattern> GetFormulaPatternsAsync();

    /// <summary>
    /// The result is nullable, as is the tiles argument of SetPersonDashboardAsync, so callers must
    /// handle null as well as an empty list.
    /// </summary>
    ValueTask<IReadOnlyList<IDashboardTile>?> GetPersonDashboardAsync(Guid personId);

    ValueTask<Guid?> GetPersonSwitchViewAsync(Guid personId);

    /// <summary>
    /// Returns every entry for the person as one map, while SetPersonStatusAlertingAsync writes a
    /// single status at a time and takes a nullable flag.
    /// </summary>
    ValueTask<IReadOnlyDictionary<Guid, bool>> GetPersonStatusAlertingAsync(Guid personId);

    ValueTask<IReadOnlyDictionary<TimingFormulaKind, Guid>> GetPersonTimingFormulasAsync(Guid personId);

    ValueTask<IReadOnlyDictionary<Guid, bool>> GetPersonViewAlertingAsync(Guid personId);

    ValueTask<IReadOnlyList<PresetAncestor>> GetPresetLineageAsync();

    IAsyncEnumerable<StatusDefinition> GetStatusesAsync();

    ValueTask<(Guid Id, string Name, IFormulaNode Predicate, IFormulaNode Visibility)> GetSystemViewAsync(
        IEntityScope entityScope);

    ValueTask<(Guid Id, string Name, IFormulaNode Predicate, IFormulaNode Visibility)> GetSystemViewAsync(
        ITraitSubject traitSubject);

    IAsyncEnumerable<(Guid Id, TimingFormulaKind Kind, string Name, IFormulaNode Formula)> GetTimingFormulasAsync();

    ValueTask<DateTimeOffset?> GetTimingEndAtInitializationAsync(Guid personId);

    /// <summary>
    /// Returns each parameter with its data type and optional trait id, the same fields
    /// CreateViewParameterAsync takes.
    /// </summary>
    ValueTask<(string Name, IFormulaNode Predicate, IFormulaNode Visibility,
            IReadOnlyList<(Guid Id, string Name, DataType Type, Guid? traitId)> Parameters)>
        GetUserViewAsync(Guid id);

    /// <summary>
    /// Values are held per view and per perspective person, and SetUserViewParameterValueAsync
    /// writes them one parameter id at a time.
    /// </summary>
    ValueTask<IReadOnlyDictionary<Guid, IViewEntryValue>> GetUserViewParameterValuesAsync(
        Guid viewId,
        Guid perspectivePersonId);

    IAsyncEnumerable<(Guid Id, IEntityScope EntityScope)> GetUserViewsAsync();

    IAsyncEnumerable<(Guid Id, string Name, IFormulaNode Display)> GetViewColumnsAsync(Guid viewId);

    ValueTask<bool> GetViewIsAlertingByDefaultAsync(Guid viewId);

    /// <summary>
    /// ColumnIds give the person's column order for the view.
    /// </summary>
    ValueTask<(Guid Id, IFormulaNode OrderingFormula, bool OrderingDescending,
            IReadOnlyList<Guid> ColumnIds)>
        GetViewPerspectiveAsync(Guid viewId, Guid perspectivePersonId);

    /// <summary>
    /// Takes a single id, like the UpdateViewPerspective methods, whereas GetViewPerspectiveAsync
    /// looks up by view id and perspective person and returns an Id.
    /// </summary>
    ValueTask<ChartDefinition?> GetViewPerspectiveChartAsync(Guid id);

    /// <summary>
    /// The person id is nullable here and in SetWorkScheduleAsync, and the schedule itself may be
    /// absent.
    /// </summary>
    ValueTask<WorkSchedule?> GetWorkScheduleAsync(Guid? personId);

    ValueTask InitializeAsync(CancellationToken cancellationToken = default);

    ValueTask<WorkspaceSnapshot> ReadSnapshotAsync(CancellationToken cancellationToken = default);

    ValueTask SetPersonDashboardAsync(Guid personId, IReadOnlyList<IDashboardTile>? tiles);

    ValueTask SetPersonSwitchViewAsync(Guid personId, Guid? viewId);

    ValueTask SetPersonStatusAlertingAsync(Guid personId, Guid statusId, bool? isAlerting);

    ValueTask SetPersonTimingFormulaAsync(Guid personId, TimingFormulaKind kind, Guid? timingFormulaId);

    ValueTask SetPersonViewAlertingAsync(Guid personId, Guid viewId, bool? isAlerting);

    ValueTask SetPresetLineageAsync(IReadOnlyList<PresetAncestor> lineage);

    ValueTask SetUserViewParameterValueAsync(
        Guid viewId,
        Guid perspectivePersonId,
        Guid parameterId,
        IViewEntryValue value);

    ValueTask SetViewIsAlertingByDefaultAsync(Guid viewId, bool isAlertingByDefault);

    ValueTask SetWorkScheduleAsync(Guid? personId, WorkSchedule? schedule);

    /// <summary>
    /// Stores one Guid per WorkspaceMetadatumKey; TryGetWorkspaceGuidMetadatum reads it back and,
    /// though it lacks the Async suffix, also returns a ValueTask.
    /// </summary>
    ValueTask SetWorkspaceGuidMetadatumAsync(WorkspaceMetadatumKey key, Guid? value);

    ValueTask TerminateAsync();

    ValueTask<Guid?> TryGetWorkspaceGuidMetadatum(WorkspaceMetadatumKey key);

    ValueTask UpdateActionPatternAsync(
        ActionPattern pattern);

    ValueTask UpdateFormulaPatternAsync(
        FormulaPattern pattern);

    /// <summary>
    /// Takes the name and both formulas at once; UpdateViewFormulasAsync takes only the two
    /// formulas and UpdateViewPredicateAsync only the predicate.
    /// </summary>
    ValueTask UpdateViewAsync(
        Guid id,
        string name,
        IFormulaNode predicate,
        IFormulaNode visibility);

    ValueTask UpdateViewColumnDisplayAsync(Guid id, IFormulaNode display);

    ValueTask UpdateViewFormulasAsync(Guid id, IFormulaNode predicate, IFormulaNode visibility);

    ValueTask UpdateViewParameterAsync(Guid id, string name);

    ValueTask UpdateViewPerspectiveChartAsync(Guid id, ChartDefinition chart);

    ValueTask UpdateViewPerspectiveColumnOrderAsync(Guid id, IReadOnlyList<Guid> columnIds);

    /// <summary>
    /// Ordering is a formula plus a direction flag, matching the OrderingFormula and
    /// OrderingDescending fields that GetViewPerspectiveAsync returns.
    /// </summary>
    ValueTask UpdateViewPerspectiveOrderingAsync(
        Guid id,
        IFormulaNode orderingFormula,
        bool orderingDescending);

    ValueTask UpdateViewPredicateAsync(Guid id, IFormulaNode predicate);
}
