using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable;
using Epiforge.Extensions.Expressions.Observable.Query;
using Nito.AsyncEx;
using Tachyon.Data;
using Tachyon.Services.Actions;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Folios.Editors;
using Tachyon.Services.Folios.Views;
using Tachyon.Services.Formulas;
using Tachyon.Services.Statuses;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios
{
    public partial class FolioClientSession : SyncDisposable, IClientSession
    {
        const int builtInSystemViewCount = 11;

        static readonly TimeSpan leastMinimumAwayLength = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Backing delegate for Alerted, raised through the callback handed to the alerts object in
        /// the constructor.
        /// </summary>
        event EventHandler<ClientSessionAlertedEventArgs>? alerted;
        /// <summary>
        /// Backing delegate for Faulted, raised only by DataStoreFaulted.
        /// </summary>
        event EventHandler<ClientSessionFaultedEventArgs>? faulted;

        /// <summary>
        /// Decides when alerts go out: it holds them back while the predicate given in the
        /// constructor is true, and Release and Terminate are called on it when an away is resolved
        /// and when the session terminates.
        /// </summary>
        readonly FolioClientSessionAlerts alerts;
        /// <summary>
        /// Backing field of Away; ResumeAwayAsync reads it under awayGate, while the other writers
        /// set it after moving to the synchronization context.
        /// </summary>
        PersonAway? away;
        /// <summary>
        /// Entered only in ResumeAwayAsync; TerminateAsync checks whether the current thread holds
        /// it before it awaits the context.
        /// </summary>
        readonly System.Threading.Lock awayGate = new();
        /// <summary>
        /// Five minutes unless a caller sets AwayMinimumLength; StartSessionAsync compares against
        /// the away settings' own minimum instead.
        /// </summary>
        TimeSpan awayMinimumLength = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Optional manager; when it is null, CanManageActions is false and invoking, preparing or
        /// editing actions throws.
        /// </summary>
        IActionManager? actionManager;
        /// <summary>
        /// Workspace action patterns, guarded by actionPatternsLock for store writes and also
        /// copied into the IActionPatterns service after each change.
        /// </summary>
        readonly ObservableRangeCollection<ActionPattern> actionPatterns = [];
        readonly AsyncLock actionPatternsLock = new();
        readonly ObservableRangeCollection<IAction> actions = [];
        /// <summary>
        /// Subscription that feeds SetupActions; StartAsync swaps it and TerminateAsync disposes
        /// it.
        /// </summary>
        IDisposable? actionsObservation;
        DateTimeOffset? awayReturned;
        long awayVersion;
        /// <summary>
        /// Shared by SetDashboardTilesAsync and SetSwitchViewAsync, so those two never run at the
        /// same time.
        /// </summary>
        readonly AsyncLock dashboardLock = new();
        readonly ObservableRangeCollection<IDashboardTile> dashboardTiles = [];
        readonly IDataStore dataStore;
        readonly IDynamoCore dynamoCore;
        /// <summary>
        /// Set once the data store faults, and read back through EndingFault.
        /// </summary>
        Exception? endingFault = null;
        readonly IExpressionObserver expressionObserver;
        /// <summary>
        /// Trait ids read from workspace metadata in StartAsync and passed to every entity editor;
        /// they stay null when the workspace has none.
        /// </summary>
        Guid? fieldDisplayOrderTraitId;
        Guid? fieldNameTraitId;
        /// <summary>
        /// Mirror of the timing formula definitions, keyed by id and rebuilt whole by
        /// MirrorTimingFormulasAsync; RefreshTimingAsync accepts a chosen id only if it is present
        /// here.
        /// </summary>
        readonly Dictionary<Guid, FolioTimingFormula> folioTimingFormulas = [];
        List<IDynamoEntity>? formulaPatternDeletedEntities;
        TaskCompletionSource? formulaPatternDeletionsEnlistment;
        /// <summary>
        /// Fed by EntityDeleted with one deleted entity per element, and drained by
        /// ProcessFormulaPatternDeletionsQueueAsync.
        /// </summary>
        readonly AsyncProducerConsumerQueue<FormulaPatternDeletions> formulaPatternDeletionsQueue = new();
        readonly AsyncManualResetEvent formulaPatternDeletionsQueueComplete = new();
        readonly ObservableRangeCollection<FormulaPattern> formulaPatterns = [];
        readonly AsyncLock formulaPatternsLock = new();
        /// <summary>
        /// Set by DeferAwayAsync and cleared by leave, return, resume and resolve; alongside Away
        /// it holds alerts back and stops SetSwitchViewAsync from publishing.
        /// </summary>
        bool isAwayDeferred;
        bool isAwayReportPending;
        /// <summary>
        /// True only when StartAsync resolved a timing formula manager;
        /// ApplyTimingFormulaChangesAsync does nothing without it.
        /// </summary>
        bool isTimingFormulasManagerOwned;
        readonly ILifetimeScope lifetimeScope;
        IListValueTraitConventions? listValueTraitConventions;
        /// <summary>
        /// Latest status list handed to SetupStatuses.
        /// </summary>
        IReadOnlyList<IPersonStatus>? observedPersonStatuses;
        /// <summary>
        /// Guid.Empty means no running session: ChangeTimingAsync, StartTimingAsync,
        /// EndSessionAsync and SetSwitchViewAsync throw on it, and the refresh methods read no
        /// timed slice.
        /// </summary>
        Guid perspectivePersonId;
        IPersonStatuses? personStatuses;
        IDisposable? personStatusesObservation;
        /// <summary>
        /// Never reset once set, so WaitForSessionEndedAsync completes at once for any caller after
        /// the session has ended.
        /// </summary>
        readonly AsyncManualResetEvent sessionEnded = new();
        IStatusManager? statusManager;
        readonly ObservableRangeCollection<IPersonStatus> statuses = [];
        Guid? switchViewId;
        /// <summary>
        /// Every change to an observable collection or published property is made after awaiting
        /// this context.
        /// </summary>
        readonly SynchronizationContext synchronizationContext;
        /// <summary>
        /// Holds TimingChange, TimingFormulasRefresh and TimingFormula elements, which
        /// ProcessTimingChangesQueueAsync handles one at a time in arrival order.
        /// </summary>
        readonly AsyncProducerConsumerQueue<object> timingChangesQueue = new();
        readonly AsyncManualResetEvent timingChangesQueueComplete = new();
        /// <summary>
        /// Held by RefreshTimingAsync for its whole run and by the TimingChange case of the queue
        /// loop, so a clearing step never interleaves with a rebuild.
        /// </summary>
        readonly AsyncLock timingRefreshLock = new();
        Guid? timingAssignmentId;
        /// <summary>
        /// Chosen formula id per kind (Label, Readout), guarded by timingFormulaChoicesGate;
        /// entries are overwritten but never removed.
        /// </summary>
        readonly Dictionary<TimingFormulaKind, Guid> timingFormulaChoices = [];
        readonly System.Threading.Lock timingFormulaChoicesGate = new();
        /// <summary>
        /// Build options shared by both timing observations, passed to BuildExpression.
        /// </summary>
        FormulaExpressionBuildingOptions timingFormulaOptions = new();
        readonly ObservableRangeCollection<ITimingFormula> timingFormulas = [];
        /// <summary>
        /// Optional manager whose snapshots are the source of formula definitions and default
        /// choices; its Changed event queues a refresh.
        /// </summary>
        ITimingFormulaManager? timingFormulasManager;
        Guid? timingFormulasTimeSliceId;
        IViewEntryValue? timingLabel;
        /// <summary>
        /// The label formula's value becomes TimingLabel, and the readout formula's below becomes
        /// TimingReadout.
        /// </summary>
        readonly TimingFormula timingLabelFormula;
        /// <summary>
        /// Id of the label formula currently observed, published as TimingLabelFormulaId; null when
        /// nothing is timed or no label formula is chosen.
        /// </summary>
        Guid? timingLabelFormulaId;
        Guid timingPersonId;
        IViewEntryValue? timingReadout;
        readonly TimingFormula timingReadoutFormula;
        Guid? timingReadoutFormulaId;
        DateTimeOffset? timingResumedFrom;
        Guid? timingTimeSliceId;
        Guid? timingWorkItemId;
        readonly IViewManager viewManager;
        readonly ObservableRangeCollection<IViewPerspective> viewPerspectives = [];
        /// <summary>
        /// The person's perspectives query, kept so TerminateAsync can discard it;
        /// SetupWorkspaceViewPerspectivesAsync reads its snapshot.
        /// </summary>
        IObservableCollectionQuery<IViewPerspective>? viewPerspectivesQuery;
        /// <summary>
        /// Elements are (true, query, count) tuples; the count is the query's size at the moment
        /// the tuple was queued.
        /// </summary>
        readonly AsyncProducerConsumerQueue<object> viewPerspectivesQueryChangesQueue = new();
        /// <summary>
        /// Set after each element the perspectives loop handles.
        /// </summary>
        readonly AsyncManualResetEvent viewPerspectivesQueryChangesQueueComplete = new();

        /// <summary>
        /// Handlers are stored on the private delegate, which the alerts callback raises on the
        /// context the alerts object was given.
        /// </summary>
        public event EventHandler<ClientSessionAlertedEventArgs> Alerted
        {
            add => alerted += value;
            remove => alerted -= value;
        }

        /// <summary>
        /// Handlers are stored on the private delegate that DataStoreFaulted raises.
        /// </summary>
        public event EventHandler<ClientSessionFaultedEventArgs> Faulted
        {
            add => faulted += value;
            remove => faulted -= value;
        }

        /// <summary>
        /// All the collaborators come in here; this constructor subscribes to store and graph
        /// events and starts the three consumer loops, while the person-specific work waits for
        /// StartAsync.
        /// </summary>
        public FolioClientSession(IDataStore dataStore, IDynamoCore dynamoCore, IExpressionObserver expressionObserver, ILifetimeScope lifetimeScope, IViewManager viewManager, SynchronizationContext? synchronizationContext = null)
        {
            this.dataStore = dataStore;
            this.dynamoCore = dynamoCore;
            this.expressionObserver = expressionObserver;
            this.lifetimeScope = lifetimeScope;
            this.viewManager = viewManager;
            // Without a UI context (a host that registers none), continuations run one at a time on the thread pool.
            this.synchronizationContext = synchronizationContext ?? new SerialSynchronizationContext();
            // Each slot writes its value through a delegate, so SetValue in the queue loop updates
            // TimingLabel or TimingReadout directly.
            timingLabelFormula = new(value => TimingLabel = value);
            timingReadoutFormula = new(value => TimingReadout = value);
            // Callers get read-only wrappers; only this class changes the private collections
            // behind them.
            ActionPatterns = new(actionPatterns);
            Actions = new(actions);
            DashboardTiles = new(dashboardTiles);
            FormulaPatterns = new(formulaPatterns);
            Statuses = new(statuses);
            TimingFormulas = new(timingFormulas);
            ViewPerspectives = new(viewPerspectives);
            // Alerts are held back while the person is away.
            alerts = lifetimeScope.Resolve<FolioClientSessionAlerts>(new TypedParameter(typeof(Func<bool>), (Func<bool>)(() => Away is not null || isAwayDeferred)), new TypedParameter(typeof(Action<ClientSessionAlertedEventArgs>), (Action<ClientSessionAlertedEventArgs>)(e => alerted?.Invoke(this, e))), new TypedParameter(typeof(SynchronizationContext), this.synchronizationContext));
            // These three handlers are removed again in Dispose.
            dataStore.Faulted += DataStoreFaulted;
            dynamoCore.PersonTimingSliceChanged += PersonTimingSliceChanged;
            dynamoCore.EntityDeleted += EntityDeleted;
            // The task is discarded, and each loop runs until Dispose completes its queue.
            _ = Task.Run(ProcessTimingChangesQueueAsync);
            _ = Task.Run(ProcessViewPerspectivesQueryChangesQueueAsync);
            _ = Task.Run(ProcessFormulaPatternDeletionsQueueAsync);
        }

        public ReadOnlyObservableRangeCollection<ActionPattern> ActionPatterns { get; }
        public ReadOnlyObservableRangeCollection<IAction> Actions { get; }

        /// <summary>
        /// Set by LeaveAsync, ReturnAsync, RefreshAsync and cleared by ResolveAwayAsync and
        /// TerminateAsync; a non-null value holds alerts back.
        /// </summary>
        public PersonAway? Away
        {
            get => away;
            private set => away = value;
        }

        public TimeSpan AwayMinimumLength
        {
            get => awayMinimumLength;
            set => awayMinimumLength = value;
        }

        /// <summary>
        /// Time the person came back; ReturnAsync sets it, and both ResolveAwayAsync and
        /// StartResolvingAwayAsync use it as the end of the away period, falling back to the clock
        /// when it is null.
        /// </summary>
        public DateTimeOffset? AwayReturned
        {
            get => awayReturned;
            private set => awayReturned = value;
        }

        /// <summary>
        /// These flags are set in StartAsync; before a session starts they are all false, so
        /// CreatePresetAsync and SaveCopyAsFolioAsync throw.
        /// </summary>
        public bool CanCreatePresets { get; private set; }
        public bool CanManageActions { get; private set; }
        public bool CanManageFormulaPatterns { get; private set; }
        public bool CanManageStatuses { get; private set; }
        public bool CanManageTimingFormulas { get; private set; }
        public bool CanSaveCopyAsFolio { get; private set; }
        public ReadOnlyObservableRangeCollection<IDashboardTile> DashboardTiles { get; }
        /// <summary>
        /// Null until DataStoreFaulted records the store's exception.
        /// </summary>
        public Exception? EndingFault => endingFault;
        public ReadOnlyObservableRangeCollection<FormulaPattern> FormulaPatterns { get; }
        /// <summary>
        /// Set true by leave, return and resume, and false by resolve; UI code may also set it.
        /// </summary>
        public bool IsAwayReportPending
        {
            get => isAwayReportPending;
            set
            {
                // Change notifications are raised only on a real change, so setting the same value
                // twice raises nothing.
                if (isAwayReportPending != value)
                {
                    OnPropertyChanging();
                    isAwayReportPending = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Setting this does not raise change notifications; StartAsync and EndSessionAsync set it.
        /// </summary>
        public Guid PerspectivePersonId
        {
            get => perspectivePersonId;
            private set => perspectivePersonId = value;
        }

        public ReadOnlyObservableRangeCollection<IPersonStatus> Statuses { get; }

        /// <summary>
        /// The view the switch pager opens; falls back to the work item selection when no
        /// perspective has this id.
        /// </summary>
        public Guid? SwitchViewId
        {
            get => switchViewId;
            private set => switchViewId = value;
        }

        public Guid? TimingAssignmentId
        {
            get => timingAssignmentId;
            private set => timingAssignmentId = value;
        }

        public ReadOnlyObservableRangeCollection<ITimingFormula> TimingFormulas { get; }

        public IViewEntryValue? TimingLabel
        {
            get => timingLabel;
            private set => timingLabel = value;
        }

        public Guid? TimingLabelFormulaId
        {
            get => timingLabelFormulaId;
            private set => timingLabelFormulaId = value;
        }

        public IViewEntryValue? TimingReadout
        {
            get => timingReadout;
            private set => timingReadout = value;
        }

        public Guid? TimingReadoutFormulaId
        {
            get => timingReadoutFormulaId;
            private set => timingReadoutFormulaId = value;
        }

        public DateTimeOffset? TimingResumedFrom
        {
            get => timingResumedFrom;
            private set => timingResumedFrom = value;
        }

        public Guid? TimingTimeSliceId
        {
            get => timingTimeSliceId;
            private set => timingTimeSliceId = value;
        }

        public Guid? TimingWorkItemId
        {
            get => timingWorkItemId;
            private set => timingWorkItemId = value;
        }

        /// <summary>
        /// Metadata ids read in StartAsync; null until then or when the workspace has none.
        /// </summary>
        public Guid? TraitFieldDisplayOrderTraitId => fieldDisplayOrderTraitId;

        public Guid? TraitFieldNameTraitId => fieldNameTraitId;

        public ReadOnlyObservableRangeCollection<IViewPerspective> ViewPerspectives { get; }

        /// <summary>
        /// Writes a preset's per-person state: switch view, status and view alerting, default
        /// timing formulas and dashboard. View ids go through presetViewIds, which MergePresetAsync
        /// filled.
        /// </summary>
        async Task ApplyPresetPerspectiveStateAsync(PresetDocument preset, IReadOnlyDictionary<Guid, Guid> presetViewIds, Guid personId, IStatusManager? setupStatusManager)
        {
            // The preset id must be in presetViewIds, or the indexer throws.
            switchViewId = preset.SwitchViewId is Guid presetSwitchViewId ? presetViewIds[presetSwitchViewId] : null;
            // The field is set directly, so no SwitchViewId change notification is raised here.
            await dataStore.SetPersonSwitchViewAsync(personId, switchViewId);
            foreach (var (statusId, isAlerting) in preset.StatusAlerting ?? new Dictionary<Guid, bool>())
            {
                // Statuses keep their preset ids; only views are mapped.
                if (setupStatusManager is null || !await setupStatusManager.SetPersonStatusAlertingAsync(personId, statusId, isAlerting))
                    await dataStore.SetPersonStatusAlertingAsync(personId, statusId, isAlerting);
            }
            // Views with no mapped id are skipped silently.
            foreach (var (viewId, isAlerting) in preset.ViewAlerting ?? new Dictionary<Guid, bool>())
                if (presetViewIds.TryGetValue(viewId, out var storeViewId))
                    await dataStore.SetPersonViewAlertingAsync(personId, storeViewId, isAlerting);
            // Each default is stored as the person's own choice for that kind.
            if (preset.DefaultTimingFormulaIds is { Count: > 0 } defaultTimingFormulaIds)
                foreach (var (kind, timingFormulaId) in defaultTimingFormulaIds)
                    await dataStore.SetPersonTimingFormulaAsync(personId, kind, timingFormulaId);
            // An empty or missing tile list leaves the person's stored dashboard untouched.
            if (preset.DashboardTiles is { Count: > 0 } tiles)
                await dataStore.SetPersonDashboardAsync(personId, tiles);
        }

        /// <summary>
        /// Handed to the timing formulas editor as its ApplyChangesAsync, and returns whether the
        /// manager accepted the changes and a refresh was queued.
        /// </summary>
        async Task<bool> ApplyTimingFormulaChangesAsync(TimingFormulaChanges changes)
        {
            // Without an owned manager the changes are refused and nothing is stored.
            if (timingFormulasManager is null || !isTimingFormulasManagerOwned)
                return false;
            Trace.TraceInformation("Tachyon Folio timing formulas changed; refreshing timing.");
            try
            {
                // The wired defaults from before the change are kept so that defaults the change
                // altered can be found.
                var formerDefaults = timingFormulasManager.GetSnapshot().WiredFormulaIds;
                // A manager refusal returns false before anything is stored. Otherwise, for
                // example, defaults {Label: A, Readout: B} becoming {Label: A, Readout: C} store
                // only Readout C for the person.
                if (!await timingFormulasManager.ApplyTimingFormulaChangesAsync(changes))
                    return false;
                // A default the person changed ("Use this one") becomes the person's own choice, which the refresh puts
                // over the defaults.
                foreach (var (kind, timingFormulaId) in timingFormulasManager.GetSnapshot().WiredFormulaIds.Where(pair => !formerDefaults.TryGetValue(pair.Key, out var former) || former != pair.Value))
                    await dataStore.SetPersonTimingFormulaAsync(perspectivePersonId, kind, timingFormulaId);
                // The snapshot is taken after the changes, so the mirror is built from the
                // manager's new state.
                await MirrorTimingFormulasAsync(timingFormulasManager.GetSnapshot().Formulas);
                // The refresh runs later on the timing consumer loop, so this method returns
                // before TimingFormulas is rebuilt.
                _ = timingChangesQueue.EnqueueAsync(new TimingFormulasRefresh());
                return true;
            }
            catch (Exception ex)
            {
                // Only the exception type is traced, and false tells the caller no refresh was
                // queued.
                Trace.TraceError($"Tachyon Folio timing formulas could not be refreshed — {ex.GetType()}");
                return false;
            }
        }

        /// <summary>
        /// Rebuilds choices, the mirror and TimingFormulas from the manager's snapshot, then
        /// re-observes the label and readout formulas.
        /// </summary>
        async Task ApplyTimingFormulasRefreshAsync()
        {
            // Without a manager, the current mirror serves as the definitions and no defaults are
            // wired.
            Trace.TraceInformation("Tachyon Folio applying timing formulas refresh.");
            // Everything is read from the manager before moving to the UI context, so no store
            // call runs on it.
            var (definitions, wiredFormulaIds) = timingFormulasManager?.GetSnapshot() ?? ([.. folioTimingFormulas.Values.Select(formula => new TimingFormulaDefinition(formula.Id, formula.Kind, formula.Name, formula.Formula!))], new Dictionary<TimingFormulaKind, Guid>());
            // With no running person, only the wired defaults take part in the choices.
            var personTimingFormulaIds = perspectivePersonId == Guid.Empty ? new Dictionary<TimingFormulaKind, Guid>() : await dataStore.GetPersonTimingFormulasAsync(perspectivePersonId);
            await synchronizationContext;
            // Choices are updated before the list is rebuilt: the person's own choice, else the
            // workspace's default for the kind.
            using (timingFormulaChoicesGate.EnterScope())
            {
                // Example: wired {Label: A} and person {Label: P, Readout: R} give Label P and
                // Readout R. A kind absent from both keeps whatever choice it had before.
                foreach (var (kind, choiceId) in wiredFormulaIds)
                    timingFormulaChoices[kind] = choiceId;
                foreach (var (kind, choiceId) in personTimingFormulaIds)
                    timingFormulaChoices[kind] = choiceId;
            }
            // The mirror is rebuilt before the list, because the list is filled from the mirror's
            // values.
            await MirrorTimingFormulasAsync(definitions);
            timingFormulas.Clear();
            timingFormulas.AddRange(folioTimingFormulas.Values);
            // Timing is refreshed so the label and readout follow the rebuilt list.
            await RefreshTimingAsync();
        }

        /// <summary>
        /// Moves the person's current time slice to another subject; it needs a running session and
        /// something already being timed.
        /// </summary>
        public async ValueTask ChangeTimingAsync(IEntityScope scope, Guid entityId, string? reason = null)
        {
            ArgumentNullException.ThrowIfNull(scope);
            if (perspectivePersonId == Guid.Empty)
                throw new Exception("session is not running");
            // Throws ArgumentException for scopes other than work items, assignments and time
            // slices.
            var (builtInType, subjectId, assignmentId) = FindTimingSubject(scope, entityId);
            // The time slice being timed moves to the subject's assignment.
            var timeSliceId = dynamoCore.TryGetPerson(perspectivePersonId)?.TimedSlice?.Id ?? throw new InvalidOperationException("nothing is being timed");
            // A single transaction holds the change; when no reason is given, "change timing" is
            // used.
            await dynamoCore.ApplyTransactionAsync(new DynamoTransaction([new ChangeTiming(perspectivePersonId, timeSliceId, subjectId, assignmentId, builtInType)], reason ?? "change timing", perspectivePersonId));
            // Publishes the new timing ids and re-observes the formulas on the new work item.
            await RefreshAsync();
        }

        /// <summary>
        /// Only the faults are returned; the document is read and then dropped.
        /// </summary>
        public async ValueTask<IReadOnlyList<PresetFault>> CheckPresetAsync(Stream preset)
        {
            ArgumentNullException.ThrowIfNull(preset);
            var (_, faults) = await ReadAndCheckPresetAsync(preset);
            return faults;
        }

        /// <summary>
        /// Writes the workspace as a preset document to the destination stream.
        /// </summary>
        public async ValueTask CreatePresetAsync(PresetOptions options, Stream destination)
        {
            ArgumentNullException.ThrowIfNull(options);
            ArgumentNullException.ThrowIfNull(destination);
            // Presets can be made only when CanCreatePresets is true.
            if (!CanCreatePresets)
                throw new InvalidOperationException("cannot create a preset from a workspace that is not set up");
            // Work items are included as starters only when their ids are in
            // options.StarterWorkItemIds, and the clock's current time is stamped on the document.
            var document = await FolioPresets.ReadAsync(dynamoCore, dataStore, perspectivePersonId, options.StarterWorkItemIds.Contains, options.Name, options.Description, lifetimeScope.Resolve<IClock>().Now);
            // Author and choices come from the options, not from the workspace.
            document = document with { Author = options.Author, Choices = options.Choices };
            await PresetSerializer.WriteAsync(destination, document);
        }

        /// <summary>
        /// The flag is set before moving to the context, so the alerts predicate sees it at once.
        /// </summary>
        public async ValueTask DeferAwayAsync()
        {
            isAwayDeferred = true;
            await synchronizationContext;
        }

        /// <summary>
        /// The store deletion runs under the lock; the local removal runs afterwards, outside it.
        /// </summary>
        public async ValueTask DeleteActionPatternAsync(Guid patternId)
        {
            using (await actionPatternsLock.LockAsync())
                await dataStore.DeleteActionPatternAsync(patternId);
            // A pattern the session does not hold is still deleted from the store, and nothing
            // local changes.
            var pattern = actionPatterns.FirstOrDefault(pattern => pattern.Id == patternId);
            if (pattern is null)
                return;
            await synchronizationContext;
            // Removal happens on the synchronization context, and the workspace pattern service
            // then receives a copy of the list.
            actionPatterns.Remove(pattern);
            ((ActionPatterns)lifetimeScope.Resolve<IActionPatterns>()).WorkspacePatterns = [.. actionPatterns];
        }

        /// <summary>
        /// Deletes the given entities of any scope in one transaction; the scope is checked for
        /// null but not otherwise used.
        /// </summary>
        public async ValueTask DeleteEntitiesAsync(IEntityScope scope, IReadOnlyList<Guid> entityIds, string? reason = null)
        {
            ArgumentNullException.ThrowIfNull(scope);
            ArgumentNullException.ThrowIfNull(entityIds);
            // An empty list applies no transaction.
            if (!entityIds.Any())
                return;
            await dynamoCore.ApplyTransactionAsync(new DynamoTransaction([new DeleteEntities(entityIds)], reason ?? "delete", perspectivePersonId));
        }

        /// <summary>
        /// Works like DeleteActionPatternAsync, with formula patterns and their lock.
        /// </summary>
        public async ValueTask DeleteFormulaPatternAsync(Guid patternId)
        {
            using (await formulaPatternsLock.LockAsync())
                await dataStore.DeleteFormulaPatternAsync(patternId);
            var pattern = formulaPatterns.FirstOrDefault(pattern => pattern.Id == patternId);
            if (pattern is null)
                return;
            await synchronizationContext;
            formulaPatterns.Remove(pattern);
            ((Formulas.FormulaPatterns)lifetimeScope.Resolve<IFormulaPatterns>()).WorkspacePatterns = [.. formulaPatterns];
        }

        /// <summary>
        /// Returns the view manager's result; user views only, going by its name.
        /// </summary>
        public async ValueTask<bool> DeleteViewAsync(Guid viewId) =>
            await viewManager.DeleteUserViewAsync(viewId);

        /// <summary>
        /// Marks the session as ended without tearing anything down; TerminateAsync and Dispose do
        /// that.
        /// </summary>
        public ValueTask EndSessionAsync()
        {
            if (perspectivePersonId == Guid.Empty)
                throw new Exception("session is not running");
            // Waiters are released before the person id is cleared, and later calls that need a
            // running session then throw.
            sessionEnded.Set();
            // The property setter raises no notification, so bound UI is not told of the cleared
            // id.
            PerspectivePersonId = Guid.Empty;
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Preset faults go into the handoff instead of being thrown.
        /// </summary>
        public async ValueTask<string> GetAgentSetupHandoffAsync(Stream startingPreset, PresetSource source)
        {
            ArgumentNullException.ThrowIfNull(startingPreset);
            var (document, faults) = await ReadAndCheckPresetAsync(startingPreset);
            return await AgentSetupHandoff.BuildAsync(document, faults, source);
        }

        /// <summary>
        /// A null person id asks the store for the workspace's schedule; WorkSchedule.Default is
        /// used when none is stored.
        /// </summary>
        public async ValueTask<WorkSchedule> GetDefaultWorkScheduleAsync() =>
            await dataStore.GetWorkScheduleAsync(null) ?? WorkSchedule.Default;

        /// <summary>
        /// Reads the workspace as a preset with no starter work items and an empty name, and
        /// returns only counts and references.
        /// </summary>
        public async ValueTask<PresetContents> GetPresetContentsAsync()
        {
            // The counts are those of the preset CreatePresetAsync would write.
            var document = await FolioPresets.ReadAsync(dynamoCore, dataStore, perspectivePersonId, _ => false, "", null, lifetimeScope.Resolve<IClock>().Now);
            // ViewCount adds system and user views together.
            return new PresetContents
            {
                ActionCount = document.Actions.Count,
                ActionPatternCount = document.ActionPatterns.Count,
                BasedOn = document.BasedOn,
                DashboardTileCount = document.DashboardTiles.Count,
                FormulaPatternCount = document.FormulaPatterns.Count,
                References = FolioPresets.FindReferences(document),
                StatusCount = document.Statuses.Count,
                TimingFormulaCount = document.TimingFormulas.Count,
                TraitCount = document.Traits.Count,
                ViewCount = document.SystemViews.Count + document.UserViews.Count
            };
        }

        /// <summary>
        /// Maps each selection view's entity scope to the session's perspective on it. When two
        /// perspectives share a scope, the later one in viewPerspectives wins.
        /// </summary>
        async Task<IReadOnlyDictionary<IEntityScope, IViewPerspective>> GetSelectionPerspectivesAsync()
        {
            await synchronizationContext;
            var selectionPerspectives = new Dictionary<IEntityScope, IViewPerspective>();
            foreach (var viewPerspective in viewPerspectives.Where(viewPerspective => viewPerspective.View.Kind.Value is SelectionViewKind))
            {
                selectionPerspectives[((SelectionViewKind)viewPerspective.View.Kind.Value).EntityScope] = viewPerspective;
            }
            return selectionPerspectives;
        }

        /// <summary>
        /// The selection perspectives a Folio pager or chart labels the entities in its columns by.
        /// </summary>
        async Task<IReadOnlyDictionary<IEntityScope, IFolioViewPerspective>> GetFolioSelectionPerspectivesAsync() =>
            (await GetSelectionPerspectivesAsync()).Where(pair => pair.Value is IFolioViewPerspective).ToDictionary(pair => pair.Key, pair => (IFolioViewPerspective)pair.Value);

        /// <summary>
        /// The person's own schedule comes first, then the workspace's, then WorkSchedule.Default.
        /// </summary>
        public async ValueTask<WorkSchedule> GetWorkScheduleAsync(Guid? personId = null)
        {
            // With no person given, the schedule is resolved for the session's perspective person.
            var scheduleResolvingPersonId = personId ?? perspectivePersonId;
            // A person without a schedule of their own works to the workspace's.
            return await dataStore.GetWorkScheduleAsync(scheduleResolvingPersonId) ?? await GetDefaultWorkScheduleAsync();
        }

        /// <summary>
        /// Opens the workspace and, when it is already set up, starts the session. Otherwise the
        /// caller must call SetupWorkspaceAsync next.
        /// </summary>
        public async ValueTask InitializeAsync()
        {
            // The workspace file is read into the graph (a new file is created empty); a workspace
            // that is set up names its person.
            await dataStore.InitializeAsync();
            // A workspace with no stored person id leaves the session not started, with all Can
            // flags false.
            if (await dataStore.TryGetWorkspaceGuidMetadatum(WorkspaceMetadatumKey.PerspectivePersonId) is Guid personId)
                await StartAsync(personId);
        }

        /// <summary>
        /// Starts the session of a set-up workspace for its person: the managers, the patterns and
        /// actions, statuses, view perspectives, timing and away.
        /// </summary>
        async Task StartAsync(Guid personId)
        {
            // Set first, so everything that follows already sees a running session.
            PerspectivePersonId = personId;
            // Both trait ids may be null; the entity editors and the list value conventions accept
            // that.
            fieldNameTraitId = await dataStore.TryGetWorkspaceGuidMetadatum(WorkspaceMetadatumKey.TraitFieldNameTraitId);
            fieldDisplayOrderTraitId = await dataStore.TryGetWorkspaceGuidMetadatum(WorkspaceMetadatumKey.TraitFieldDisplayOrderTraitId);
            // The managers come from the workspace's scope; the session owns them.
            statusManager = lifetimeScope.ResolveOptional<IStatusManager>();
            actionManager = lifetimeScope.ResolveOptional<IActionManager>();
            timingFormulasManager = lifetimeScope.ResolveOptional<ITimingFormulaManager>();
            // Records whether the manager came from the scope; ApplyTimingFormulaChangesAsync
            // checks this.
            isTimingFormulasManagerOwned = timingFormulasManager is not null;
            // Each manager's initialization, and then the view manager's, is awaited in turn
            // before anything reads from them.
            foreach (var initialization in new[] { statusManager?.Initialization, actionManager?.Initialization, timingFormulasManager?.Initialization, viewManager.Initialization })
                if (initialization is not null)
                    await initialization;
            // Subscribed only after initialization; Dispose unsubscribes.
            if (timingFormulasManager is not null)
                timingFormulasManager.Changed += TimingFormulasManagerChanged;
            // Conventions are built only when both a selection name trait and a field name trait
            // exist; a missing display order trait becomes Guid.Empty.
            if (await dataStore.TryGetWorkspaceGuidMetadatum(WorkspaceMetadatumKey.TraitSelectionNameTraitId) is Guid selectionNameTraitId && fieldNameTraitId is Guid conventionsFieldNameTraitId)
                listValueTraitConventions = lifetimeScope.Resolve<Func<ListValueTraitConventionsOptions, IListValueTraitConventions>>()(new() { FieldDisplayOrderTraitId = fieldDisplayOrderTraitId ?? Guid.Empty, FieldNameTraitId = conventionsFieldNameTraitId, SelectionNameTraitId = selectionNameTraitId });
            // The actions observation is created only if action patterns loaded. The old
            // observation is disposed only after the new one exists, so Actions is never left
            // unobserved in between.
            if (await LoadActionPatternsAsync())
            {
                // The observation is set up from the synchronization context.
                await synchronizationContext;
                // LoadActionPatternsAsync returned true, so actionManager is not null here and the
                // throw is only a guard.
                IDisposable? newActionsObservation;
                // The pattern list is read under its lock while the observation starts, so a
                // concurrent save or delete cannot change it halfway through.
                using (await actionPatternsLock.LockAsync())
                    newActionsObservation = await (actionManager ?? throw new InvalidOperationException()).ObserveActionsAsync(SetupActions);
                // On the first start there is no old observation to dispose.
                actionsObservation?.Dispose();
                actionsObservation = newActionsObservation;
            }
            // An empty list skips the loop and leaves the workspace pattern service as it was.
            if (await LoadFormulaPatternsAsync() is { Count: > 0 } loadedFormulaPatterns)
            {
                // Formula patterns are loaded one at a time, and the UI context is released now
                // and then so a long list does not block it.
                var watch = Stopwatch.StartNew();
                // The list was cleared in LoadFormulaPatternsAsync; patterns are added here,
                // outside the lock.
                foreach (var formulaPattern in loadedFormulaPatterns)
                {
                    formulaPatterns.Add(formulaPattern);
                    // The loop yields to the synchronization context when the elapsed
                    // milliseconds in all are divisible by 4. The stopwatch restarts after each
                    // pattern, so each load is measured on its own.
                    if (0 == (long)watch.Elapsed.TotalMilliseconds % 4)
                        await synchronizationContext;
                    watch.Restart();
                }
                ((Formulas.FormulaPatterns)lifetimeScope.Resolve<IFormulaPatterns>()).WorkspacePatterns = [.. formulaPatterns];
            }
            // Without a status manager, Statuses stays empty and CanManageStatuses is false.
            if (statusManager is not null)
            {
                // The person's statuses are opened once and kept until TerminateAsync disposes
                // them.
                personStatuses = await statusManager.OpenPersonStatusesAsync(personId);
                // SetupStatuses may be called on any thread; it posts the collection change to the
                // context.
                personStatusesObservation = personStatuses.ObserveStatuses(SetupStatuses);
            }
            // The query is kept in the field so that later snapshots and TerminateAsync can reach
            // it.
            viewPerspectivesQuery = await viewManager.GetViewPerspectivesAsync(personId);
            // The session's perspectives follow the person's as views come and go.
            var perspectivesQuery = viewPerspectivesQuery;
            // A change after disposal is dropped; before that, each change queues the query with
            // its current count.
            perspectivesQuery.CollectionChanged += (_, _) => { if (!IsDisposed) viewPerspectivesQueryChangesQueue.Enqueue((true, perspectivesQuery, perspectivesQuery.Count)); };
            // The first element builds the initial perspectives on the consumer loop, so this
            // await does not wait for that build.
            await viewPerspectivesQueryChangesQueue.EnqueueAsync((true, viewPerspectivesQuery, viewPerspectivesQuery.Count));
            // Tiles are added directly, without first moving to the synchronization context.
            if (await dataStore.GetPersonDashboardAsync(personId) is { } tiles)
                dashboardTiles.AddRange(tiles);
            // The field is set without notifications; OpenSwitchPagerAsync reads it.
            switchViewId = await dataStore.GetPersonSwitchViewAsync(personId);
            // Once started, presets, copies and formula patterns are always available; the rest
            // depend on their managers.
            CanCreatePresets = CanSaveCopyAsFolio = CanManageFormulaPatterns = true;
            CanManageActions = actionManager is not null;
            CanManageStatuses = statusManager is not null;
            CanManageTimingFormulas = timingFormulasManager is not null;
            // Choices and the mirror are rebuilt before RefreshAsync, so the first observation
            // uses the person's chosen formulas.
            await ApplyTimingFormulasRefreshAsync();
            await RefreshAsync();
            // StartAsync returns on the synchronization context.
            await synchronizationContext;
        }

        /// <summary>
        /// The person and rows are passed to the action manager; without one, this throws.
        /// </summary>
        public async ValueTask<ActionInvocationResult> InvokeActionAsync(Guid actionId, IReadOnlyList<Guid> rowIds)
        {
            ArgumentNullException.ThrowIfNull(rowIds);
            return await (actionManager ?? throw new InvalidOperationException("actions are not available")).InvokeAsync(actionId, perspectivePersonId, rowIds);
        }

        /// <summary>
        /// Any exception from the store counts as not set up, and is written only to the debug
        /// output.
        /// </summary>
        public async ValueTask<bool> IsWorkspaceSetupAsync()
        {
            try
            {
                // A workspace is set up once it names its person.
                if (await dataStore.TryGetWorkspaceGuidMetadatum(WorkspaceMetadatumKey.PerspectivePersonId) is null)
                    return false;
            }
            catch (Exception exception)
            {
                Debug.WriteLine(exception);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Records that the person left, in the graph and in the session, and asks for an away
        /// report.
        /// </summary>
        public async ValueTask LeaveAsync(DateTimeOffset left, AwayReason reason)
        {
            // The away starts at 'left' and lasts until the person returns.
            var away = new PersonAway { Left = left, Reason = reason };
            // The transaction passes the stored away, possibly null, as the old value and the new
            // away as the replacement.
            await dynamoCore.ApplyTransactionAsync(new DynamoTransaction([new UpdatePersonAway(perspectivePersonId, dynamoCore.TryGetPerson(perspectivePersonId)?.Away!, away)], "leave", perspectivePersonId));
            await synchronizationContext;
            OnPropertyChanging(nameof(Away));
            // The local away holds the same instance that was written to the graph.
            Away = away;
            OnPropertyChanged(nameof(Away));
            // A fresh away has not been returned from, and it lifts any earlier deferral.
            AwayReturned = null;
            isAwayDeferred = false;
            // A report is marked pending, and the refresh is not awaited.
            IsAwayReportPending = true;
            _ = RefreshAsync();
        }

        /// <summary>
        /// Merges a preset's views into the workspace and fills presetViewIds with each preset view
        /// id's id in the store.
        /// </summary>
        async Task MergePresetAsync(PresetDocument preset, Dictionary<Guid, Guid> presetViewIds, Guid personId)
        {
            foreach (var systemView in preset.SystemViews ?? [])
            {
                IView view;
                try
                {
                    // A system view that cannot be found is logged and skipped. The rest of the
                    // preset still merges.
                    view = viewManager.Views.FirstOrDefault(view => view.Kind.Value switch { SelectionViewKind selection => Equals(selection.EntityScope, systemView.EntityScope), TraitSubjectViewKind traitSubject => Equals(traitSubject.TraitSubject, systemView.TraitSubject), ActiveAssignmentsViewKind => systemView.IsActiveAssignments, _ => false }) ?? throw new InvalidOperationException("preset was not in the correct state");
                }
                catch (Exception exception)
                {
                    Trace.TraceError($"Preset import was not in the correct state ({exception})");
                    continue;
                }
                // Only views that were found get a mapping; ApplyPresetPerspectiveStateAsync skips
                // unmapped view alerting, but an unmapped switch view id throws there.
                presetViewIds[systemView.Id] = view.Id;
                // A view's predicate is replaced only when the preset gives one, and its
                // visibility falls back to the view's own.
                if (systemView.Predicate is not null)
                    await viewManager.UpdateViewAsync(view.Id, view.Name, systemView.Predicate, systemView.Visibility ?? view.Visibility);
                // Columns are merged for every system view that was found.
                await MergeColumnsAsync(view, systemView.Columns, systemView.ColumnOrder, systemView.Ordering, systemView.OrderingDescending, personId);
            }
            // Orderings are applied after every user view has been created and alerting has been
            // set, because the perspectives they need may not exist until then.
            foreach (var userView in preset.UserViews ?? [])
            {
                // User views keep their preset id, so their mapping is identity.
                var id = presetViewIds[userView.Id] = userView.Id;
                // A missing predicate or visibility becomes a constant true formula. Duplicate
                // parameter ids make ToDictionary throw.
                await viewManager.CreateUserViewAsync(id, userView.EntityScope, userView.Name, userView.Predicate ?? new FormulaBooleanNode(true), userView.Visibility ?? new FormulaBooleanNode(true), (userView.Parameters ?? []).ToDictionary(parameter => parameter.Id, parameter => (parameter.Name, parameter.DataType, parameter.TraitId)));
                if (userView.IsAlertingByDefault)
                    await viewManager.SetViewAlertingByDefaultAsync(id, true);
            }
            // This second pass merges columns only for user views the view manager now lists.
            foreach (var userView in preset.UserViews ?? [])
                if (viewManager.Views.FirstOrDefault(view => view.Id == userView.Id) is { } view)
                    await MergeColumnsAsync(view, userView.Columns, userView.ColumnOrder, userView.Ordering, userView.OrderingDescending, personId);
        }

        /// <summary>
        /// Gives a view the preset's columns it lacks, and the person the preset's column order and
        /// ordering.
        /// </summary>
        async Task MergeColumnsAsync(IView view, IReadOnlyList<PresetViewColumn>? columns, IReadOnlyList<Guid>? columnOrder, IFormulaNode? ordering, bool orderingDescending, Guid personId)
        {
            // The view must finish initializing before its columns can be asked about.
            await view.Initialization;
            // Columns already in the view keep their name and display, and only missing ones are
            // created.
            foreach (var column in columns ?? [])
                if (!await view.HasColumnAsync(column.Id))
                    await viewManager.CreateColumnAsync(view.Id, column.Id, column.Name, column.Display);
            // Each id moves to its position in the list for this person: [c7, c2] moves c7 to 0
            // and then c2 to 1.
            foreach (var (columnId, order) in (columnOrder ?? []).Select((columnId, order) => (columnId, order)))
                await viewManager.MoveColumnAsync(view.Id, personId, columnId, order);
            // Without an ordering, the person's current ordering stays.
            if (ordering is not null)
                await viewManager.UpdateViewPerspectiveOrderingAsync(view.Id, personId, ordering, orderingDescending);
        }

        /// <summary>
        /// Replaces the mirror with one entry per definition in the snapshot.
        /// </summary>
        async Task MirrorTimingFormulasAsync(IReadOnlyList<TimingFormulaDefinition> snapshot)
        {
            await synchronizationContext;
            // The mirror is replaced entirely on the UI context. Formulas missing from the
            // snapshot disappear.
            folioTimingFormulas.Clear();
            // If two definitions share an id, the later one wins.
            foreach (var definition in snapshot)
                folioTimingFormulas[definition.Id] = new(definition);
        }

        /// <summary>
        /// Opens a chart on the perspective after moving to the synchronization context; any
        /// failure is traced and then rethrown unchanged.
        /// </summary>
        public async ValueTask<IChart> OpenChartAsync(IViewPerspective viewPerspective, ChartDefinition definition)
        {
            await synchronizationContext;
            try
            {
                // An entity category is labelled by the selection view of its scope, as in the display pager.
                if (viewPerspective is FolioViewPerspective folioViewPerspective)
                    return await folioViewPerspective.OpenChartAsync(definition, await GetFolioSelectionPerspectivesAsync());
                return await viewPerspective.OpenChartAsync(definition);
            }
            catch (Exception exception)
            {
                Trace.TraceError($"open chart failed — {exception}");
                throw;
            }
        }

        /// <summary>
        /// Opens a first-column pager on the switch view for picking what to time.
        /// </summary>
        public async ValueTask<IViewPerspectivePager> OpenSwitchPagerAsync()
        {
            await synchronizationContext;
            // The switch view, or else the selection of work items.
            var viewPerspective = viewPerspectives.FirstOrDefault(viewPerspective => viewPerspective.View.Id == switchViewId) ?? viewPerspectives.FirstOrDefault(viewPerspective => viewPerspective.View.Kind.Value is SelectionViewKind { EntityScope: BuiltInEntityScope { BuiltInType: BuiltInType.WorkItem } }) ?? throw new InvalidOperationException("unable to point to workspace");
            // The pager shows only the first column.
            return await viewPerspective.OpenPagerAsync(isFirstColumnOnly: true, new ViewPerspectivePagerPagination(null, 0));
        }

        /// <summary>
        /// Opens a full-column pager with the caller's pagination; non-Folio perspectives get no
        /// selection labels.
        /// </summary>
        public async ValueTask<IViewPerspectivePager> OpenViewPerspectivePagerForDisplayAsync(IViewPerspective viewPerspective, Tachyon.Data.ViewPerspectivePagerPagination pagination)
        {
            await synchronizationContext;
            // An entity in the view's columns is labelled by the selection view of its scope.
            if (viewPerspective is FolioViewPerspective folioViewPerspective)
                return await folioViewPerspective.OpenPagerAsync(isFirstColumnOnly: false, pagination, await GetFolioSelectionPerspectivesAsync());
            return await viewPerspective.OpenPagerAsync(isFirstColumnOnly: false, pagination);
        }

        /// <summary>
        /// Opens a first-column pager on the selection view of a scope, waiting for its perspective
        /// if the view exists but its perspective has not yet come in.
        /// </summary>
        public async ValueTask<IViewPerspectivePager> OpenViewPerspectivePagerForSelectionAsync(IEntityScope entityScope)
        {
            ArgumentNullException.ThrowIfNull(entityScope);
            // GetSelectionPerspectivesAsync reads viewPerspectives, which is only changed on this
            // context.
            await synchronizationContext;
            var selectionPerspectives = await GetSelectionPerspectivesAsync();
            // A selection view's perspective comes in once the view has taken in the people read from the workspace.
            while (!selectionPerspectives.ContainsKey(entityScope) && viewManager.Views.Any(view => view.Kind.Value is SelectionViewKind { EntityScope: var scope } && scope.Equals(entityScope)))
            {
                // The loop polls every 50 ms and ends only when the perspective arrives or no
                // selection view for the scope remains.
                await Task.Delay(50);
                selectionPerspectives = await GetSelectionPerspectivesAsync();
            }
            // Throws when the workspace has no selection view for the scope.
            if (!selectionPerspectives.TryGetValue(entityScope, out var builtInViewPerspective))
                throw new InvalidOperationException($"could not pager for selection — {entityScope.Type}");
            return await builtInViewPerspective.OpenPagerAsync(isFirstColumnOnly: true, new ViewPerspectivePagerPagination(null, 0));
        }

        /// <summary>
        /// Like InvokeActionAsync, but only prepares; it throws without an action manager.
        /// </summary>
        public async ValueTask<ActionPreparation> PrepareActionAsync(Guid actionId, IReadOnlyList<Guid> rowIds)
        {
            ArgumentNullException.ThrowIfNull(rowIds);
            return await (actionManager ?? throw new InvalidOperationException("actions are not available")).PrepareAsync(actionId, perspectivePersonId, rowIds);
        }

        /// <summary>
        /// Single consumer for perspective query changes, so rebuilds never overlap. It ends when
        /// Dispose completes the queue.
        /// </summary>
        async Task ProcessViewPerspectivesQueryChangesQueueAsync()
        {
            // The queue is completed when the session ends.
            while (await viewPerspectivesQueryChangesQueue.OutputAvailableAsync())
            {
                // Elements are handled strictly in arrival order.
                var element = await viewPerspectivesQueryChangesQueue.DequeueAsync();
                // Only (true, query, count) elements rebuild perspectives. Every element, whatever
                // its shape, still sets the completion event.
                if (element is (true, IObservableCollectionQuery<IViewPerspective> viewPerspectiveQuery, int expectedViewPerspectiveCount))
                {
                    // The snapshot is taken before moving, from the query carried in the element
                    // rather than the field.
                    var snapshot = viewPerspectiveQuery.Snapshot;
                    await synchronizationContext;
                    var selectionPerspectives = await GetSelectionPerspectivesAsync();
                    await synchronizationContext;
                    // Perspectives missing from the discarded query's snapshot are removed before
                    // setup, so setup does not see stale entries.
                    var stalePerspectivesToRemove = viewPerspectives.Except([.. snapshot]).ToList();
                    // Removal happens only when something is stale.
                    if (stalePerspectivesToRemove.Count != 0)
                        await RemoveViewPerspectivesAsync(stalePerspectivesToRemove);
                    // The count queued with the element is compared with the field query's
                    // snapshot to warn about a mismatch.
                    await SetupWorkspaceViewPerspectivesAsync(expectedViewPerspectiveCount, selectionPerspectives);
                }
                // Waiters are released after each element. The event is never reset here.
                viewPerspectivesQueryChangesQueueComplete.Set();
            }
        }

        /// <summary>
        /// Queues a refresh from the synchronization context; it does not wait for the refresh's
        /// Completion.
        /// </summary>
        async Task RefreshTimingFormulasAsync()
        {
            await synchronizationContext;
            await timingChangesQueue.EnqueueAsync(new TimingFormulasRefresh());
        }

        /// <summary>
        /// Single consumer that repairs patterns after entities are deleted. It ends when Dispose
        /// completes the queue.
        /// </summary>
        async Task ProcessFormulaPatternDeletionsQueueAsync()
        {
            // The queue is completed when the session ends.
            while (await formulaPatternDeletionsQueue.OutputAvailableAsync())
            {
                // Each element carries the entities from one deletion event.
                var formulaPatternDeletions = await formulaPatternDeletionsQueue.DequeueAsync();
                // Formula patterns are repaired before action patterns, and the enlistment is
                // completed last, so awaiters see both repairs done.
                await ReplaceDeletedEntitiesInFormulaPatternsAsync(formulaPatternDeletions.Entities);
                await ReplaceDeletedEntitiesInActionPatternsAsync(formulaPatternDeletions.Entities);
                // TrySetResult does not throw if the enlistment was already completed.
                formulaPatternDeletions.Enlistment.TrySetResult();
            }
        }

        /// <summary>
        /// Single consumer for timing state: changes of the timed slice, formula refreshes, and new
        /// formula values. Handling them one at a time keeps them in order.
        /// </summary>
        async Task ProcessTimingChangesQueueAsync()
        {
            // The queue is completed when the session ends.
            while (await timingChangesQueue.OutputAvailableAsync())
            {
                // Unknown element types match no case and are dropped.
                var element = await timingChangesQueue.DequeueAsync();
                switch (element)
                {
                    // Sent by PersonTimingSliceChanged, which also starts a RefreshAsync that
                    // rebuilds the observations.
                    case TimingChange timingChange:
                        {
                            // The first non-null id, in the order time slice, assignment, work
                            // item, is compared with the current time slice id. A mismatch clears
                            // both formula observations so stale values are not shown; not while a
                            // refresh is making them again.
                            using var refreshing = await timingRefreshLock.LockAsync();
                            // Example: a change whose TimeSliceId equals the current
                            // TimingTimeSliceId leaves both observations as they are.
                            if ((timingChange.TimeSliceId ?? timingChange.AssignmentId ?? timingChange.WorkItemId) != timingTimeSliceId)
                            {
                                if (timingLabelFormula?.Observation is not null)
                                    timingLabelFormula.Observation = null;
                                if (timingReadoutFormula?.Observation is not null)
                                    timingReadoutFormula.Observation = null;
                            }
                            break;
                        }
                    // Sent by TimingFormulasManagerChanged, ApplyTimingFormulaChangesAsync and
                    // RefreshTimingFormulasAsync.
                    case TimingFormulasRefresh timingFormulasRefresh:
                        await ApplyTimingFormulasRefreshAsync();
                        // The completion is signalled after the refresh, so anyone awaiting it
                        // sees the rebuilt TimingFormulas.
                        timingFormulasRefresh.Completion.TrySetResult();
                        break;
                    // Sent by RefreshTimingAsync after each rebuild, and by an observation each
                    // time its value changes.
                    case TimingFormula timingFormula:
                        // The ids and matching observations are captured before moving to the UI
                        // context, so the check further down can tell whether either formula id
                        // changed while this element was handled.
                        var labelFormulaId = timingLabelFormulaId;
                        // Only the element's own slot yields a value and the other stays null, so
                        // an element publishes at most one of label and readout.
                        var readout = timingFormula == timingReadoutFormula ? timingReadoutFormula.Value : null;
                        var readoutFormulaId = timingReadoutFormulaId;
                        var label = timingFormula == timingLabelFormula ? timingLabelFormula.Value : null;
                        await synchronizationContext;
                        // Nothing is published until both formulas are observed;
                        // RefreshTimingAsync queues both slots afterwards so that they publish
                        // then.
                        if (timingLabelFormula?.Observation is not null && timingReadoutFormula?.Observation is not null)
                        {
                            // The label is published only while its formula id is still the chosen
                            // Label formula. Otherwise its observation and id are cleared.
                            if (timingLabelFormulaId is null || !timingFormulaChoices.TryGetValue(Tachyon.Data.TimingFormulaKind.Label, out var currentLabelFormulaId) || currentLabelFormulaId != timingLabelFormulaId)
                            {
                                // A label that is no longer the chosen one stops being observed,
                                // which also disposes its observation.
                                timingLabelFormula.Observation = null;
                                TimingLabelFormulaId = null;
                            }
                            else if (label is not null && timingLabelFormulaId is not null && TimingLabel != label)
                            {
                                OnPropertyChanging(nameof(TimingLabel));
                                timingLabelFormula.SetValue(label);
                                OnPropertyChanged(nameof(TimingLabel));
                            }
                            // Same rule as for the label, using the Readout choice.
                            if (timingReadoutFormulaId is null || !timingFormulaChoices.TryGetValue(Tachyon.Data.TimingFormulaKind.Readout, out var currentReadoutFormulaId) || currentReadoutFormulaId != timingReadoutFormulaId)
                            {
                                timingReadoutFormula.Observation = null;
                                TimingReadoutFormulaId = null;
                            }
                            else if (readout is not null && timingReadoutFormulaId is not null && TimingReadout != readout)
                            {
                                OnPropertyChanging(nameof(TimingReadout));
                                timingReadoutFormula.SetValue(readout);
                                OnPropertyChanged(nameof(TimingReadout));
                            }
                        }
                        // Workspace statuses are recomputed only when the label or readout formula
                        // id changed while this element was handled.
                        if (labelFormulaId != timingLabelFormulaId || readoutFormulaId != timingReadoutFormulaId)
                            await ChangeStatusesForWorkspaceAsync(timingWorkItemId);
                        break;
                }
            }
        }

        /// <summary>
        /// Rewrites action patterns whose predicate or write values name a deleted entity, then
        /// stores and publishes them.
        /// </summary>
        async Task ReplaceDeletedEntitiesInActionPatternsAsync(IReadOnlyList<IDynamoEntity> deletedEntities)
        {
            // The lock has a 6-second timeout. If the lock is busy that long, the cancellation is
            // thrown.
            using var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(6));
            using var actionPatternsLock = await this.actionPatternsLock.LockAsync(cancellationTokenSource.Token);
            // Ids are collected into a set so each node lookup is a hash probe.
            var deletedIds = deletedEntities.Select(entity => entity.Id).ToHashSet();
            // Keyed by pattern id, so each pattern is rewritten at most once per element.
            var replacements = new Dictionary<Guid, ActionPattern>();
            foreach (var actionPattern in actionPatterns)
            {
                // A pattern naming a deleted entity gets an empty place for it instead.
                var replacement = actionPattern with { Predicate = actionPattern.Predicate is { } predicate ? ReplaceDeletedEntities(predicate, deletedIds) : null, Writes = [.. actionPattern.Writes.Select(write => write with { Value = ReplaceDeletedEntities(write.Value, deletedIds) })] };
                // The predicate is compared by reference, since ReplaceDeletedEntities returns the
                // same node when nothing changed; writes are compared with SequenceEqual, where
                // unchanged writes come back equal.
                if (!ReferenceEquals(replacement.Predicate, actionPattern.Predicate) || !replacement.Writes.SequenceEqual(actionPattern.Writes))
                    replacements[actionPattern.Id] = replacement;
            }
            // With no pattern affected, nothing is stored and the service is not touched.
            if (replacements.Count is 0)
                return;
            // The list is changed on the context while the lock is still held.
            await synchronizationContext;
            foreach (var replacement in replacements)
            {
                var pattern = replacement.Value;
                // Each rewritten pattern is stored before its local entry is replaced.
                await dataStore.UpdateActionPatternAsync(pattern);
                // The entry is replaced in place, so the pattern keeps its position in the list.
                actionPatterns[actionPatterns.IndexOf(actionPatterns.First(a => a.Id == replacement.Key))] = pattern;
            }
            ((ActionPatterns)lifetimeScope.Resolve<IActionPatterns>()).WorkspacePatterns = [.. actionPatterns];
        }

        /// <summary>
        /// Same approach as the action pattern repair, over each formula pattern's root.
        /// </summary>
        async Task ReplaceDeletedEntitiesInFormulaPatternsAsync(IReadOnlyList<IDynamoEntity> deletedEntities)
        {
            // As with action patterns, a lock held for more than 6 seconds makes this throw, and
            // the exception reaches the deletions loop.
            using var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(6));
            using var formulaPatternsLock = await this.formulaPatternsLock.LockAsync(cancellationTokenSource.Token);
            var deletedIds = deletedEntities.Select(entity => entity.Id).ToHashSet();
            var replacements = new Dictionary<Guid, FormulaPattern>();
            foreach (var formulaPattern in formulaPatterns)
            {
                // The pattern is replaced only when the rewrite produced a different root
                // instance.
                if (ReplaceDeletedEntities(formulaPattern.Root, deletedIds) is var root && !ReferenceEquals(root, formulaPattern.Root))
                    replacements[formulaPattern.Id] = formulaPattern with { Root = root };
            }
            if (replacements.Count is 0)
                return;
            await synchronizationContext;
            foreach (var replacement in replacements)
            {
                var pattern = replacement.Value;
                await dataStore.UpdateFormulaPatternAsync(pattern);
                formulaPatterns[formulaPatterns.IndexOf(formulaPatterns.First(a => a.Id == replacement.Key))] = pattern;
            }
            ((Formulas.FormulaPatterns)lifetimeScope.Resolve<IFormulaPatterns>()).WorkspacePatterns = [.. formulaPatterns];
        }

        /// <summary>
        /// The formula with an empty id in place of each deleted entity it names; the same node when
        /// it names none.
        /// </summary>
        static IFormulaNode ReplaceDeletedEntities(IFormulaNode node, IReadOnlySet<Guid> deletedIds)
        {
            switch (node)
            {
                // The node keeps its built-in type and only its id becomes Guid.Empty.
                case FormulaGuidNode guid when deletedIds.Contains(guid.Guid):
                    return new FormulaGuidNode(guid.BuiltInType, Guid.Empty);
                // Example: f(guid X, guid Y) with X deleted becomes f(empty, Y). Unchanged
                // parameters come back as the same instances, so when all are unchanged the
                // original call is returned.
                case FormulaFunctionCallNode call when call.Parameters.Select(parameter => ReplaceDeletedEntities(parameter, deletedIds)).ToList() is var parameters && !parameters.SequenceEqual(call.Parameters):
                    return new FormulaFunctionCallNode(call.FormulaFunction, parameters);
                // A wrapped formula is rebuilt only when its inner node changed.
                case FormulaFormulaNode formula when ReplaceDeletedEntities(formula.Value, deletedIds) is var value && !ReferenceEquals(value, formula.Value):
                    return new FormulaFormulaNode(value);
                // Other node kinds are returned as they are, and their children are not searched.
                default:
                    return node;
            }
        }

        /// <summary>
        /// Ends the away: it cuts or continues timing, records the away time on a subject when
        /// assigning, clears the stored away, and then resets the session's away state.
        /// </summary>
        public async ValueTask ResolveAwayAsync(AwayResolution resolution, string? reason = null)
        {
            ArgumentNullException.ThrowIfNull(resolution);
            // Throws when there is no away to resolve.
            var awayToResolve = Away ?? throw new InvalidOperationException("not away");
            // The away period runs from leaving to returning, or to now when not yet returned.
            var period = new DateTimeOffsetRange(awayToResolve.Left, AwayReturned ?? lifetimeScope.Resolve<IClock>().Now);
            // New entities get no trait values.
            var none = new Dictionary<Guid, ITraitValue>();
            var changeSets = new List<IDynamoChangeSet>();
            var person = dynamoCore.TryGetPerson(perspectivePersonId);
            // Unless the away is kept, the time slice timed through it ends when the person left,
            // and timing goes on from the return on a new one when it is to be kept.
            if (resolution.Outcome is not AwayOutcome.Keep && person?.TimedSlice is { } timedSlice && timedSlice.Range.Start <= period.Start)
            {
                // The slice keeps its start and ends where the away began: a slice from 9:00, left
                // at 10:00 and returned at 10:30, becomes 9:00–10:00.
                changeSets.Add(new UpdateTimeSliceRange(timedSlice.Id, timedSlice.Range.Start, timedSlice.Range.End, timedSlice.Range.Start, period.Start));
                // With KeepTiming, a new zero-length slice on the same assignment starts at the
                // away's end, 10:30 in that example.
                var resumedTimeSliceId = resolution.KeepTiming ? Guid.NewGuid() : (Guid?)null;
                if (resumedTimeSliceId is Guid newTimeSliceId)
                    changeSets.Add(new CreateTimeSlices([new TimeSlice(newTimeSliceId, timedSlice.Assignment.Id, new DateTimeOffsetRange(period.End, period.End), none)]));
                // The person's timing moves to the new slice, or to none when timing is not kept.
                changeSets.Add(new UpdatePersonTimingTimeSlice(perspectivePersonId, timedSlice.Id, resumedTimeSliceId));
            }
            // An assigned away becomes a time slice of the whole period on the subject.
            if (resolution.Outcome is AwayOutcome.Assign && resolution.SubjectScope is { } subjectScope)
            {
                // The subject is resolved as for timing; for a work item with no assignment, a new
                // assignment id is made.
                var (_, subjectId, assignmentId) = FindTimingSubject(subjectScope, resolution.SubjectId);
                // An assignment that does not exist yet is created together with its slice.
                if (dynamoCore.TryGetAssignment(assignmentId) is null)
                    changeSets.Add(new CreateAssignments([new Assignment(assignmentId, subjectId, perspectivePersonId, none)], dynamoCore.GetAssignmentIds(perspectivePersonId, subjectId)));
                // The slice covers the whole away, so 10:00–10:30 in the example.
                changeSets.Add(new CreateTimeSlices([new TimeSlice(Guid.NewGuid(), assignmentId, period, none)]));
            }
            // A stored away is cleared whether or not the person had returned.
            if (person?.Away is { } storedAway)
                changeSets.Add(new UpdatePersonAway(perspectivePersonId, storedAway, null!));
            // All the change sets go in one transaction; when there are none, nothing is applied.
            if (changeSets.Count > 0)
                await dynamoCore.ApplyTransactionAsync(new DynamoTransaction(changeSets, reason ?? "resolve away", perspectivePersonId));
            await synchronizationContext;
            OnPropertyChanging(nameof(Away));
            Away = null;
            OnPropertyChanged(nameof(Away));
            AwayReturned = null;
            IsAwayReportPending = false;
            isAwayDeferred = false;
            // Held-back alerts are released only after Away and the deferral flag are clear.
            alerts.Release();
            await RefreshAsync();
        }

        /// <summary>
        /// Brings the away report back after a deferral without changing the away itself.
        /// </summary>
        public async ValueTask ResumeAwayAsync()
        {
            PersonAway? awayToResume;
            // Away is read under the gate, and the resume itself runs outside it.
            using (awayGate.EnterScope())
                awayToResume = away;
            // Without an away there is nothing to resume.
            if (awayToResume is null)
                return;
            // The away stays to be resolved; its report comes back.
            await synchronizationContext;
            isAwayDeferred = false;
            IsAwayReportPending = true;
            // A refresh runs only while a session is running, because EndSessionAsync clears the
            // person id.
            if (perspectivePersonId != Guid.Empty)
                _ = RefreshAsync();
        }

        /// <summary>
        /// Clears the stored away in the graph but keeps it in the session until ResolveAwayAsync.
        /// </summary>
        public async ValueTask ReturnAsync(DateTimeOffset returned)
        {
            // With no stored away, only local state is cleared. AwayReturned and the report flag
            // stay as they were.
            var currentAway = dynamoCore.TryGetPerson(perspectivePersonId)?.Away;
            // No stored away means there is nothing to write to the graph.
            if (currentAway is null)
            {
                await synchronizationContext;
                away = null;
                OnPropertyChanging(nameof(Away));
                Away = null;
                OnPropertyChanged(nameof(Away));
                return;
            }
            // The person is no longer away; the session keeps the away until it is resolved.
            await dynamoCore.ApplyTransactionAsync(new DynamoTransaction([new UpdatePersonAway(perspectivePersonId, currentAway, null!)], "return", perspectivePersonId));
            // Session state changes only after the transaction has been applied.
            await synchronizationContext;
            // An away that was stored but never shown, such as one from before the session, is
            // taken on here.
            if (Away is null)
            {
                OnPropertyChanging(nameof(Away));
                Away = currentAway;
                OnPropertyChanged(nameof(Away));
            }
            // This end time is used by ResolveAwayAsync and StartResolvingAwayAsync.
            AwayReturned = returned;
            IsAwayReportPending = true;
            isAwayDeferred = false;
            _ = RefreshAsync();
        }

        /// <summary>
        /// Creates or updates an action pattern in the store and then in the session, with the lock
        /// held throughout.
        /// </summary>
        public async ValueTask SaveActionPatternAsync(ActionPattern pattern)
        {
            ArgumentNullException.ThrowIfNull(pattern);
            using (await actionPatternsLock.LockAsync())
            {
                // A pattern the workspace has is updated; any other is created.
                var index = actionPatterns.IndexOf(actionPatterns.FirstOrDefault(existing => existing.Id == pattern.Id)!);
                // IndexOf on a missing pattern (null) gives -1, so an unknown id is created.
                if (index >= 0)
                    await dataStore.UpdateActionPatternAsync(pattern);
                else
                    await dataStore.CreateActionPatternAsync(pattern);
                // The local list changes on the context while the lock is still held.
                await synchronizationContext;
                if (index >= 0)
                    actionPatterns[index] = pattern;
                else
                    actionPatterns.Add(pattern);
                ((ActionPatterns)lifetimeScope.Resolve<IActionPatterns>()).WorkspacePatterns = [.. actionPatterns];
            }
        }

        /// <summary>
        /// Writes a whole workspace copy, including the person id, to the destination.
        /// </summary>
        public async ValueTask SaveCopyAsFolioAsync(Stream destination)
        {
            ArgumentNullException.ThrowIfNull(destination);
            if (!CanSaveCopyAsFolio)
                throw new InvalidOperationException("cannot save a copy of a Folio that does not contain data");
            // The copy is a workspace file of its own, with the same data.
            var snapshot = await dataStore.ReadSnapshotAsync();
            await lifetimeScope.Resolve<IFolioWriter>().WriteAsync(snapshot, perspectivePersonId, destination);
        }

        /// <summary>
        /// Same as SaveActionPatternAsync, with formula patterns and their lock.
        /// </summary>
        public async ValueTask SaveFormulaPatternAsync(FormulaPattern pattern)
        {
            ArgumentNullException.ThrowIfNull(pattern);
            using (await formulaPatternsLock.LockAsync())
            {
                // A pattern the workspace has is updated; any other is created.
                var index = formulaPatterns.IndexOf(formulaPatterns.FirstOrDefault(existing => existing.Id == pattern.Id)!);
                if (index >= 0)
                    await dataStore.UpdateFormulaPatternAsync(pattern);
                else
                    await dataStore.CreateFormulaPatternAsync(pattern);
                await synchronizationContext;
                if (index >= 0)
                    formulaPatterns[index] = pattern;
                else
                    formulaPatterns.Add(pattern);
                ((Formulas.FormulaPatterns)lifetimeScope.Resolve<IFormulaPatterns>()).WorkspacePatterns = [.. formulaPatterns];
            }
        }

        /// <summary>
        /// Reads a preset and collects its faults; it never throws, and an exception becomes a
        /// single fault at "$".
        /// </summary>
        async Task<(PresetDocument, IReadOnlyList<PresetFault>)> ReadAndCheckPresetAsync(Stream preset)
        {
            try
            {
                // TryReadAsync reports read problems as a fault instead of throwing.
                var (document, readFault) = await PresetSerializer.TryReadAsync(preset);
                // On a read failure the document is empty and the fault list explains why. Callers
                // must check faults before using the document.
                if (readFault is not null)
                    return (document, [readFault]);
                // A newer format is refused with one fault, and the content is not checked.
                if (document.FormatVersion > PresetDocument.CurrentFormatVersion)
                    return (document, [new PresetFault { Location = "$.FormatVersion", Problem = $"the preset's format {document.FormatVersion} is newer than this program's", ValidInstead = [$"{PresetDocument.CurrentFormatVersion}"] }]);
                // Content faults are found with the formula checker from the scope.
                IReadOnlyList<PresetFault> faults = new FolioPresets.FaultFinder(document, lifetimeScope.Resolve<IFormulaChecker>()).Find();
                return (document, faults);
            }
            catch (Exception ex)
            {
                // The message of any exception becomes the fault's problem, with no valid
                // alternative offered.
                return (new PresetDocument { Name = string.Empty }, [new PresetFault { Location = "$", Problem = ex.Message, ValidInstead = [] }]);
            }
        }

        /// <summary>
        /// Sets up an empty workspace for a new person, optionally from a preset, and starts the
        /// session.
        /// </summary>
        public async ValueTask SetupWorkspaceAsync(string personName, Stream? preset = null)
        {
            if (await IsWorkspaceSetupAsync())
                throw new InvalidOperationException("workspace has already been setup");
            if (preset is null)
                await SetupAsync(personName, presetDocument: null, perspectivePersonId: Guid.Empty);
            else if (!preset.CanRead)
                throw new InvalidOperationException("preset stream is in an unexpected state");
            else
            {
                // Reading does not rewind the stream, so the preset is read from the stream's
                // current position.
                var (presetDocument, faults) = await ReadAndCheckPresetAsync(preset);
                // Any fault stops setup.
                if (faults.FirstOrDefault() is PresetFault error)
                    throw new InvalidOperationException($"preset is not valid — {error}");
                // Guid.Empty makes SetupAsync create the person.
                await SetupAsync(personName, presetDocument, perspectivePersonId: Guid.Empty);
            }
        }

        /// <summary>
        /// Sets up a workspace from an imported database and a preset; the database's person
        /// becomes the workspace's person.
        /// </summary>
        public async ValueTask<Grindstone4ImportResult> SetupWorkspaceAsync(Grindstone4Database database, Stream preset)
        {
            ArgumentNullException.ThrowIfNull(database);
            ArgumentNullException.ThrowIfNull(preset);
            // The stream is checked before the workspace, which is the reverse of the other
            // overload.
            if (!preset.CanRead)
                throw new InvalidOperationException("preset stream is in an unexpected state");
            if (await IsWorkspaceSetupAsync())
                throw new InvalidOperationException("workspace has already been setup");
            var (document, faults) = await ReadAndCheckPresetAsync(preset);
            if (faults.FirstOrDefault() is PresetFault fault)
                throw new InvalidOperationException($"preset is not valid — {fault}");
            // The plan gives the preset to apply, the import change sets and what could not be
            // carried over.
            var plan = FolioGrindstone4Import.CreatePlan(database, document);
            // The database's person is the workspace's person.
            await SetupAsync(plan.PersonName, plan.Preset, database.PersonId, plan.ChangeSets);
            // Reports the views and columns the import left behind.
            return new Grindstone4ImportResult(plan.ViewsLeftBehind, plan.ColumnsLeftBehind);
        }

        /// <summary>
        /// Writes a preset and any imported data into a new workspace, marks it set up, and starts
        /// the session.
        /// </summary>
        async Task SetupAsync(string personName, PresetDocument? presetDocument, Guid perspectivePersonId, IReadOnlyList<IDynamoChangeSet>? importChangeSets = null)
        {
            // Without a preset, an empty document with an empty name is used.
            var preset = presetDocument ?? new PresetDocument { Name = string.Empty };
            var none = new Dictionary<Guid, ITraitValue>();
            // The person's name is a trait of people, which a preset may name.
            var personNameTraitId = preset.Conventions?.PersonNameTraitId ?? Guid.NewGuid();
            // The traits are copied to a list, so the name trait can be added without changing the
            // preset.
            var traits = (preset.Traits ?? []).ToList();
            // The preset's traits, list values and work items come with all of their values.
            var changeSets = new List<IDynamoChangeSet>();
            // With no person id, a person is created and its id becomes the perspective.
            if (perspectivePersonId == Guid.Empty)
            {
                // The name trait is added only when the preset does not already define it.
                if (!traits.Any(trait => trait.Id == personNameTraitId))
                    traits.Add(new Trait(personNameTraitId, new BuiltInTraitSubject(BuiltInType.Person), DataType.SingleLineText, none));
                perspectivePersonId = Guid.NewGuid();
                changeSets.Add(new CreatePeople([new Person(perspectivePersonId, new Dictionary<Guid, ITraitValue> { [personNameTraitId] = new StringTraitValue(DataType.SingleLineText, personName) })]));
            }
            // The change sets end up ordered as traits, list values, work items, the new person if
            // any, then the import, so each one can refer to those before it.
            changeSets.InsertRange(0, [new CreateTraits(traits), new CreateListValues(preset.ListValues ?? []), new CreateWorkItems(preset.WorkItems ?? [])]);
            changeSets.AddRange(importChangeSets ?? []);
            // Everything goes in one transaction, named "setup".
            await dynamoCore.ApplyTransactionAsync(new DynamoTransaction(changeSets, "setup", perspectivePersonId));
            // The statuses, timing formulas, actions and patterns are stored before their managers start.
            if (preset.Statuses is { Count: > 0 } presetStatuses)
                await dataStore.ApplyStatusChangesAsync(new StatusChanges(presetStatuses, null, null));
            if (preset.TimingFormulas is { Count: > 0 } presetTimingFormulas)
                await dataStore.ApplyTimingFormulaChangesAsync(new TimingFormulaChanges(presetTimingFormulas, null, null, preset.DefaultTimingFormulaIds));
            if (preset.Actions is { Count: > 0 } presetActions)
                await dataStore.ApplyActionChangesAsync(new ActionChanges { CreatedActions = presetActions });
            foreach (var formulaPattern in preset.FormulaPatterns ?? [])
                await dataStore.CreateFormulaPatternAsync(formulaPattern);
            foreach (var actionPattern in preset.ActionPatterns ?? [])
                await dataStore.CreateActionPatternAsync(actionPattern);
            if (preset.DefaultWorkSchedule is { } defaultWorkSchedule)
                await dataStore.SetWorkScheduleAsync(null, defaultWorkSchedule);
            // Lineage starts with a new ancestor for this preset, followed by its own lineage;
            // without a preset none is stored.
            if (presetDocument is not null)
                await dataStore.SetPresetLineageAsync([new PresetAncestor(Guid.NewGuid(), preset.Name), .. preset.BasedOn ?? []]);
            // Each non-null convention id is stored; PersonNameTraitId always is.
            foreach (var (key, value) in new[] { (WorkspaceMetadatumKey.PersonNameTraitId, (Guid?)personNameTraitId), (WorkspaceMetadatumKey.TraitFieldNameTraitId, preset.Conventions?.TraitFieldNameTraitId), (WorkspaceMetadatumKey.TraitFieldDisplayOrderTraitId, preset.Conventions?.TraitFieldDisplayOrderTraitId), (WorkspaceMetadatumKey.TraitSelectionNameTraitId, preset.Conventions?.TraitSelectionNameTraitId), (WorkspaceMetadatumKey.WorkItemNameTraitId, preset.Conventions?.WorkItemNameTraitId) })
                if (value is not null)
                    await dataStore.SetWorkspaceGuidMetadatumAsync(key, value);
            // The views come through the view manager, which has read the workspace by now.
            await viewManager.Initialization;
            // Filled by MergePresetAsync and read by ApplyPresetPerspectiveStateAsync.
            var presetViewIds = new Dictionary<Guid, Guid>();
            await MergePresetAsync(preset, presetViewIds, perspectivePersonId);
            // No status manager is running yet, so status alerting goes straight to the store.
            await ApplyPresetPerspectiveStateAsync(preset, presetViewIds, perspectivePersonId, null);
            // The workspace is set up once it names its person.
            await dataStore.SetWorkspaceGuidMetadatumAsync(WorkspaceMetadatumKey.PerspectivePersonId, perspectivePersonId);
            // StartAsync sets the perspective person, reads the managers and builds the
            // collections.
            await StartAsync(perspectivePersonId);
        }

        /// <summary>
        /// Stores the person's dashboard and makes the local tiles match it, order included.
        /// </summary>
        public async ValueTask SetDashboardTilesAsync(IReadOnlyList<IDashboardTile> tiles)
        {
            ArgumentNullException.ThrowIfNull(tiles);
            // The same lock is used by SetSwitchViewAsync.
            using var scope = await dashboardLock.LockAsync();
            var visibleViewIds = new HashSet<Guid>();
            var visibleStatusIds = new HashSet<Guid>();
            // Other tile types need no alerting.
            foreach (var tile in tiles)
            {
                // Chart tiles alert their view, and status tiles their status.
                if (tile is DashboardChartTile chartTile)
                    visibleViewIds.Add(chartTile.ViewId);
                else if (tile is DashboardStatusTile statusTile)
                    visibleStatusIds.Add(statusTile.StatusId);
            }
            // Each view or status is set alerting once, even if several tiles show it.
            foreach (var viewId in visibleViewIds)
                await dataStore.SetPersonViewAlertingAsync(perspectivePersonId, viewId, true);
            foreach (var statusId in visibleStatusIds)
                await SetStatusAlertingAsync(statusId, true);
            // The finally block brings the local collection in line with the passed tiles even if
            // applying the session throws.
            try
            {
                // If this throws, the local tiles still change in finally and the exception
                // carries on.
                await dataStore.SetPersonDashboardAsync(perspectivePersonId, tiles);
            }
            finally
            {
                // Tiles to add are computed before removals, and each change runs on the UI
                // context.
                var remainingTilesToPin = tiles.Where(tile => !DashboardTiles.Contains(tile)).ToList();
                // Removal goes through a copied list so that the collection can change while it is
                // enumerated.
                foreach (var removedDashboardTile in DashboardTiles.Where(tile => !tiles.Contains(tile)).ToList())
                {
                    await synchronizationContext;
                    dashboardTiles.Remove(removedDashboardTile);
                }
                // New tiles are appended and then moved. Example: local [A, B] and passed [C, A]:
                // B goes, C is added to give [A, C], and index 0 finds C at 1 and moves it to 0,
                // giving [C, A].
                foreach (var tile in remainingTilesToPin)
                {
                    await synchronizationContext;
                    dashboardTiles.Add(tile);
                }
                // The local tiles take the passed order, so a moved tile shows where it was moved to.
                for (var index = 0; index < tiles.Count; index++)
                    if (dashboardTiles.IndexOf(tiles[index]) is var at && at > index)
                        dashboardTiles.Move(at, index);
            }
        }

        public async ValueTask SetDefaultWorkScheduleAsync(WorkSchedule schedule)
        {
            ArgumentNullException.ThrowIfNull(schedule);
            await dataStore.SetWorkScheduleAsync(null, schedule);
        }

        /// <summary>
        /// A null isAlerting is passed on as it is. When the manager reports false, the choice is
        /// written to the store instead.
        /// </summary>
        public async ValueTask SetStatusAlertingAsync(Guid statusId, bool? isAlerting)
        {
            // Without a status manager the person's choice is stored for when there is one.
            if (statusManager is null || !await statusManager.SetPersonStatusAlertingAsync(perspectivePersonId, statusId, isAlerting))
                await dataStore.SetPersonStatusAlertingAsync(perspectivePersonId, statusId, isAlerting);
        }

        /// <summary>
        /// Changes the switch view, then stores the switch view and timing choices in the
        /// background.
        /// </summary>
        public async ValueTask SetSwitchViewAsync(Guid? viewId)
        {
            if (perspectivePersonId == Guid.Empty)
                throw new InvalidOperationException("cannot switch view without a person perspective");
            // Serialized with dashboard changes.
            using var scope = await dashboardLock.LockAsync();
            // Kept to decide later whether the stored choices need rewriting.
            var originalSwitchViewId = SwitchViewId;
            // Among time-slice Select perspectives, the first one matching the requested id stops
            // the loop. A current switch view that belongs to another one is cleared before that.
            foreach (var potentialViewPerspective in viewPerspectives)
            {
                if (viewId != potentialViewPerspective.View.Id)
                {
                    if (SwitchViewId != potentialViewPerspective.View.Id)
                        continue;
                    SwitchViewId = null;
                }
                break;
            }
            // While away or deferred, the new id is not published and choices are not stored.
            if (Away is not null || isAwayDeferred)
                return;
            // The rest runs on the context: the new id is published, and on a real change storage
            // is updated without waiting.
            await synchronizationContext;
            OnPropertyChanging(nameof(SwitchViewId));
            SwitchViewId = viewId;
            OnPropertyChanged(nameof(SwitchViewId));
            // Stored choices are updated only on a real change, and the call is not awaited.
            if (originalSwitchViewId != viewId)
                _ = UpdateTimingFormulaChoicesInStorageAsync();
        }

        /// <summary>
        /// Makes a timing formula the person's choice for its kind and re-observes it.
        /// </summary>
        public async ValueTask SetTimingFormulaAsync(Guid timingFormulaId)
        {
            Trace.TraceInformation($"Tachyon Folio chose timing formula {timingFormulaId}.");
            // A formula the mirror does not have yet is looked for in the manager's latest state.
            if (!folioTimingFormulas.ContainsKey(timingFormulaId) && timingFormulasManager is not null)
                await MirrorTimingFormulasAsync(timingFormulasManager.GetSnapshot().Formulas);
            // The mirror is read on the context.
            await synchronizationContext;
            var timingFormula = folioTimingFormulas.TryGetValue(timingFormulaId, out var folioTimingFormula) ? folioTimingFormula : null;
            // An id unknown to both mirror and manager is ignored without error.
            if (timingFormula is null)
                return;
            // The formula becomes the person's choice for its kind.
            using (timingFormulaChoicesGate.EnterScope())
                timingFormulaChoices[timingFormula.Kind] = timingFormula.Id;
            // Stored so the choice survives the next refresh and the next session.
            await dataStore.SetPersonTimingFormulaAsync(perspectivePersonId, timingFormula.Kind, timingFormula.Id);
            await RefreshTimingAsync();
        }

        (BuiltInType BuiltInType, Guid SubjectId, Guid AssignmentId) FindTimingSubject(IEntityScope scope, Guid entityId)
        {
            // A scope that is not a built-in scope gives null and falls to the exception.
            switch ((scope as BuiltInEntityScope)?.BuiltInType)
            {
                // A work item is timed on the person's assignment to it, made when there is none.
                case BuiltInType.WorkItem:
                    // Example: with no assignment to the work item, a fresh id comes back, and the
                    // caller's transaction is expected to create it.
                    return (BuiltInType.WorkItem, entityId, dynamoCore.GetAssignmentIds(perspectivePersonId, entityId).FirstOrDefault() is { } assignmentId && assignmentId != Guid.Empty ? assignmentId : Guid.NewGuid());
                case BuiltInType.Assignment:
                    // An assignment is both the subject and the assignment.
                    return (BuiltInType.Assignment, entityId, entityId);
                // For a time slice, timing goes on with its assignment.
                case BuiltInType.TimeSlice when dynamoCore.TryGetTimeSlice(entityId)?.Assignment is { } assignment:
                    // A time slice with no assignment falls to the exception.
                    return (BuiltInType.Assignment, assignment.Id, assignment.Id);
                default:
                    throw new ArgumentException("only work items, assignments and time slices can be timed", nameof(scope));
            }
        }

        /// <summary>
        /// Sets the person's value for a view parameter and refreshes timing whatever the outcome.
        /// </summary>
        public async ValueTask<bool> SetUserViewParameterValueAsync(IViewParameter viewParameter, IViewEntryValue value)
        {
            ArgumentNullException.ThrowIfNull(viewParameter);
            ArgumentNullException.ThrowIfNull(value);
            // The id is read before moving to the context.
            var viewParameterId = viewParameter.Id;
            await synchronizationContext;
            try
            {
                // The value is the perspective person's for the parameter's view.
                if (!await viewManager.SetUserViewParameterValueAsync(viewParameter.View.Id, perspectivePersonId, viewParameterId, value))
                    return false;
            }
            finally
            {
                // The refresh in finally runs on every exit, including after the refresh on the
                // early-return path.
                await RefreshAsync();
            }
            // Reached only when the view manager accepted the value.
            return true;
        }

        /// <summary>
        /// A view the session has no perspective on gets its choice stored directly.
        /// </summary>
        public async ValueTask SetViewAlertingAsync(Guid viewId, bool? isAlerting)
        {
            // The person's perspective on the view alerts; without one the choice is stored.
            if (viewPerspectives.FirstOrDefault(viewPerspective => viewPerspective.View.Id == viewId) is { } alertingViewPerspective)
                await alertingViewPerspective.SetAlertingAsync(isAlerting);
            else
                await dataStore.SetPersonViewAlertingAsync(perspectivePersonId, viewId, isAlerting);
        }

        /// <summary>
        /// Without a person id, the schedule belongs to the perspective person.
        /// </summary>
        public async ValueTask SetWorkScheduleAsync(WorkSchedule schedule, Guid? personId = null)
        {
            ArgumentNullException.ThrowIfNull(schedule);
            // Without a person id, the schedule of the perspective person is set.
            await dataStore.SetWorkScheduleAsync(personId ?? perspectivePersonId, schedule);
        }

        /// <summary>
        /// Each editor is made by a factory from the scope and is returned only after its
        /// initialization finishes.
        /// </summary>
        public async ValueTask<IEntityEditor> StartCreatingEntityAsync(IEntityScope scope, IReadOnlyDictionary<IntrinsicValue, object?>? defaults = null)
        {
            ArgumentNullException.ThrowIfNull(scope);
            // An empty id list means a new entity; defaults may be null.
            var creator = lifetimeScope.Resolve<Func<EntityEditorOptions, IEntityEditor>>()(new() { Scope = scope, EntityIds = [], Defaults = defaults, FieldNameTraitId = fieldNameTraitId, FieldDisplayOrderTraitId = fieldDisplayOrderTraitId });
            await creator.Initialization;
            return creator;
        }

        /// <summary>
        /// The editor starts blank for the given scope.
        /// </summary>
        public async ValueTask<IViewEditor> StartCreatingViewAsync(IEntityScope scope)
        {
            ArgumentNullException.ThrowIfNull(scope);
            var creator = lifetimeScope.Resolve<Func<ViewEditorOptions, IViewEditor>>()(new() { Scope = scope });
            await creator.Initialization;
            return creator;
        }

        /// <summary>
        /// The detector works on the person's schedule as resolved by GetWorkScheduleAsync.
        /// </summary>
        public async ValueTask<IGapDetector> StartDetectingGapsAsync(Guid? personId = null)
        {
            var schedule = await GetWorkScheduleAsync(personId ?? perspectivePersonId);
            return lifetimeScope.Resolve<Func<GapDetectorOptions, IGapDetector>>()(new() { Schedule = schedule, PersonId = personId ?? perspectivePersonId });
        }

        /// <summary>
        /// The editor starts from a copy of the given view.
        /// </summary>
        public async ValueTask<IViewEditor> StartDuplicatingViewAsync(Guid viewId)
        {
            var creator = lifetimeScope.Resolve<Func<ViewEditorOptions, IViewEditor>>()(new() { DuplicateViewId = viewId });
            await creator.Initialization;
            return creator;
        }

        /// <summary>
        /// Throws without an action manager.
        /// </summary>
        public async ValueTask<IActionsEditor> StartEditingActionsAsync()
        {
            var editor = lifetimeScope.Resolve<Func<ActionsEditorOptions, IActionsEditor>>()(new() { ActionManager = actionManager ?? throw new InvalidOperationException("actions are not available") });
            await editor.Initialization;
            return editor;
        }

        /// <summary>
        /// Throws without a status manager.
        /// </summary>
        public async ValueTask<IStatusesEditor> StartEditingStatusesAsync()
        {
            var editor = lifetimeScope.Resolve<Func<StatusesEditorOptions, IStatusesEditor>>()(new() { StatusManager = statusManager ?? throw new InvalidOperationException("statuses are not available") });
            await editor.Initialization;
            return editor;
        }

        /// <summary>
        /// Edits around one time slice.
        /// </summary>
        public ValueTask<ITimeframeEditor> StartEditingTimeframeAsync(Guid timeSliceId) =>
            StartEditingTimeframeAsync(new TimeframeEditorOptions { TimeSliceId = timeSliceId });

        /// <summary>
        /// Edits a person's time over a range.
        /// </summary>
        public ValueTask<ITimeframeEditor> StartEditingTimeframeAsync(Guid personId, DateTimeOffsetRange range) =>
            StartEditingTimeframeAsync(new TimeframeEditorOptions { PersonId = personId, Range = range });

        /// <summary>
        /// Shared by the overloads and StartResolvingAwayAsync.
        /// </summary>
        async ValueTask<ITimeframeEditor> StartEditingTimeframeAsync(TimeframeEditorOptions options)
        {
            var editor = lifetimeScope.Resolve<Func<TimeframeEditorOptions, ITimeframeEditor>>()(options);
            await editor.Initialization;
            return editor;
        }

        /// <summary>
        /// The editor applies changes through ApplyTimingFormulaChangesAsync, so the person's
        /// defaults and the refresh follow.
        /// </summary>
        public async ValueTask<ITimingFormulasEditor> StartEditingTimingFormulasAsync()
        {
            // Throws without a timing formula manager.
            var editor = lifetimeScope.Resolve<Func<TimingFormulasEditorOptions, ITimingFormulasEditor>>()(new() { ApplyChangesAsync = ApplyTimingFormulaChangesAsync, TimingFormulas = timingFormulasManager ?? throw new InvalidOperationException("timing formulas are not available") });
            await editor.Initialization;
            return editor;
        }

        /// <summary>
        /// The list is checked for null but not for length.
        /// </summary>
        public async ValueTask<IMergeEditor> StartMergingTimeSlicesAsync(IReadOnlyList<Guid> timeSliceIds)
        {
            ArgumentNullException.ThrowIfNull(timeSliceIds);
            var merger = lifetimeScope.Resolve<Func<MergeEditorOptions, IMergeEditor>>()(new() { TimeSliceIds = timeSliceIds });
            await merger.Initialization;
            return merger;
        }

        /// <summary>
        /// Edits the given entities together.
        /// </summary>
        public async ValueTask<IEntityEditor> StartModifyingEntitiesAsync(IEntityScope scope, IReadOnlyList<Guid> entityIds)
        {
            ArgumentNullException.ThrowIfNull(scope);
            var modifier = lifetimeScope.Resolve<Func<EntityEditorOptions, IEntityEditor>>()(new() { Scope = scope, EntityIds = entityIds, FieldNameTraitId = fieldNameTraitId, FieldDisplayOrderTraitId = fieldDisplayOrderTraitId });
            await modifier.Initialization;
            return modifier;
        }

        /// <summary>
        /// The editor starts from the existing view.
        /// </summary>
        public async ValueTask<IViewEditor> StartModifyingViewAsync(Guid viewId)
        {
            var modifier = lifetimeScope.Resolve<Func<ViewEditorOptions, IViewEditor>>()(new() { ViewId = viewId });
            await modifier.Initialization;
            return modifier;
        }

        /// <summary>
        /// Gives an editor over the same period ResolveAwayAsync would use.
        /// </summary>
        public async ValueTask<ITimeframeEditor> StartResolvingAwayAsync()
        {
            var awayToResolve = Away ?? throw new InvalidOperationException("not away");
            return await StartEditingTimeframeAsync(new TimeframeEditorOptions { Away = awayToResolve, PersonId = perspectivePersonId, Range = new DateTimeOffsetRange(awayToResolve.Left, AwayReturned ?? lifetimeScope.Resolve<IClock>().Now) });
        }

        /// <summary>
        /// Call after the session starts; it may turn the time the workspace was closed into an
        /// away.
        /// </summary>
        public async ValueTask StartSessionAsync()
        {
            // Timing resumed from before the workspace was closed: when that is asked about, the time since the timing's
            // end kept from then is an away, left at that end and returned from now, as away detection reports one.
            if (TimingTimeSliceId is not null && lifetimeScope.ResolveOptional<IAwaySettings>() is { AwayAsksAfterWorkspaceClosed: true } settings && settings.AwayReasons.Contains(AwayReason.WorkspaceClosed)
                && await dataStore.GetTimingEndAtInitializationAsync(perspectivePersonId) is { } closedAt && lifetimeScope.Resolve<IClock>().Now is var now && now - closedAt > settings.AwayMinimumLength)
            {
                // Example: timing ended at 17:00 and it is now 08:00 the next day with a 5-minute
                // minimum, so 17:00 is the away's start and now its return.
                await LeaveAsync(closedAt, AwayReason.WorkspaceClosed);
                await ReturnAsync(now);
            }
        }

        /// <summary>
        /// Starts timing a subject on a new time slice; the session must be running.
        /// </summary>
        public async ValueTask StartTimingAsync(IEntityScope scope, Guid entityId, string? reason = null)
        {
            ArgumentNullException.ThrowIfNull(scope);
            if (perspectivePersonId == Guid.Empty)
                throw new InvalidOperationException("session is not running");
            // Timing starts on a new time slice of the subject's assignment.
            var (builtInType, subjectId, assignmentId) = FindTimingSubject(scope, entityId);
            // The new slice's id is made here; FindTimingSubject may also have made a new
            // assignment id.
            await dynamoCore.ApplyTransactionAsync(new DynamoTransaction([new StartTiming(perspectivePersonId, builtInType, subjectId, Guid.NewGuid(), assignmentId)], reason ?? "start timing", perspectivePersonId));
            await RefreshAsync();
        }

        /// <summary>
        /// Stops the person's timing; unlike start and change, it does not check for a running
        /// session.
        /// </summary>
        public async ValueTask StopTimingAsync(string? reason = null)
        {
            await dynamoCore.ApplyTransactionAsync(new DynamoTransaction([new StopTiming(perspectivePersonId)], reason ?? "stop timing", perspectivePersonId));
            // The property setter raises no notification.
            TimingResumedFrom = null;
            await RefreshAsync();
        }

        /// <summary>
        /// Ends the session's observations and the alerts, and releases the waiters; the store and
        /// graph stay open.
        /// </summary>
        public async ValueTask TerminateAsync()
        {
            // The UI context is awaited only when the current thread does not hold the away gate.
            if (!awayGate.IsHeldByCurrentThread)
                await synchronizationContext;
            // Away is cleared with notifications, and then the backing field as well.
            OnPropertyChanging(nameof(Away));
            Away = null;
            OnPropertyChanged(nameof(Away));
            away = null;
            // The session's observations and managers end with it; the workspace's store and graph
            // belong to its scope.
            timingLabelFormula.Observation = timingReadoutFormula.Observation = null;
            // The subscriptions are disposed, so actions and statuses stop updating.
            actionsObservation?.Dispose();
            personStatusesObservation?.Dispose();
            personStatuses?.Dispose();
            // The query is discarded only if StartAsync created it.
            if (viewPerspectivesQuery is not null)
                await viewPerspectivesQuery.DiscardAsync();
            if (listValueTraitConventions is not null)
                await listValueTraitConventions.TerminateAsync();
            // The alerts object stops after the observations are gone.
            alerts.Terminate();
            sessionEnded.Set();
        }

        /// <summary>
        /// Unsubscribes from events and completes all three queues, which ends the consumer loops
        /// once they drain.
        /// </summary>
        protected override bool Dispose(bool disposing)
        {
            if (disposing)
            {
                dataStore.Faulted -= DataStoreFaulted;
                dynamoCore.PersonTimingSliceChanged -= PersonTimingSliceChanged;
                dynamoCore.EntityDeleted -= EntityDeleted;
                if (timingFormulasManager is not null)
                    timingFormulasManager.Changed -= TimingFormulasManagerChanged;
                // CompleteAdding makes OutputAvailableAsync return false once the queue is empty,
                // which stops each loop.
                timingChangesQueue.CompleteAdding();
                viewPerspectivesQueryChangesQueue.CompleteAdding();
                formulaPatternDeletionsQueue.CompleteAdding();
                timingLabelFormula.Observation = timingReadoutFormula.Observation = null;
                listValueTraitConventions?.Dispose();
                // Waiters are released even when the session never ended otherwise.
                sessionEnded.Set();
            }
            return true;
        }

        /// <summary>
        /// Completes once any of EndSessionAsync, TerminateAsync, Dispose or a store fault sets the
        /// event.
        /// </summary>
        public Task WaitForSessionEndedAsync() => sessionEnded.WaitAsync();

        /// <summary>
        /// Re-applies the person's current statuses so that the alerts and Statuses follow the
        /// timing.
        /// </summary>
        async Task ChangeStatusesForWorkspaceAsync(Guid? workItemId)
        {
            // The person's statuses are read again, so they follow the timing that changed.
            if (personStatuses is not null)
                SetupStatuses(personStatuses.Statuses);
            await synchronizationContext;
        }

        /// <summary>
        /// Runs on the thread that raises the store's event, and records the fault before telling
        /// handlers.
        /// </summary>
        void DataStoreFaulted(object? sender, DataStoreFaultedEventArgs e)
        {
            // The session ends with the store's fault.
            endingFault = e.Exception;
            // Handlers are told that the workspace could not be written, along with the exception.
            faulted?.Invoke(this, new ClientSessionFaultedEventArgs { Description = "the workspace could not be written", Exception = e.Exception });
            sessionEnded.Set();
        }

        /// <summary>
        /// Each deleted entity becomes its own queue element.
        /// </summary>
        void EntityDeleted(object? sender, DynamoCoreEntityEventArgs e) =>
            formulaPatternDeletionsQueue.Enqueue(new FormulaPatternDeletions { Entities = [e.Entity] });

        /// <summary>
        /// Replaces the session's action patterns with the store's, and returns whether an action
        /// manager is there to observe actions.
        /// </summary>
        async Task<bool> LoadActionPatternsAsync()
        {
            using (await actionPatternsLock.LockAsync())
            {
                // The store's async sequence is read in full before the list changes.
                var loaded = await dataStore.GetActionPatternsAsync().ToListAsync();
                await synchronizationContext;
                actionPatterns.Clear();
                actionPatterns.AddRange(loaded);
                ((ActionPatterns)lifetimeScope.Resolve<IActionPatterns>()).WorkspacePatterns = loaded;
            }
            // Actions are observed only when there is an action manager.
            return actionManager is not null;
        }

        /// <summary>
        /// Clears the local formula patterns and returns the store's list; the caller adds them one
        /// by one.
        /// </summary>
        async Task<IReadOnlyList<FormulaPattern>> LoadFormulaPatternsAsync()
        {
            using (await formulaPatternsLock.LockAsync())
            {
                await synchronizationContext;
                formulaPatterns.Clear();
                return await dataStore.GetFormulaPatternsAsync().ToListAsync();
            }
        }

        /// <summary>
        /// Queues the new timing ids and starts a refresh; other people's changes are ignored.
        /// </summary>
        void PersonTimingSliceChanged(object? sender, DynamoCorePersonEventArgs e)
        {
            if (e.Person.Id != perspectivePersonId || perspectivePersonId == Guid.Empty)
                return;
            // Each id is null when the person is timing nothing.
            timingChangesQueue.Enqueue(new TimingChange { TimeSliceId = e.Person.TimedSlice?.Id, AssignmentId = e.Person.TimedSlice?.Assignment.Id, WorkItemId = e.Person.TimedSlice?.Assignment.WorkItem.Id });
            _ = RefreshAsync();
        }

        /// <summary>
        /// Reads the timing ids from the person's timed slice, and the away from the person, then
        /// refreshes the timing label and readout.
        /// </summary>
        async Task RefreshAsync()
        {
            // Both the timed slice and the stored away are read before moving to the context.
            var timedSlice = perspectivePersonId == Guid.Empty ? null : dynamoCore.TryGetPerson(perspectivePersonId)?.TimedSlice;
            var storedAway = perspectivePersonId == Guid.Empty ? null : dynamoCore.TryGetPerson(perspectivePersonId)?.Away;
            await synchronizationContext;
            // A property is set and announced only when the new value differs.
            void Publish<T>(string propertyName, T value, T current, Action<T> set)
            {
                if (EqualityComparer<T>.Default.Equals(value, current))
                    return;
                OnPropertyChanging(propertyName);
                set(value);
                OnPropertyChanged(propertyName);
            }
            // Example: timing stops, so the three ids go from set to null and each raises its own
            // pair of notifications.
            Publish(nameof(TimingTimeSliceId), timedSlice?.Id, TimingTimeSliceId, value => TimingTimeSliceId = value);
            Publish(nameof(TimingAssignmentId), timedSlice?.Assignment.Id, TimingAssignmentId, value => TimingAssignmentId = value);
            Publish(nameof(TimingWorkItemId), timedSlice?.Assignment.WorkItem.Id, TimingWorkItemId, value => TimingWorkItemId = value);
            // A person still away when the session starts is away in it.
            if (Away is null && storedAway is { Reason: not AwayReason.None })
                Publish(nameof(Away), storedAway, Away, value => Away = value);
            // Re-observing happens after the ids are published.
            await RefreshTimingAsync();
        }

        /// <summary>
        /// Observes the chosen label and readout formulas on the work item being timed.
        /// </summary>
        async Task RefreshTimingAsync()
        {
            // One refresh at a time, so one that read no timed slice cannot clear what a later one observed.
            using var refreshing = await timingRefreshLock.LockAsync();
            // The whole rebuild runs on the context with the refresh lock held.
            await synchronizationContext;
            // The timed slice is read again, because it may have changed while the lock was
            // awaited.
            var timedSlice = perspectivePersonId == Guid.Empty ? null : dynamoCore.TryGetPerson(perspectivePersonId)?.TimedSlice;
            // The label is handled first, then the readout, and each is cleared or rebuilt on its
            // own.
            foreach (var (kind, timingFormula) in new[] { (TimingFormulaKind.Label, timingLabelFormula), (TimingFormulaKind.Readout, timingReadoutFormula) })
            {
                Guid? formulaId;
                // A choice counts only when the mirror has that formula; otherwise the kind has no
                // formula.
                using (timingFormulaChoicesGate.EnterScope())
                    formulaId = timingFormulaChoices.TryGetValue(kind, out var choiceId) && folioTimingFormulas.ContainsKey(choiceId) ? choiceId : null;
                var formula = formulaId is Guid id ? folioTimingFormulas[id].Formula : null;
                // Nothing timed, or no formula chosen, clears the slot, and the observation is
                // disposed.
                if (timedSlice is null || formula is null)
                {
                    timingFormula.Observation = null;
                    timingFormula.Formula = null;
                    timingFormula.Subject = null;
                }
                // The formulas are about the work item being timed; an observation cleared by a timing change is made again.
                else if (timingFormula.Observation is null || !ReferenceEquals(timingFormula.Formula, formula) || !Equals(timingFormula.Subject, timedSlice.Assignment.WorkItem))
                {
                    // The stored formula is made into a runtime form and then built into an
                    // expression to observe.
                    timingFormula.RuntimeFormula = lifetimeScope.Resolve<IRuntimeFormulaTranscoder>().Materialize(formula);
                    // The expression is observed on the work item being timed.
                    var observation = expressionObserver.Observe(timingFormula.RuntimeFormula.BuildExpression(timingFormulaOptions), timedSlice.Assignment.WorkItem);
                    // Every value change queues this slot, so the queue loop publishes it in
                    // order.
                    observation.PropertyChanged += (_, _) => timingChangesQueue.Enqueue(timingFormula);
                    // Setting the observation disposes the one before.
                    timingFormula.Observation = observation;
                    timingFormula.Formula = formula;
                    timingFormula.Subject = timedSlice.Assignment.WorkItem;
                }
                // The chosen id is published even when no observation was made.
                if (kind is TimingFormulaKind.Label && formulaId != TimingLabelFormulaId)
                {
                    OnPropertyChanging(nameof(TimingLabelFormulaId));
                    TimingLabelFormulaId = formulaId;
                    OnPropertyChanged(nameof(TimingLabelFormulaId));
                }
                else if (kind is TimingFormulaKind.Readout && formulaId != TimingReadoutFormulaId)
                {
                    OnPropertyChanging(nameof(TimingReadoutFormulaId));
                    TimingReadoutFormulaId = formulaId;
                    OnPropertyChanged(nameof(TimingReadoutFormulaId));
                }
            }
            // The current values are published at once, once both observations are in place (the
            // queue publishes only then); later ones come through the queue.
            timingChangesQueue.Enqueue(timingLabelFormula);
            timingChangesQueue.Enqueue(timingReadoutFormula);
        }

        /// <summary>
        /// Removes the given perspectives on the context; any that are absent are skipped.
        /// </summary>
        async Task RemoveViewPerspectivesAsync(IReadOnlyList<IViewPerspective> stalePerspectives)
        {
            await synchronizationContext;
            foreach (var stalePerspective in stalePerspectives)
                viewPerspectives.Remove(stalePerspective);
        }

        /// <summary>
        /// Called by the action manager's observation; the list is replaced on the context through
        /// Post, which does not wait.
        /// </summary>
        void SetupActions(IReadOnlyList<IAction> observedActions) =>
            synchronizationContext.Post(_ =>
            {
                actions.Clear();
                actions.AddRange(observedActions);
            }, null);

        /// <summary>
        /// Alerts take the new statuses at once, and the collection follows later on the context.
        /// </summary>
        void SetupStatuses(IReadOnlyList<IPersonStatus> observed)
        {
            observedPersonStatuses = observed;
            alerts.TrackStatuses(observed);
            synchronizationContext.Post(_ =>
            {
                statuses.Clear();
                statuses.AddRange(observed);
            }, null);
        }

        /// <summary>
        /// Brings the session's view perspectives in line with the person's perspectives query.
        /// </summary>
        async Task SetupWorkspaceViewPerspectivesAsync(int? expectedViewPerspectiveCount, IReadOnlyDictionary<IEntityScope, IViewPerspective>? selectionPerspectives = null)
        {
            // The snapshot comes from the session's current query, not from the element that
            // triggered this.
            var snapshot = viewPerspectivesQuery?.Snapshot ?? [];
            await synchronizationContext;
            // Only new perspectives are added; the caller removed stale ones.
            foreach (var viewPerspective in snapshot.Except(viewPerspectives).ToList())
                viewPerspectives.Add(viewPerspective);
            // The alerts follow the person's perspectives, and label entities from the selections
            // (those the session has now).
            selectionPerspectives = await GetSelectionPerspectivesAsync();
            // The selection perspectives are read again here after the additions, so new selection
            // views label entities.
            alerts.SetSelectionPerspectives(selectionPerspectives.Where(pair => pair.Value is IFolioViewPerspective).ToDictionary(pair => pair.Key, pair => (IFolioViewPerspective)pair.Value));
            alerts.TrackPerspectives(viewPerspectives.OfType<IFolioViewPerspective>());
            // A count mismatch is only traced, and the perspectives stay as built.
            if (expectedViewPerspectiveCount is int count && count != snapshot.Count)
                Trace.TraceWarning($"Tachyon Folio expected {count} view perspectives and has {snapshot.Count}.");
        }

        /// <summary>
        /// May be raised on any thread; the refresh runs on the timing loop.
        /// </summary>
        void TimingFormulasManagerChanged(object? sender, EventArgs e) =>
            timingChangesQueue.Enqueue(new TimingFormulasRefresh());

        /// <summary>
        /// A formula's evaluation as a view entry value.
        /// </summary>
        static IViewEntryValue ToViewEntryValue((Exception? Fault, object Result) evaluation) => evaluation switch
        {
            ({ } fault, _) => new ViewEntryFaultValue(fault.Message),
            (_, null) => ViewEntryNullValue.Instance,
            (_, string text) => new ViewEntryStringValue(text),
            (_, bool boolean) => new ViewEntryBooleanValue(boolean),
            (_, long integer) => new ViewEntryLongValue(integer),
            (_, int integer) => new ViewEntryLongValue(integer),
            (_, double number) => new ViewEntryDoubleValue(number),
            (_, decimal number) => new ViewEntryDecimalValue(number),
            (_, DateTimeOffset moment) => new ViewEntryDateTimeValue(moment),
            (_, DateTimeOffsetRange range) => new ViewEntryDateTimeRangeValue(range),
            (_, TimeSpan duration) => new ViewEntryTimeSpanValue(duration),
            (_, Guid id) => new ViewEntryGuidValue(id),
            (_, DataType dataType) => new ViewEntryDataTypeValue(dataType),
            (_, IDynamoEntity entity) => new ViewEntryEntityValue(entity.Id, entity.ToString() ?? string.Empty),
            (_, var other) => new ViewEntryStringValue(other.ToString() ?? string.Empty)
        };

        /// <summary>
        /// Writes the switch view and every timing choice to the store.
        /// </summary>
        async Task UpdateTimingFormulaChoicesInStorageAsync()
        {
            // The person's switch view and timing formula choices are stored.
            await dataStore.SetPersonSwitchViewAsync(perspectivePersonId, switchViewId);
            KeyValuePair<TimingFormulaKind, Guid>[] choices;
            // The choices are copied under the gate so the store calls run without it.
            using (timingFormulaChoicesGate.EnterScope())
                choices = [.. timingFormulaChoices];
            foreach (var (kind, timingFormulaId) in choices)
                await dataStore.SetPersonTimingFormulaAsync(perspectivePersonId, kind, timingFormulaId);
        }

        /// <summary>
        /// One queue element for the deletions loop.
        /// </summary>
        sealed record FormulaPatternDeletions
        {
            public required IReadOnlyList<IDynamoEntity> Entities { get; init; }
            /// <summary>
            /// Completed by the loop once both repairs have finished.
            /// </summary>
            public TaskCompletionSource Enlistment { get; init; } = new();
        }

        /// <summary>
        /// The person's timing after a change; all three ids are null when nothing is timed.
        /// </summary>
        sealed record TimingChange
        {
            public Guid? TimeSliceId { get; init; }
            public Guid? AssignmentId { get; init; }
            public Guid? WorkItemId { get; init; }
        }

        /// <summary>
        /// Completed once the refresh has rebuilt TimingFormulas.
        /// </summary>
        sealed record TimingFormulasRefresh
        {
            public TaskCompletionSource Completion { get; init; } = new();
        }

        /// <summary>
        /// One timing slot (label or readout): its formula, the observation of it on a work item,
        /// and the setter of the property it feeds.
        /// </summary>
        sealed class TimingFormula
        {
            IFormulaNode? formula;
            IObservableExpression<IDynamoEntity, object>? observation;

            /// <summary>
            /// The setter writes TimingLabel or TimingReadout.
            /// </summary>
            public TimingFormula(Action<IViewEntryValue> setValue) => SetValue = setValue;

            public IFormulaNode? Formula
            {
                get => formula;
                set => formula = value;
            }

            /// <summary>
            /// Setting another observation disposes the one before.
            /// </summary>
            public IObservableExpression<IDynamoEntity, object>? Observation
            {
                get => observation;
                set
                {
                    // Assigning the same instance again does not dispose it.
                    if (!ReferenceEquals(observation, value))
                        observation?.Dispose();
                    observation = value;
                }
            }
            /// <summary>
            /// The materialized formula the observation was built from.
            /// </summary>
            public IRuntimeFormulaNode? RuntimeFormula { get; set; }
            public Action<IViewEntryValue> SetValue { get; }
            /// <summary>
            /// The work item observed; RefreshTimingAsync rebuilds when it changes.
            /// </summary>
            public IDynamoEntity? Subject { get; set; }
            /// <summary>
            /// Null without an observation. Otherwise a fault wins over any result, and a result of
            /// int 5 becomes a long view value of 5.
            /// </summary>
            public IViewEntryValue? Value => observation is null ? null : ToViewEntryValue(observation.Evaluation);
        }
    }
}
