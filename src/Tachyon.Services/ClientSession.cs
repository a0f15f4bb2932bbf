/*
 * The contract of a client session over a workspace. It exposes observable collections of action
 * patterns, actions, dashboard tiles, formula patterns, statuses, timing formulas and view
 * perspectives, along with the current away and timing state and flags for what the user may
 * manage. Asynchronous operations cover timing, away tracking, presets, workspace setup, work
 * schedules, views, charts and the editors that change entities, views, actions, statuses, timing
 * formulas and timeframes. Alerted and Faulted report to the host.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Nodes;
using Autofac;
using Epiforge.Extensions.Collections.ObjectModel;
using Microsoft.Extensions.Logging;
using Microsoft.VisualStudio.Threading;
using Nito.AsyncEx;
using Tachyon.Data;
using Tachyon.Services.Actions;
using Tachyon.Services.Editors;
using Tachyon.Services.Folios;
using Tachyon.Services.Formulas;
using Tachyon.Services.Statuses;
using Tachyon.Services.Views;

namespace Tachyon.Services;

/// <summary>
/// The two kinds of thing an alert can come from: a person status or a view.
/// </summary>
public enum ClientSessionAlertSource
{
    Status,
    View
}

public interface IClientSession : IDisposable, INotifyPropertyChanged, INotifyPropertyChanging
{
    event EventHandler<ClientSessionAlertedEventArgs> Alerted;
    event EventHandler<ClientSessionFaultedEventArgs> Faulted;

    ReadOnlyObservableRangeCollection<ActionPattern> ActionPatterns { get; }
    ReadOnlyObservableRangeCollection<IAction> Actions { get; }
    PersonAway Away { get; }
    TimeSpan AwayMinimumLength { get; set; }
    DateTimeOffset? AwayReturned { get; }
    bool CanManageActions { get; }
    bool CanCreatePresets { get; }
    bool CanManageFormulaPatterns { get; }
    bool CanManageStatuses { get; }
    bool CanManageTimingFormulas { get; }
    bool CanSaveCopyAsFolio { get; }
    ReadOnlyObservableRangeCollection<IDashboardTile> DashboardTiles { get; }
    Exception? EndingFault { get; }
    ReadOnlyObservableRangeCollection<FormulaPattern> FormulaPatterns { get; }
    bool IsAwayReportPending { get; set; }
    Guid PerspectivePersonId { get; }
    ReadOnlyObservableRangeCollection<IPersonStatus> Statuses { get; }
    Guid? SwitchViewId { get; }
    Guid? TimingAssignmentId { get; }
    ReadOnlyObservableRangeCollection<ITimingFormula> TimingFormulas { get; }
    IViewEntryValue TimingLabel { get; }
    Guid? TimingLabelFormulaId { get; }
    IViewEntryValue TimingReadout { get; }
    Guid? TimingReadoutFormulaId { get; }
    DateTimeOffset? TimingResumedFrom { get; }
    Guid? TimingTimeSliceId { get; }
    Guid? TimingWorkItemId { get; }
    Guid? TraitFieldDisplayOrderTraitId { get; }
    Guid? TraitFieldNameTraitId { get; }
    ReadOnlyObservableRangeCollection<IViewPerspective> ViewPerspectives { get; }

    /// <summary>
    /// Timing operations name the entity by scope and id. The reason is optional here, as it is for
    /// StopTimingAsync and DeleteEntitiesAsync.
    /// </summary>
    ValueTask ChangeTimingAsync(IEntityScope scope, Guid entityId, string? reason = null);
    ValueTask<IReadOnlyList<PresetFault>> CheckPresetAsync(Stream preset);
    ValueTask CreatePresetAsync(PresetOptions options, Stream destination);
    ValueTask DeferAwayAsync();
    ValueTask DeleteActionPatternAsync(Guid patternId);
    ValueTask DeleteEntitiesAsync(IEntityScope scope, IReadOnlyList<Guid> entityIds, string? reason = null);
    ValueTask DeleteFormulaPatternAsync(Guid patternId);
    ValueTask<bool> DeleteViewAsync(Guid viewId);
    ValueTask EndSessionAsync();
    ValueTask<string> GetAgentSetupHandoffAsync(Stream startingPreset, PresetSource source);
    ValueTask<WorkSchedule> GetDefaultWorkScheduleAsync();
    ValueTask<PresetContents> GetPresetContentsAsync();
    /// <summary>
    /// Both GetWorkScheduleAsync and SetWorkScheduleAsync take an optional person id. The
    /// default-schedule pair takes none.
    /// </summary>
    ValueTask<WorkSchedule> GetWorkScheduleAsync(Guid? personId = default);
    ValueTask InitializeAsync();
    /// <summary>
    /// Unlike IActionManager's InvokeAsync and PrepareAsync, these take no person id, yet they
    /// return the same result types.
    /// </summary>
    ValueTask<ActionInvocationResult> InvokeActionAsync(Guid actionId, IReadOnlyList<Guid> rowIds);
    ValueTask<bool> IsWorkspaceSetupAsync();
    ValueTask LeaveAsync(DateTimeOffset left, AwayReason reason);
    ValueTask<IChart> OpenChartAsync(IViewPerspective viewPerspective, ChartDefinition definition);
    ValueTask<IViewPerspectivePager> OpenSwitchPagerAsync();
    /// <summary>
    /// Pagers open three ways: for display, from a view perspective with its pagination; for
    /// selection, from an entity scope; and for switching, with no arguments.
    /// </summary>
    ValueTask<IViewPerspectivePager> OpenViewPerspectivePagerForDisplayAsync(IViewPerspective viewPerspective, ViewPerspectivePagerPagination pagination);
    ValueTask<IViewPerspectivePager> OpenViewPerspectivePagerForSelectionAsync(IEntityScope entityScope);
    ValueTask<ActionPreparation> PrepareActionAsync(Guid actionId, IReadOnlyList<Guid> rowIds);
    ValueTask ResolveAwayAsync(AwayResolution resolution, string? reason = null);
    ValueTask ResumeAwayAsync();
    ValueTask ReturnAsync(DateTimeOffset returned);
    ValueTask SaveActionPatternAsync(ActionPattern pattern);
    ValueTask SaveCopyAsFolioAsync(Stream destination);
    ValueTask SaveFormulaPatternAsync(FormulaPattern pattern);
    ValueTask SetDashboardTilesAsync(IReadOnlyList<IDashboardTile> tiles);
    ValueTask SetDefaultWorkScheduleAsync(WorkSchedule schedule);
    ValueTask SetStatusAlertingAsync(Guid statusId, bool? isAlerting);
    ValueTask SetSwitchViewAsync(Guid? viewId);
    ValueTask SetTimingFormulaAsync(Guid timingFormulaId);
    ValueTask<bool> SetUserViewParameterValueAsync(IViewParameter viewParameter, IViewEntryValue value);
    ValueTask SetViewAlertingAsync(Guid viewId, bool? isAlerting);
    ValueTask SetWorkScheduleAsync(WorkSchedule schedule, Guid? personId = default);
    /// <summary>
    /// Setup has two overloads. This one takes a person name and an optional preset. The other
    /// needs both an older database and a preset, and returns the import result.
    /// </summary>
    ValueTask SetupWorkspaceAsync(string personName, Stream? preset = null);
    ValueTask<Grindstone4ImportResult> SetupWorkspaceAsync(Grindstone4Database database, Stream preset);
    /// <summary>
    /// Default field values are keyed by intrinsic value; passing null means none.
    /// </summary>
    ValueTask<IEntityEditor> StartCreatingEntityAsync(IEntityScope scope, IReadOnlyDictionary<IntrinsicValue, object>? defaults = null);
    ValueTask<IViewEditor> StartCreatingViewAsync(IEntityScope scope);
    ValueTask<IGapDetector> StartDetectingGapsAsync(Guid? personId = default);
    ValueTask<IViewEditor> StartDuplicatingViewAsync(Guid viewId);
    ValueTask<IActionsEditor> StartEditingActionsAsync();
    ValueTask<IStatusesEditor> StartEditingStatusesAsync();
    /// <summary>
    /// A timeframe editor opens either on one time slice or on a person and a time range.
    /// </summary>
    ValueTask<ITimeframeEditor> StartEditingTimeframeAsync(Guid timeSliceId);
    ValueTask<ITimeframeEditor> StartEditingTimeframeAsync(Guid personId, DateTimeOffsetRange range);
    ValueTask<ITimingFormulasEditor> StartEditingTimingFormulasAsync();
    ValueTask<IMergeEditor> StartMergingTimeSlicesAsync(IReadOnlyList<Guid> timeSliceIds);
    ValueTask<IEntityEditor> StartModifyingEntitiesAsync(IEntityScope scope, IReadOnlyList<Guid> entityIds);
    ValueTask<IViewEditor> StartModifyingViewAsync(Guid viewId);
    ValueTask<ITimeframeEditor> StartResolvingAwayAsync();
    ValueTask StartSessionAsync();
    ValueTask StartTimingAsync(IEntityScope scope, Guid entityId, string? reason = null);
    ValueTask StopTimingAsync(string? reason = null);
    ValueTask TerminateAsync();
    /// <summary>
    /// Returns a Task rather than a ValueTask, so it can be awaited more than once.
    /// </summary>
    Task WaitForSessionEndedAsync();
}
