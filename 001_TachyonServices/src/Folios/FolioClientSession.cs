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

        event EventHandler<ClientSessionAlertedEventArgs>? alerted;
        event EventHandler<ClientSessionFaultedEventArgs>? faulted;

        readonly FolioClientSessionAlerts alerts;
        PersonAway? away;
        readonly System.Threading.Lock awayGate = new();
        TimeSpan awayMinimumLength = TimeSpan.FromMinutes(5);
        IActionManager? actionManager;
        readonly ObservableRangeCollection<ActionPattern> actionPatterns = [];
        readonly AsyncLock actionPatternsLock = new();
        readonly ObservableRangeCollection<IAction> actions = [];
        IDisposable? actionsObservation;
        DateTimeOffset? awayReturned;
        long awayVersion;
        readonly AsyncLock dashboardLock = new();
        readonly ObservableRangeCollection<IDashboardTile> dashboardTiles = [];
        readonly IDataStore dataStore;
        readonly IDynamoCore dynamoCore;
        Exception? endingFault = null;
        readonly IExpressionObserver expressionObserver;
        Guid? fieldDisplayOrderTraitId;
        Guid? fieldNameTraitId;
        readonly Dictionary<Guid, FolioTimingFormula> folioTimingFormulas = [];
        List<IDynamoEntity>? formulaPatternDeletedEntities;
        TaskCompletionSource? formulaPatternDeletionsEnlistment;
        readonly AsyncProducerConsumerQueue<FormulaPatternDeletions> formulaPatternDeletionsQueue = new();
        readonly AsyncManualResetEvent formulaPatternDeletionsQueueComplete = new();
        readonly ObservableRangeCollection<FormulaPattern> formulaPatterns = [];
        readonly AsyncLock formulaPatternsLock = new();
        bool isAwayDeferred;
        bool isAwayReportPending;
        bool isTimingFormulasManagerOwned;
        readonly ILifetimeScope lifetimeScope;
        IListValueTraitConventions? listValueTraitConventions;
        IReadOnlyList<IPersonStatus>? observedPersonStatuses;
        Guid perspectivePersonId;
        IPersonStatuses? personStatuses;
        IDisposable? personStatusesObservation;
        readonly AsyncManualResetEvent sessionEnded = new();
        IStatusManager? statusManager;
        readonly ObservableRangeCollection<IPersonStatus> statuses = [];
        Guid? switchViewId;
        readonly SynchronizationContext synchronizationContext;
        readonly AsyncProducerConsumerQueue<object> timingChangesQueue = new();
        readonly AsyncManualResetEvent timingChangesQueueComplete = new();
        Guid? timingAssignmentId;
        readonly Dictionary<TimingFormulaKind, Guid> timingFormulaChoices = [];
        readonly System.Threading.Lock timingFormulaChoicesGate = new();
        FormulaExpressionBuildingOptions timingFormulaOptions = new();
        readonly ObservableRangeCollection<ITimingFormula> timingFormulas = [];
        ITimingFormulaManager? timingFormulasManager;
        Guid? timingFormulasTimeSliceId;
        IViewEntryValue? timingLabel;
        /// <summary>
        /// The label formula copies the entry's string value into Text, and the readout formula
        /// below copies it into FormattedText. Non-string values become null.
        /// </summary>
        readonly TimingFormula timingLabelFormula = new(value => ((FolioViewEntryValue)value).Text = ((FolioViewEntryValue)value).Value as string);
        Guid? timingLabelFormulaId;
        Guid timingPersonId;
        IViewEntryValue? timingReadout;
        readonly TimingFormula timingReadoutFormula = new(value => ((FolioViewEntryValue)value).FormattedText = ((FolioViewEntryValue)value).Value as string);
        Guid? timingReadoutFormulaId;
        DateTimeOffset? timingResumedFrom;
        Guid? timingTimeSliceId;
        Guid? timingWorkItemId;
        readonly IViewManager viewManager;
        readonly ObservableRangeCollection<IViewPerspective> viewPerspectives = [];
        IObservableCollectionQuery<IViewPerspective>? viewPerspectivesQuery;
        readonly AsyncProducerConsumerQueue<object> viewPerspectivesQueryChangesQueue = new();
        readonly AsyncManualResetEvent viewPerspectivesQueryChangesQueueComplete = new();

        public event EventHandler<ClientSessionAlertedEventArgs> Alerted
        {
            add => alerted += value;
            remove => alerted -= value;
        }

        public event EventHandler<ClientSessionFaultedEventArgs> Faulted
        {
            add => faulted += value;
            remove => faulted -= value;
        }

        public ReadOnlyObservableRangeCollection<ActionPattern> ActionPatterns { get; }
        public ReadOnlyObservableRangeCollection<IAction> Actions { get; }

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

        public DateTimeOffset? AwayReturned
        {
            get => awayReturned;
            private set => awayReturned = value;
        }

        public bool CanCreatePresets { get; }
        public bool CanManageActions { get; }
        public bool CanManageFormulaPatterns { get; }
        public bool CanManageStatuses { get; }
        public bool CanManageTimingFormulas { get; }
        public bool CanSaveCopyAsFolio { get; }
        public ReadOnlyObservableRangeCollection<IDashboardTile> DashboardTiles { get; }
        public Exception? EndingFault => endingFault;
        public ReadOnlyObservableRangeCollection<FormulaPattern> FormulaPatterns { get; }
        public bool IsAwayReportPending
        {
            get => isAwayReportPending;
            set
            {
                if (isAwayReportPending != value)
                {
                    OnPropertyChanging();
                    isAwayReportPending = value;
                    OnPropertyChanged();
                }
            }
        }

        public Guid PerspectivePersonId
        {
            get => perspectivePersonId;
            private set => perspectivePersonId = value;
        }

        public ReadOnlyObservableRangeCollection<IPersonStatus> Statuses { get; }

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

        public Guid? TraitFieldDisplayOrderTraitId => fieldDisplayOrderTraitId;

        public Guid? TraitFieldNameTraitId => fieldNameTraitId;

        public ReadOnlyObservableRangeCollection<IViewPerspective> ViewPerspectives { get; }

        async Task ApplyPresetPerspectiveStateAsync(PresetDocument preset, IReadOnlyDictionary<Guid, Guid> presetViewIds, Guid personId, IStatusManager setupStatusManager, IEnumerable<IViewPerspective> viewPerspectives)
        {
            // A switch view is kept only when the preset requires one. The preset id must be in
            // presetViewIds, or the indexer throws.
            switchViewId = preset.RequireSwitch ? (preset.SwitchViewId is Guid presetSwitchViewId ? presetViewIds[presetSwitchViewId] : null) : null;
            // Timing ids are taken from the preset only when it carries timing data. Otherwise
            // they are cleared.
            timingAssignmentId = preset.Timing is not null ? preset.TimingAssignmentId : null;
            timingTimeSliceId = preset.Timing is not null ? preset.TimingTimeSliceId : null;
            timingWorkItemId = preset.Timing is not null ? preset.TimingWorkItemId : null;
            foreach (var statusPatch in preset.Statuses ?? [])
            {
                // Status patches whose id was not mapped resolve to an empty Guid and are skipped.
                var storeStatusId = presetViewIds.TryGetValue(statusPatch.Id, out var mappedStatusId) ? mappedStatusId : default;
                if (storeStatusId == Guid.Empty)
                    continue;
                await setupStatusManager.SetAlertingAsync(storeStatusId, statusPatch.IsAlerting);
            }
            foreach (var viewPerspective in viewPerspectives)
                await viewPerspective.View.SetAlertingAsync(viewPerspective.Alerting is Tachyon.Data.ViewPerspectiveAlerting.Alert, default);
            var perspectiveId = preset.PerspectiveId;
            foreach (var entry in preset.Values ?? [])
            {
                var storeViewId = presetViewIds[entry.ViewId];
                // Intrinsic values target a different view's Select (row scope) or Status
                // perspective. Cell scope targets the view's SelectAll perspective. Anything else
                // targets the view itself.
                var perspective = entry.ExplicitEntity is Tachyon.Data.IntrinsicValue
                    ? this.viewPerspectives.FirstOrDefault(viewPerspective => viewPerspective.ViewId != storeViewId && viewPerspective.View.BuiltInType == (entry.Scope is Tachyon.Data.PresetValueScope.Row ? Tachyon.Data.BuiltInType.Select : Tachyon.Data.BuiltInType.Status))
                    : entry.Scope is Tachyon.Data.PresetValueScope.Cell
                        ? this.viewPerspectives.FirstOrDefault(viewPerspective => viewPerspective.ViewId == storeViewId && viewPerspective.View.SelectViewId == Tachyon.Data.BuiltInView.SelectAll.Id)
                        : this.viewPerspectives.FirstOrDefault(viewPerspective => viewPerspective.ViewId == storeViewId);
                if (perspective is null)
                    continue;
                if (entry.Value is not Tachyon.Data.IFormulationValue value)
                    continue;
                var viewEntryValue = entry.ExplicitEntity switch
                {
                    Tachyon.Data.IntrinsicValue intrinsicValue => intrinsicValue switch
                    {
                        Tachyon.Data.IntrinsicValue.Alerting => perspective.CreateAlertingValue(value.Text ?? "", isView: entry.Scope is Tachyon.Data.PresetValueScope.View),
                        Tachyon.Data.IntrinsicValue.DisplayOrder => perspective.CreateDisplayOrderValue(value.Text ?? ""),
                        Tachyon.Data.IntrinsicValue.DisplayTitle => perspective.CreateDisplayTitleValue(value.Text ?? ""),
                        Tachyon.Data.IntrinsicValue.StatusText => perspective.CreateStatusTextValue(value.Text ?? ""),
                        _ => (IViewEntryValue?)null
                    },
                    Guid explicitTraitId => perspective.CreateTraitValue(explicitTraitId, value.Text ?? ""),
                    _ => (IViewEntryValue?)null
                };
                if (viewEntryValue is null)
                    continue;
                // Each value is committed only to the first row of the perspective, with a fresh
                // cursor of 0. A view with no rows gets nothing.
                var cursor = 0L;
                var rows = await perspective.View.GetRowsAsync(0, 1, default);
                if (rows.Items.Length > 0)
                    (cursor, _) = await perspective.View.CommitMemberChangesAsync(rows.Items[0].Id, personId, perspectiveId, [viewEntryValue], cursor, default);
            }
        }

        async Task<bool> ApplyTimingFormulaChangesAsync(TimingFormulaChanges changes)
        {
            if (timingFormulasManager is null || !isTimingFormulasManagerOwned)
                return false;
            Trace.TraceInformation("Tachyon Folio timing formulas changed; refreshing timing.");
            try
            {
                // The snapshot is taken before any disposal, so the mirror is built from the
                // manager's last state.
                var snapshot = await timingFormulasManager.GetAllAsync();
                // When the manager's collection was removed, the manager is disposed on the thread
                // pool and ownership is cleared. Later refreshes then rebuild from the mirrored
                // folio formulas instead of querying the manager.
                if (changes is TimingFormulaChanges.Collection collection && collection.Removed)
                {
                    if (timingFormulasManager is IDisposable disposableManager)
                        _ = Task.Run(disposableManager.Dispose);
                    timingFormulasManager = null;
                    isTimingFormulasManagerOwned = false;
                    await MirrorTimingFormulasAsync(snapshot);
                    _ = timingChangesQueue.EnqueueAsync(new TimingFormulasRefresh());
                }
                else
                {
                    await MirrorTimingFormulasAsync(snapshot);
                    // Defaults are ensured only on the path that keeps the manager.
                    await timingFormulasManager.EnsureDefaultsPopulatedAsync();
                    _ = timingChangesQueue.EnqueueAsync(new TimingFormulasRefresh());
                }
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

        async Task ApplyTimingFormulasRefreshAsync()
        {
            Trace.TraceInformation("Tachyon Folio applying timing formulas refresh.");
            // Without an owned manager, the list is rebuilt from the folio formulas and the
            // choices already known.
            if (timingFormulasManager is null || !isTimingFormulasManagerOwned)
            {
                await synchronizationContext;
                foreach (var value in dashboardTiles.OfType<FormulaDashboardTile>().SelectMany(DashboardTileDynamoValues))
                    folioTimingFormulas[value.Id].SetValue(value);
                foreach (var timingFormula in timingFormulas)
                    timingFormula.ValueChanged -= TimingFormulaValueChanged;
                timingFormulas.Clear();
                foreach (var timingFormula in folioTimingFormulas.Values)
                    timingFormulas.Add(new(timingFormula.Definition.Id, timingFormula.Definition.Kind, timingFormula.Definition.Name, BuiltInTimingFormulas.Contains(timingFormula.Definition.Id), timingFormula.Formula, timingFormulaChoices.TryGetValue(timingFormula.Definition.Kind, out var defaultTimingFormulaId) && timingFormula.Definition.Id == defaultTimingFormulaId, SetTimingFormulaAsync));
            }
            else
            {
                // Everything is read from the manager before moving to the UI context, so no store
                // call runs on it.
                var defaults = await timingFormulasManager.GetDefaultFormulaIdsAsync();
                var snapshotDefinitions = await timingFormulasManager.GetAllAsync();
                var readoutTimingFormula = await timingFormulasManager.GetFormulaAsync((int)TimingFormulaKind.Readout);
                var labelTimingFormula = await timingFormulasManager.GetFormulaAsync((int)TimingFormulaKind.Label);
                await synchronizationContext;
                // Current dashboard tile values are pushed into the matching folio formulas before
                // the list is rebuilt. Each tile value id must already exist in
                // folioTimingFormulas, or the indexer throws.
                foreach (var value in dashboardTiles.OfType<FormulaDashboardTile>().SelectMany(DashboardTileDynamoValues))
                    folioTimingFormulas[value.Id].SetValue(value);
                foreach (var timingFormula in timingFormulas)
                {
                    // Editors for the old entries are marked unsaved, and their handlers are
                    // removed, so the discarded items stop reacting.
                    if (timingFormula is ITimingFormulaEditor editor)
                        editor.IsSaved = false;
                    timingFormula.ValueChanged -= TimingFormulaValueChanged;
                }
                // Choices are updated before the list is rebuilt so each new entry's default flag
                // reflects the latest defaults.
                foreach (var (kind, choiceId) in defaults)
                    timingFormulaChoices[(TimingFormulaKind)kind] = choiceId;
                timingFormulas.Clear();
                readoutTimingFormula.ValueChanged += TimingFormulaValueChanged;
                labelTimingFormula.ValueChanged += TimingFormulaValueChanged;
                foreach (var definition in snapshotDefinitions)
                {
                    // Existing folio formulas keep their identity and only get a new definition,
                    // so values already routed to them are kept.
                    if (!folioTimingFormulas.TryGetValue(definition.Id, out var folioTimingFormula))
                    {
                        folioTimingFormula = new()
                        {
                            Definition = definition,
                            Formula = definition.Definition,
                            SetValue = value => ((FolioViewEntryValue)value).Text = ((FolioViewEntryValue)value).Value as string
                        };
                        folioTimingFormulas[definition.Id] = folioTimingFormula;
                    }
                    else
                        folioTimingFormula.Definition = definition;
                    timingFormulas.Add(new(definition.Id, definition.Kind, definition.Name, BuiltInTimingFormulas.Contains(definition.Id), definition.Definition, timingFormulaChoices.TryGetValue(definition.Kind, out var defaultTimingFormulaId) && definition.Id == defaultTimingFormulaId, SetTimingFormulaAsync));
                }
            }
            // Timing is refreshed on both paths so the label and readout follow the rebuilt list.
            await RefreshTimingAsync();
        }

        public async ValueTask ChangeTimingAsync(IEntityScope scope, Guid entityId, string? reason = null)
        {
            ArgumentNullException.ThrowIfNull(scope);
            if (scope.PersonId is not Guid personId)
                throw new ArgumentException("changing timing requires a person scope", nameof(scope));
            if (perspectivePersonId == Guid.Empty)
                throw new Exception("session is not running");
            var (originalChangeSets, builtInType, changeSetsPersonId) = await FindTimingSubjectAsync(scope.BuiltInType, entityId);
            // An empty person id from the subject means the scope's person is used.
            await ChangeTimingAsync(dataStore.OpenSession(), FolioResources.TimeframeUndoSession, FolioResources.TimeframeChangeSession, changeSetsPersonId == Guid.Empty ? personId : changeSetsPersonId, builtInType, originalChangeSets, [new ChangeSetTemplate(null, personId, DateTimeOffset.Now, ChangeCategory.Reassignment, reason, [])]);
        }

        public async ValueTask<IReadOnlyList<PresetFault>> CheckPresetAsync(Stream preset)
        {
            ArgumentNullException.ThrowIfNull(preset);
            var (_, faults) = await ReadAndCheckPresetAsync(preset);
            return faults;
        }

        public async ValueTask CreatePresetAsync(PresetOptions options, Stream destination)
        {
            ArgumentNullException.ThrowIfNull(options);
            ArgumentNullException.ThrowIfNull(destination);
            // Presets can be made only when CanCreatePresets is true.
            if (!CanCreatePresets)
                throw new InvalidOperationException("cannot create a preset from a Folio that contains data");
            var attribution = new HashSet<Guid>();
            // Attribution starts at the first enabled person who gets onboarding training and
            // follows Grinder links until there is none. A Grinder id the store cannot resolve
            // ends the chain.
            for (var person = (await dataStore.GetPeopleAsync()).FirstOrDefault(person => person.GetsOnboardingTraining && person.DisabledFrom is null) ?? throw new InvalidOperationException("cannot create a preset because no person gets onboarding training and is not disabled"); person is not null; person = person.Grinder is Guid grinderId ? await dataStore.GetPersonAsync(grinderId) : null)
                attribution.Add(person.Id);
            var contents = await GetPresetContentsAsync();
            // References are collected before the declaration is built, so the declaration and
            // attribution can look up document.People.
            var document = new PresetDocument(contents.Views, contents.Entities, null) { NarrationPrompt = options.NarrationPrompt ?? Tachyon.Data.PresetDocument.DefaultNarrationPrompt, Preamble = options.Preamble }.WithReferencesCollected();
            string? filename = null;
            if (options.Package)
                filename = Path.ChangeExtension(options.Filename ?? Folio.Filename, ".tpreset");
            var dynamoFlavor = FolioTraitValueInterchangeConversion.Flavor.Package;
            var ancestors = await GetPresetAncestorsAsync();
            document = document with
            {
                Declaration = PresetDocument.CreateDeclaration(document, options.Filename ?? Folio.Filename, null, [.. ancestors.Select(ancestor => new Tachyon.Data.PresetAncestor(ancestor.Depth is 0 ? PresetRelationship.Parent : PresetRelationship.Ancestor, ancestor.Id, ancestor.Name))], PresetPackage.Names, SoftwareEnvironment.Compact, dynamoFlavor, filename),
                Attribution = attribution.Select(personId => document.People.TryGetValue(personId, out var personMember) ? new Tachyon.Data.PresetPersonReference(personId, personMember.Name) : null).Where(reference => reference is not null).Cast<Tachyon.Data.PresetPersonReference>().ToArray()
            };
            if (options.Package)
            {
                // Packages are written as unindented JSON in a Brotli stream. The stream is closed
                // explicitly so the compressed data is complete before returning.
                using var compressedStream = Brotli.Compress(destination);
                using var streamWriter = new StreamWriter(compressedStream);
                var json = document.ToJson(indented: false);
                await streamWriter.WriteAsync(json);
                await streamWriter.FlushAsync();
                compressedStream.Close();
            }
            else
            {
                // Without packaging, indented JSON is written as one zip entry at
                // Folio.PresetEntryPath.
                using var zipArchive = new System.IO.Compression.ZipArchive(destination, System.IO.Compression.ZipArchiveMode.Create);
                {
                    var presetEntry = zipArchive.CreateEntry(Folio.PresetEntryPath);
                    using var presetStream = presetEntry.Open();
                    using var presetWriter = new StreamWriter(presetStream);
                    var json = document.ToJson();
                    presetWriter.Write(json);
                }
            }
        }

        public async ValueTask DeferAwayAsync()
        {
            isAwayDeferred = true;
            await synchronizationContext;
        }

        public async ValueTask DeleteActionPatternAsync(Guid patternId)
        {
            using (await actionPatternsLock.LockAsync())
                await using (dataStore.WithChangeSetCreationOptions(perspectivePersonId))
                    await dataStore.DeleteActionPatternAsync(patternId);
            var pattern = actionPatterns.FirstOrDefault(pattern => pattern.Id == patternId);
            if (pattern is null)
                return;
            await synchronizationContext;
            actionPatterns.Remove(pattern);
        }

        public async ValueTask DeleteEntitiesAsync(IEntityScope scope, IReadOnlyList<Guid> entityIds, string? reason = null)
        {
            ArgumentNullException.ThrowIfNull(scope);
            ArgumentNullException.ThrowIfNull(entityIds);
            if (!entityIds.Any())
                return;
            foreach (var id in entityIds)
                await dataStore.DeleteEntityAsync(FolioDynamoBuiltInTypes.GetScope(scope.BuiltInType), id);
        }

        public async ValueTask DeleteFormulaPatternAsync(Guid patternId)
        {
            using (await formulaPatternsLock.LockAsync())
                await using (dataStore.WithChangeSetCreationOptions(perspectivePersonId))
                    await dataStore.DeleteFormulaPatternAsync(patternId);
            var pattern = formulaPatterns.FirstOrDefault(pattern => pattern.Id == patternId);
            if (pattern is null)
                return;
            await synchronizationContext;
            formulaPatterns.Remove(pattern);
        }

        public async ValueTask<bool> DeleteViewAsync(Guid viewId) =>
            await viewManager.DeleteAsync(viewId);

        public ValueTask EndSessionAsync()
        {
            if (perspectivePersonId == Guid.Empty)
                throw new Exception("session is not running");
            // Waiters are released before the person id is cleared, and later calls that need a
            // running session then throw.
            sessionEnded.Set();
            PerspectivePersonId = Guid.Empty;
            return ValueTask.CompletedTask;
        }

        public async ValueTask<string> GetAgentSetupHandoffAsync(Stream startingPreset, PresetSource source)
        {
            ArgumentNullException.ThrowIfNull(startingPreset);
            var (_, faults) = await ReadAndCheckPresetAsync(startingPreset);
            return PresetAgentSetupPrompts.BuildHandoff(faults, source);
        }

        public async ValueTask<WorkSchedule> GetDefaultWorkScheduleAsync() =>
            await GetWorkScheduleAsync(null);

        public async ValueTask<PresetContents> GetPresetContentsAsync()
        {
            var session = dataStore.OpenSession();
            var people = (await session.GetPeopleAsync()).Where(person => person.DisabledFrom is null).ToDictionary(person => person.Id, Tachyon.Data.PresetPersonMember.From);
            // An existing manager is reused. One created here is disposed as soon as its snapshot
            // is taken.
            var timingFormulasManager = this.timingFormulasManager ?? dynamoCore.Use<ITimingFormulaManager>();
            var timingFormulasSnapshot = await timingFormulasManager.GetAllAsync();
            if (this.timingFormulasManager is null)
                timingFormulasManager.Dispose();
            // Only Readout and Label formulas can be exported. Each is keyed by a fixed file name,
            // and any other kind throws.
            var timingFormulas = timingFormulasSnapshot.ToDictionary(definition => definition.Kind is TimingFormulaKind.Readout ? "Readout.txt" : definition.Kind is TimingFormulaKind.Label ? "Label.txt" : throw new NotSupportedException($"unrecognized timing formula kind — {definition.Kind}"), definition => definition.Definition);
            // The point and time-card value sets are serialized from this list, which stays null
            // here.
            List<IDynamoEntity>? entities = null;
            var filename = $"{Folio.Filename}.tapply";
            var outerSchedule = await session.GetWorkScheduleAsync(null);
            var schedules = new List<WorkSchedule>();
            (Nestable<Guid> schedulingGroupId, Guid personId, string? schedulingRole)? GetScope(Guid personId)
            {
                if (!people.TryGetValue(personId, out var person))
                    return null;
                var teams = session.GetTeamsAsync(personId).GetAwaiter().GetResult().ToList();
                if (teams.Count is 0)
                    return null;
                // The scheduling team is the one with the highest category. Within category 2, the
                // team with more members wins. Remaining ties go by name. The other categories
                // always score 0 on member count.
                var schedulingTeam = teams.OrderByDescending(team => (int)team.Category).ThenByDescending(team => (int)team.Category is 2 ? team.Members?.Count ?? 0 : 0).ThenBy(team => team.Name).First();
                return (schedulingTeam.SchedulingGroupId, personId, schedulingTeam.SchedulingRole);
            }
            {
                // If the outer schedule's id has no known person or no team, the folio default
                // group and person are used.
                var (schedulingGroupId, personId, schedulingRole) = GetScope(outerSchedule.Id) ?? (Folio.DefaultSchedulingGroupId, Folio.DefaultPersonId, null);
                var schedule = await session.GetWorkScheduleAsync(personId, schedulingGroupId, schedulingRole);
                schedules.Add(schedule);
                // A schedule without a default daily schedule is retried without group or role.
                // Both results are added, so merging sees each level.
                if (schedule.DefaultDailySchedule is null)
                    schedule = await session.GetWorkScheduleAsync(personId);
                schedules.Add(schedule);
            }
            // The walk goes up from the perspective person, preferring Grinderer, then Grinder,
            // until it reaches the outer schedule id. A person who is missing from the enabled
            // people or has no team throws.
            for (var personId = perspectivePersonId; personId != outerSchedule.Id;)
            {
                var (schedulingGroupId, scopedPersonId, schedulingRole) = GetScope(personId) ?? throw new InvalidOperationException("schedule resolution");
                var schedule = await session.GetWorkScheduleAsync(scopedPersonId, schedulingGroupId, schedulingRole);
                schedules.Add(schedule);
                if (schedule.DefaultDailySchedule is null)
                    schedule = await session.GetWorkScheduleAsync(scopedPersonId);
                schedules.Add(schedule);
                var person = people[personId];
                personId = person.Grinderer is not null ? person.Grinderer.Id : person.Grinder is not null ? person.Grinder.Id : outerSchedule.Id;
            }
            return new PresetContents(new Dictionary<string, IReadOnlyDictionary<string, string?>>
            {
                [PresetDocument.EntitiesFilename] = new Dictionary<string, string?>
                {
                    [FolioDynamoBuiltInTypes.GetEntitySetName(BuiltInType.Paycode)] = await GetPaycodesJsonAsync(false),
                    [FolioDynamoBuiltInTypes.GetEntitySetName(BuiltInType.Team)] = await GetTeamsJsonAsync(false),
                    [FolioDynamoBuiltInTypes.GetEntitySetName(BuiltInType.TimeSlice)] = await GetTimeSlicesJsonAsync(false),
                    [FolioDynamoBuiltInTypes.GetEntitySetName(BuiltInType.Assignment)] = await GetAssignmentsJsonAsync(false),
                    [FolioDynamoBuiltInTypes.GetEntitySetName(BuiltInType.Role)] = await GetRolesJsonAsync(false),
                    [FolioDynamoBuiltInTypes.GetEntitySetName(BuiltInType.Person)] = await GetPeopleJsonAsync(false),
                    [FolioDynamoBuiltInTypes.GetEntitySetName(BuiltInType.Status)] = await GetStatusesJsonAsync(false),
                    [$"values-{FolioDynamoBuiltInTypes.GetEntitySetName(BuiltInType.Point)}"] = DynamoValueSerializer.SerializeV2(FolioDynamoBuiltInTypes.GetDynamoValues(entities, BuiltInType.Point), indented: false),
                    [$"values-{FolioDynamoBuiltInTypes.GetEntitySetName(BuiltInType.TimeCard)}"] = DynamoValueSerializer.SerializeV2(FolioDynamoBuiltInTypes.GetDynamoValues(entities, BuiltInType.TimeCard), indented: false)
                },
                [PresetDocument.ReferencesFilename] = new Dictionary<string, string?>
                {
                    [FolioDynamoBuiltInTypes.GetPoolSetName(BuiltInType.Trait)] = await GetTraitsJsonAsync(false)
                },
                [PresetDocument.SchedulesFilename] = new Dictionary<string, string?>
                {
                    [CommandLine.PersonKeywordValue] = WorkSchedule.Merge(schedules).ToJson()
                },
                [PresetDocument.TimingFormulasFilename] = timingFormulas,
                [filename] = new Dictionary<string, string?>
                {
                    [CommandLine.PersonKeywordValue] = outerSchedule.ToJson()
                }
            });
        }

        async Task<IReadOnlyDictionary<IEntityScope, IFolioViewPerspective>> GetSelectionPerspectivesAsync()
        {
            await synchronizationContext;
            var selectionPerspectives = new Dictionary<IEntityScope, IFolioViewPerspective>();
            foreach (var viewPerspective in viewPerspectives.OfType<IFolioViewPerspective>().Where(viewPerspective => viewPerspective.BuiltInView.Kind is Tachyon.Data.BuiltInViewKind.Select))
            {
                var personMember = await viewPerspective.GetViewMemberAsync(viewPerspective.View.PersonId, Guid.Empty);
                selectionPerspectives[viewPerspective.View.BuiltInType] = (IFolioViewPerspective)personMember.AncestorPerspective;
            }
            return selectionPerspectives;
        }

        public async ValueTask<WorkSchedule> GetWorkScheduleAsync(Guid? personId = null)
        {
            var session = dataStore.OpenSession();
            // With no person given, the schedule is resolved for the session's perspective person.
            var scheduleResolvingPersonId = personId ?? perspectivePersonId;
            var people = (await session.GetPeopleAsync()).Where(person => person.DisabledFrom is null).ToDictionary(person => person.Id, Tachyon.Data.PresetPersonMember.From);
            var schedules = new List<WorkSchedule>();
            WorkSchedule globalSchedule;
            {
                var schedulePersonId = Folio.DefaultPersonId;
                Guid schedulingGroupId;
                string? schedulingRole;
                // Only teams whose Guid is null count when choosing the scheduling team.
                var teams = (await session.GetTeamsAsync(schedulePersonId)).Where(team => team.Guid is null).ToList();
                if (teams.Count is 0)
                {
                    schedulingGroupId = Folio.DefaultSchedulingGroupId;
                    schedulingRole = null;
                }
                else
                {
                    // This uses the same tie-break as preset export: highest category, then member
                    // count within category 2, then name.
                    var schedulingTeam = teams.OrderByDescending(team => (int)team.Category).ThenByDescending(team => (int)team.Category is 2 ? team.Members?.Count ?? 0 : 0).ThenBy(team => team.Name).First();
                    schedulingGroupId = schedulingTeam.SchedulingGroupId;
                    schedulingRole = schedulingTeam.SchedulingRole;
                }
                var allSchedule = await session.GetWorkScheduleAsync(schedulePersonId, schedulingGroupId, schedulingRole);
                schedules.Add(allSchedule);
                globalSchedule = allSchedule;
                // globalSchedule keeps the first result even when the fallback replaces
                // allSchedule, and its id stops the walk below.
                if (allSchedule.DefaultDailySchedule is null)
                    allSchedule = await session.GetWorkScheduleAsync(schedulePersonId, schedulingGroupId);
                schedules.Add(allSchedule);
            }
            // The walk stops when the person is unknown, disabled, or is the global schedule's id.
            // Schedules are collected from the global level down to the person, and merged in that
            // order.
            for (var person = people.TryGetValue(scheduleResolvingPersonId, out var resolvedPerson) ? resolvedPerson : null; person is not null && person.Id != globalSchedule.Id;)
            {
                var schedulePersonId = person.Id;
                Guid schedulingGroupId;
                string? schedulingRole;
                var teams = (await session.GetTeamsAsync(schedulePersonId)).Where(team => team.Guid is null).ToList();
                if (teams.Count is 0)
                {
                    schedulingGroupId = Folio.DefaultSchedulingGroupId;
                    schedulingRole = null;
                }
                else
                {
                    var schedulingTeam = teams.OrderByDescending(team => (int)team.Category).ThenByDescending(team => (int)team.Category is 2 ? team.Members?.Count ?? 0 : 0).ThenBy(team => team.Name).First();
                    schedulingGroupId = schedulingTeam.SchedulingGroupId;
                    schedulingRole = schedulingTeam.SchedulingRole;
                }
                var selfAllSchedule = await session.GetWorkScheduleAsync(schedulePersonId, schedulingGroupId, schedulingRole);
                schedules.Add(selfAllSchedule);
                if (selfAllSchedule.DefaultDailySchedule is null)
                {
                    var allSchedule = await session.GetWorkScheduleAsync(selfAllSchedule.Id, schedulingGroupId);
                    schedules.Add(allSchedule);
                }
                // Grinderer is followed before Grinder. A null in both ends the walk.
                person = person.Grinderer is not null ? person.Grinderer : person.Grinder;
            }
            return WorkSchedule.Merge(schedules);
        }

        public async ValueTask InitializeAsync()
        {
            // The actions observation is created only if action patterns loaded. The old
            // observation is disposed only after the new one exists, so Actions is never left
            // unobserved in between.
            if (await LoadActionPatternsAsync())
            {
                await synchronizationContext;
                IDisposable? newActionsObservation;
                // The pattern list is read under its lock while the observation starts, so a
                // concurrent save or delete cannot change it halfway through.
                using (await actionPatternsLock.LockAsync())
                    newActionsObservation = await ((FolioActionManager)(actionManager ?? throw new InvalidOperationException())).ObserveAsync(actionPatterns, SetupActionsAsync, ActionsChanged, cursor: 0);
                actionsObservation?.Dispose();
                actionsObservation = newActionsObservation;
            }
            if (await LoadFormulaPatternsAsync())
            {
                // Formula patterns are loaded one at a time, and the UI context is released now
                // and then so a long list does not block it.
                var watch = Stopwatch.StartNew();
                var folioDynamoValueConversions = new FolioDynamoValueConversions(this);
                foreach (var formulaPattern in formulaPatterns)
                {
                    var formula = await formulaPattern.LoadFormulaAsync(folioDynamoValueConversions);
                    // The loop yields to the synchronization context for every load that does not
                    // produce an IFormula. It also yields when the elapsed milliseconds component
                    // (0 to 999) is divisible by 4. Elapsed times of 8 ms or 1012 ms yield, and 9
                    // ms does not. The stopwatch restarts after each pattern, so each load is
                    // measured on its own.
                    if (formula is not IFormula || 0 == watch.Elapsed.Milliseconds % 4)
                        await synchronizationContext;
                    watch.Restart();
                }
            }
            await synchronizationContext;
        }

        public async ValueTask<ActionInvocationResult> InvokeActionAsync(Guid actionId, IReadOnlyList<Guid> rowIds)
        {
            var preparation = await PrepareActionAsync(actionId, rowIds);
            foreach (var assignment in preparation.Assignments)
                assignment.SetAssignedValue(assignment.ViewEntryValue.ReadFromDynamoValue(assignment.Arguments.DynamoValue));
            var result = await preparation.PerformAsync(null);
            alerts.WriteActionDiagnostics(preparation.Action, result.Diagnostics);
            return result;
        }

        public async ValueTask<bool> IsWorkspaceSetupAsync()
        {
            try
            {
                await (await dynamoCore.UseAsync<IStatusManager>(GetWorkspaceFolioId())).GetAllDefinitionsAsync(cancellationToken: default);
            }
            catch (Exception exception)
            {
                Debug.WriteLine(exception);
                return false;
            }
            return true;
        }

        public async ValueTask LeaveAsync(DateTimeOffset left, AwayReason reason)
        {
            // The away starts at 'left' with an open end (MaxValue), and the reason is stored as
            // its integer value.
            await using (dataStore.WithChangeSetCreationOptions(perspectivePersonId))
                await dataStore.OpenDynamoSession().ApplyChangeSetsAsync([new CreateDynamoValueDynamoChangeSet(FolioDynamoBuiltInTypes.CreateValue(Tachyon.Data.EntityValueTrait.OwnerPoint.Key, new Tachyon.Data.PersonReference(perspectivePersonId)), new TraitFormulaMap(Tachyon.Data.EntityValueTrait.AwayFrom.Key.CreateValue(left), Tachyon.Data.EntityValueTrait.AwayUntil.Key.CreateValue(DateTimeOffset.MaxValue), Tachyon.Data.EntityValueTrait.AwayReason.Key.CreateValue((int)reason)))]);
            await synchronizationContext;
            if (Away is PersonAway away)
            {
                this.away = away;
                OnPropertyChanging(nameof(Away));
                Away = null;
                OnPropertyChanged(nameof(Away));
            }
            AwayReturned = null;
            isAwayDeferred = false;
            // A report is marked pending, and the refresh is not awaited.
            IsAwayReportPending = true;
            _ = RefreshAsync();
        }

        async Task MergePresetAsync(PresetDocument preset, Dictionary<Guid, Guid> presetViewIds, IStatusManager setupStatusManager, IActionManager setupActionManager)
        {
            var presetAction = await setupActionManager.FindAsync(preset.FolioActionId ?? throw new InvalidOperationException());
            var workspaceMetadatum = (await setupStatusManager.GetMetadatumAsync(default))!;
            // The home action and activity status are written only when the preset names an
            // activity status and the preset action has a pattern select command.
            if (preset.ActivityStatusId is Guid activityStatusId && await presetAction!.GetSelectCommandAsync() is IPatternCommand selectCommand2)
                await setupActionManager.SetMetadatumAsync(workspaceMetadatum with { ActivityStatusId = presetViewIds[activityStatusId], HomeActionId = presetAction.Id, HomeSelectCommandPatternId = selectCommand2.PatternId });
            foreach (var systemView in preset.SystemViews ?? [])
            {
                IView view;
                try
                {
                    // A system view that cannot be found is logged and skipped. The rest of the
                    // preset still merges.
                    view = await viewManager.FindAsync(systemView.ViewId, default) ?? throw new InvalidOperationException("preset was not in the correct state");
                }
                catch (Exception exception)
                {
                    Trace.TraceError($"Preset import was not in the correct state ({exception})");
                    continue;
                }
                var viewInfo = FolioViewInfo.For(view.BuiltInType);
                var traitFieldsInfo = viewInfo as TraitFieldsFolioViewInfo;
                var ordering = new List<Guid>();
                await foreach (var viewColumn in view.GetColumnsAsync(default))
                {
                    // Columns are matched by formula. Node-wise comparison is used when the preset
                    // asks for normalization, and plain equality otherwise.
                    var index = systemView.Columns.FindIndex(column => preset.RequireColumnFormulaNormalization ? FormulaNodeComparer.Instance.Equals(column.Formula, viewColumn.Formula) : column.Formula.Equals(viewColumn.Formula));
                    if (index >= 0)
                        ordering.Add(presetViewIds[systemView.Columns[index].Id]);
                    else if (traitFieldsInfo is not null)
                    {
                        var traitId = await viewColumn.Formula.AsGuidOfBuiltInTraitAsync(viewManager);
                        // An empty Guid means the column formula is not a built-in trait.
                        var traitIsBuiltIn = traitId != Guid.Empty;
                        if (traitIsBuiltIn || systemView.Columns.Any(pcv => pcv.ExplicitTraitId == traitId))
                            ordering.Add(viewColumn.Id);
                        else if (traitId == Guid.Empty && viewColumn.Formula.Accept(FolioFormulaColumnVisitor.Default))
                        {
                            // The field-name and display-order columns are accepted only when they
                            // are the exact preset column for that system trait. Any other
                            // unmatched column ends the scan for this view.
                            if (traitFieldsInfo.FieldNameTraitInfo.SystemId == BuiltInTrait.FieldName.Id && systemView.Columns.FirstOrDefault(pcv => pcv.ExplicitTraitId == traitFieldsInfo.FieldNameTraitInfo.SystemId) == viewColumn)
                                traitId = traitFieldsInfo.FieldNameTraitInfo.SystemId;
                            else if (traitFieldsInfo.FieldDisplayOrderTraitInfo.SystemId == BuiltInTrait.FieldDisplayOrder.Id && systemView.Columns.FirstOrDefault(pcv => pcv.ExplicitTraitId == traitFieldsInfo.FieldDisplayOrderTraitInfo.SystemId) == viewColumn)
                                traitId = traitFieldsInfo.FieldDisplayOrderTraitInfo.SystemId;
                            else break;
                            ordering.Add(viewColumn.Id);
                        }
                        else break;
                    }
                    else break;
                }
                // The column order is written only when the order found differs from the preset
                // order, so an unchanged view causes no store change.
                if (!ordering.SequenceEqual(systemView.Columns.Select(column => presetViewIds[column.Id])))
                    await view.SetColumnOrderingAsync([.. systemView.Columns.Select(column => presetViewIds[column.Id])], default);
            }
            // Orderings are applied after every user view has been created and alerting has been
            // set, because the perspectives they need may not exist until then.
            var viewOrderingUpdates = new List<(Guid viewId, IFormulaNode orderingFormula, bool isDescending)>();
            foreach (var userView in preset.UserViews ?? [])
            {
                var id = presetViewIds[userView.Id];
                var view = await viewManager.FindAsync(id, default);
                if (view is null)
                {
                    // Creation is tried first with the preset column names. If that throws, it is
                    // retried once with generated names left blank. A second failure is not
                    // caught.
                    try
                    {
                        view = await viewManager.CreateAsync(id, userView.Name, userView.PersonId is Guid presetPersonId ? presetViewIds[presetPersonId] : preset.PersonId, userView.BuiltInType, userView.SelectViewId, userView.SharingScope, userView.ColumnFormulas.Select((columnFormula, i) => new ViewColumnBuilder(Guid.Empty, columnFormula.Name, columnFormula, i)), default);
                        if (userView.Ordering is not null)
                            viewOrderingUpdates.Add((id, userView.Ordering, userView.IsDescending));
                    }
                    catch
                    {
                        view = await viewManager.CreateAsync(id, userView.Name, userView.PersonId is Guid presetPersonId ? presetViewIds[presetPersonId] : preset.PersonId, userView.BuiltInType, userView.SelectViewId, userView.SharingScope, userView.ColumnFormulas.Select((columnFormula, i) => new ViewColumnBuilder(Guid.Empty, columnFormula.NameIsGenerated ? "" : columnFormula.Name, columnFormula, i)), default);
                        if (userView.Ordering is not null)
                            viewOrderingUpdates.Add((id, userView.Ordering, userView.IsDescending));
                    }
                    // After a new view is created, the trait-fields perspective that matches its
                    // type is refreshed for the view's owner, or for the preset person if the view
                    // has no owner.
                    if (viewPerspectives.OfType<IFolioViewPerspective>().FirstOrDefault(viewPerspective => FolioViewInfo.For(userView.BuiltInType) is TraitFieldsFolioViewInfo traitFieldsInfo && viewPerspective.BuiltInView.TraitFields == traitFieldsInfo) is ViewPerspective viewPerspective)
                        await RefreshAfterViewAssignedAsync(userView.PersonId ?? preset.PersonId, viewPerspective);
                }
            }
            foreach (var userView in preset.UserViews ?? [])
            {
                var id = presetViewIds[userView.Id];
                if (viewPerspectives.OfType<ViewPerspective>().FirstOrDefault(viewPerspective => viewPerspective.ViewId != id && viewPerspective.View.BuiltInType == (userView.BuiltInType is BuiltInType.Person ? BuiltInType.Select : BuiltInType.Status) && viewPerspective.View.BuiltInType == FolioViewInfo.For(userView.BuiltInType).SubjectBuiltInType && viewPerspective.View.SelectViewId == userView.SelectViewId) is ViewPerspective perspective)
                {
                    await perspective.View.SetAlertingAsync(userView.PerspectiveAlerting is Tachyon.Data.ViewPerspectiveAlerting.Alert, default);
                    if (userView.ShowsNongroupingJunctionInRowName)
                        await perspective.View.SetDisplayOrderAsync($"({FolioResources.FolioDataColumnAName}){{▼}}", default);
                }
                if (userView.PerspectiveAlerting is Tachyon.Data.ViewPerspectiveAlerting.Alert && viewPerspectives.OfType<ViewPerspective>().FirstOrDefault(viewPerspective => viewPerspective.ViewId == id && viewPerspective.View.SelectViewId == Tachyon.Data.BuiltInView.SelectAll.Id) is ViewPerspective viewPerspective2)
                    await viewPerspective2.View.SetAlertingAsync(true, default);
            }
            foreach (var viewOrderingUpdate in viewOrderingUpdates)
            {
                var viewId = viewOrderingUpdate.viewId;
                // The perspective for a newly created view can appear after a delay. The loop
                // checks up to 11 times with a 32 ms pause between checks, about 320 ms in all. If
                // the perspective is still missing, that view's ordering and refresh are skipped.
                var emptyLoopCount = 10;
                ViewPerspective? viewPerspective;
                while ((viewPerspective = viewPerspectives.OfType<IFolioViewPerspective>().FirstOrDefault(perspective => perspective.View.Id == viewId) as ViewPerspective) is null)
                    if (emptyLoopCount-- is 0)
                        break;
                    else
                        await Task.Delay(32);
                if (viewPerspective is null)
                    continue;
                if (viewOrderingUpdate.orderingFormula is not null)
                    await viewPerspective.View.SetOrderingAsync(viewOrderingUpdate.orderingFormula, viewOrderingUpdate.isDescending, default);
                await RefreshAfterViewAssignedAsync(perspectivePersonId, viewPerspective);
            }
            // The setup status manager is disposed here, so callers must not use it after the
            // merge.
            if (setupStatusManager is IDisposable disposable)
                disposable.Dispose();
            // The switch view is set again at the end because the steps above can change it. It is
            // kept only when the preset requires a switch, and it is mapped to the store id.
            switchViewId = preset.RequireSwitch ? (preset.SwitchViewId is Guid presetSwitchViewId ? presetViewIds[presetSwitchViewId] : null) : null;
        }

        async Task MirrorTimingFormulasAsync(IReadOnlyList<TimingFormulaDefinition> snapshot)
        {
            await synchronizationContext;
            // The mirror is replaced entirely on the UI context. Formulas missing from the
            // snapshot disappear.
            folioTimingFormulas.Clear();
            foreach (var definition in snapshot)
                folioTimingFormulas[definition.Id] = new()
                {
                    Definition = definition,
                    Formula = definition.Definition,
                    SetValue = value => ((FolioViewEntryValue)value).Text = ((FolioViewEntryValue)value).Value as string
                };
        }

        public async ValueTask<IChart> OpenChartAsync(IViewPerspective viewPerspective, ChartDefinition definition)
        {
            await synchronizationContext;
            try
            {
                return await FolioChart.OpenAsync((IFolioViewPerspective)viewPerspective, definition, dataStore);
            }
            catch (Exception exception)
            {
                Trace.TraceError($"open chart failed — {exception}");
                throw;
            }
        }

        public async ValueTask<IViewPerspectivePager> OpenSwitchPagerAsync()
        {
            await synchronizationContext;
            var viewPerspective = viewPerspectives.FirstOrDefault(viewPerspective => viewPerspective.View.BuiltInType is BuiltInType.TimeSlice && viewPerspective.BuiltInView.Kind is Tachyon.Data.BuiltInViewKind.Select && viewPerspective.BuiltInView.Handling == FolioViewInfo.For(BuiltInType.TimeSlice).Handling) ?? throw new InvalidOperationException("unable to point to workspace");
            return await ((FolioViewPerspective)viewPerspective).OpenPagerAsync();
        }

        public async ValueTask<IViewPerspectivePager> OpenViewPerspectivePagerForDisplayAsync(IViewPerspective viewPerspective, Tachyon.Data.ViewPerspectivePagerPagination pagination)
        {
            await synchronizationContext;
            return await ((IFolioViewPerspective)viewPerspective).OpenPagerAsync(pagination);
        }

        public async ValueTask<IViewPerspectivePager> OpenViewPerspectivePagerForSelectionAsync(IEntityScope entityScope)
        {
            ArgumentNullException.ThrowIfNull(entityScope);
            await synchronizationContext;
            var viewPerspective = entityScope.PersonId is Guid personId
                ? await CreateViewPerspectiveForSelectionAsync(personId, BuiltInViewInfo.For(entityScope))
                : viewPerspectives.FirstOrDefault(viewPerspective => viewPerspective.View.BuiltInType == entityScope.BuiltInType && viewPerspective.BuiltInView.Kind is Tachyon.Data.BuiltInViewKind.Select);
            if (viewPerspective is not IFolioViewPerspective { BuiltInView.Kind: Tachyon.Data.BuiltInViewKind.Select } builtInViewPerspective)
                throw new InvalidOperationException($"could not pager for selection — {entityScope.BuiltInType} {entityScope.PersonId}");
            return await builtInViewPerspective.OpenPagerAsync();
        }

        public async ValueTask<ActionPreparation> PrepareActionAsync(Guid actionId, IReadOnlyList<Guid> rowIds)
        {
            ArgumentNullException.ThrowIfNull(rowIds);
            var action = await FindActionByIdAsync(actionId) ?? throw new InvalidOperationException();
            var command = await action.GetCommandAsync();
            var preparation = await command.PrepareAsync(rowIds, performOptions: null);
            return preparation;
        }

        async Task ProcessViewPerspectivesQueryChangesQueueAsync()
        {
            for (;;)
            {
                var element = await viewPerspectivesQueryChangesQueue.DequeueAsync();
                // Only (true, query, count) elements rebuild perspectives. Every element, whatever
                // its shape, still sets the completion event.
                if (element is (true, IObservableCollectionQuery<IViewPerspective> viewPerspectiveQuery, int expectedViewPerspectiveCount))
                {
                    await viewPerspectiveQuery.DiscardAsync();
                    var snapshot = viewPerspectiveQuery.Snapshot;
                    await synchronizationContext;
                    var selectionPerspectives = await GetSelectionPerspectivesAsync();
                    await synchronizationContext;
                    // Perspectives missing from the discarded query's snapshot are removed before
                    // setup, so setup does not see stale entries.
                    var stalePerspectivesToRemove = viewPerspectives.Except([.. snapshot]).ToList();
                    if (stalePerspectivesToRemove.Count != 0)
                        await RemoveViewPerspectivesAsync(stalePerspectivesToRemove);
                    await SetupWorkspaceViewPerspectivesAsync(expectedViewPerspectiveCount, selectionPerspectives);
                }
                // Waiters are released after each element. The event is never reset here.
                viewPerspectivesQueryChangesQueueComplete.Set();
            }
        }

        async Task RefreshTimingFormulasAsync()
        {
            await synchronizationContext;
            await timingChangesQueue.EnqueueAsync(new TimingFormulasRefresh());
        }

        async Task ProcessFormulaPatternDeletionsQueueAsync()
        {
            for (;;)
            {
                var formulaPatternDeletions = await formulaPatternDeletionsQueue.DequeueAsync();
                // Formula patterns are repaired before action patterns, and the enlistment is
                // completed last, so awaiters see both repairs done.
                await ReplaceDeletedEntitiesInFormulaPatternsAsync(formulaPatternDeletions.Entities);
                await ReplaceDeletedEntitiesInActionPatternsAsync(formulaPatternDeletions.Entities);
                formulaPatternDeletions.Enlistment.TrySetResult();
            }
        }

        async Task ProcessTimingChangesQueueAsync()
        {
            for (;;)
            {
                var element = await timingChangesQueue.DequeueAsync();
                switch (element)
                {
                    case TimingChange timingChange:
                        {
                            // The first non-null id, in the order time slice, assignment, work
                            // item, is compared with the current time slice id. A mismatch clears
                            // both formula observations so stale values are not shown.
                            if ((timingChange.TimeSliceId ?? timingChange.AssignmentId ?? timingChange.WorkItemId) != timingTimeSliceId)
                            {
                                if (timingLabelFormula?.Observation is not null)
                                    timingLabelFormula.Observation = null;
                                if (timingReadoutFormula?.Observation is not null)
                                    timingReadoutFormula.Observation = null;
                            }
                            break;
                        }
                    case TimingFormulasRefresh timingFormulasRefresh:
                        await ApplyTimingFormulasRefreshAsync();
                        // The completion is signalled after the refresh, so anyone awaiting it
                        // sees the rebuilt TimingFormulas.
                        timingFormulasRefresh.Completion.TrySetResult();
                        break;
                    case FolioTimingFormula timingFormula:
                        // The ids and matching observations are captured before moving to the UI
                        // context, so the check further down can tell whether either formula id
                        // changed while this element was handled.
                        var labelFormulaId = timingLabelFormulaId;
                        var readout = timingFormula == timingReadoutFormula?.RuntimeFormula ? timingReadoutFormula?.Observation : null;
                        var readoutFormulaId = timingReadoutFormulaId;
                        var label = timingFormula == timingLabelFormula?.RuntimeFormula ? timingLabelFormula?.Observation : null;
                        await synchronizationContext;
                        if (timingLabelFormula?.Observation is not null && timingReadoutFormula?.Observation is not null)
                        {
                            // The label is published only while its formula id is still the chosen
                            // Label formula. Otherwise its observation and id are cleared.
                            if (timingLabelFormulaId is null || !timingFormulaChoices.TryGetValue(Tachyon.Data.TimingFormulaKind.Label, out var currentLabelFormulaId) || currentLabelFormulaId != timingLabelFormulaId)
                            {
                                timingLabelFormula.Observation = null;
                                TimingLabelFormulaId = null;
                            }
                            else if (label is not null && timingLabelFormulaId is not null && TimingLabel != label)
                            {
                                OnPropertyChanging(nameof(TimingLabel));
                                TimingLabel = label;
                                OnPropertyChanged(nameof(TimingLabel));
                            }
                            if (timingReadoutFormulaId is null || !timingFormulaChoices.TryGetValue(Tachyon.Data.TimingFormulaKind.Readout, out var currentReadoutFormulaId) || currentReadoutFormulaId != timingReadoutFormulaId)
                            {
                                timingReadoutFormula.Observation = null;
                                TimingReadoutFormulaId = null;
                            }
                            else if (readout is not null && timingReadoutFormulaId is not null && TimingReadout != readout)
                            {
                                OnPropertyChanging(nameof(TimingReadout));
                                TimingReadout = readout;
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

        async Task ReplaceDeletedEntitiesInActionPatternsAsync(IReadOnlyList<IDynamoEntity> deletedEntities)
        {
            // The lock and all store calls share a 6-second timeout. If the lock is busy that
            // long, the cancellation is thrown.
            using var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(6));
            using var actionPatternsLock = await this.actionPatternsLock.LockAsync(cancellationTokenSource.Token);
            var session = await (await actionManager!.GetDynamoCoreAsync(cancellationTokenSource.Token)).UseAsync<IActionManager>(0, cancellationTokenSource.Token);
            var replacements = new Dictionary<Guid, ActionPattern>();
            await foreach (var actionPattern in session.GetAllAsync(cancellationTokenSource.Token))
            {
                // Patterns without a Guid or a string pattern value are skipped. The slice drops
                // the first and last characters, so the value needs at least two.
                if (actionPattern.GetValue(Tachyon.Data.EntityValueTrait.Guid.Key)!.Value is not Guid guid || actionPattern.GetValue(EntityValueTraitActionPattern.Key) is not IDynamoValue<string> actionPatternValue || actionPatternValue.Value[1..^1] is not string actionPatternText)
                    continue;
                var replacement = await session.ReplaceDeletedEntitiesAsync(actionPattern, deletedEntities, cancellationTokenSource.Token);
                if (replacement is not null)
                    replacements[guid] = replacement;
            }
            if (replacements.Count is 0)
                return;
            await synchronizationContext;
            foreach (var replacement in replacements)
            {
                var pattern = replacement.Value;
                // Every replaced pattern must be in actionPatterns. Otherwise the loop throws
                // after saving earlier replacements.
                var actionPattern = actionPatterns.FirstOrDefault(a => a.Id == replacement.Key) ?? throw new InvalidOperationException();
                await using (dataStore.WithChangeSetCreationOptions(perspectivePersonId))
                    await dataStore.SaveActionPatternAsync(actionPattern.Id, pattern.Expression, pattern.InitializationReferences);
                actionPattern.Expression = pattern.Expression;
                actionPattern.InitialRowIds = pattern.InitialRowIds;
                actionPattern.InitialReferences = pattern.InitialReferences;
                actionPattern.InitializationReferences = pattern.InitializationReferences;
            }
        }

        async Task ReplaceDeletedEntitiesInFormulaPatternsAsync(IReadOnlyList<IDynamoEntity> deletedEntities)
        {
            using var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(6));
            using var formulaPatternsLock = await this.formulaPatternsLock.LockAsync(cancellationTokenSource.Token);
            var session = await (await dynamoCore.UseAsync<IFormulaPatternManager>(0, cancellationTokenSource.Token)).GetSessionAsync(cancellationTokenSource.Token);
            var replacements = new Dictionary<Guid, FormulaPattern>();
            await foreach (var formulaPattern in session.GetAllAsync(cancellationTokenSource.Token))
            {
                // Patterns are repaired only if they have a Guid and a formula point value and
                // load to a Formula.
                if (formulaPattern.GetValue(Tachyon.Data.EntityValueTrait.Guid.Key)!.Value is not Guid guid || formulaPattern.GetValue(Tachyon.Data.EntityValueTrait.Point.Key)!.Value is not (IFormulaNode or Formula) || await formulaPattern.LoadFormulaAsync(new FolioDynamoValueConversions(this), cancellationTokenSource.Token) is not Formula formula)
                    continue;
                var replacement = await session.ReplaceDeletedEntitiesAsync(formulaPattern, deletedEntities, cancellationTokenSource.Token);
                if (replacement is not null)
                    replacements[guid] = replacement;
            }
            if (replacements.Count is 0)
                return;
            await synchronizationContext;
            foreach (var replacement in replacements)
            {
                var pattern = replacement.Value;
                var formulaPattern = formulaPatterns.FirstOrDefault(a => a.Id == replacement.Key) ?? throw new InvalidOperationException();
                await using (dataStore.WithChangeSetCreationOptions(perspectivePersonId))
                    await dataStore.SaveFormulaPatternAsync(formulaPattern.Id, pattern.Expression.Normalized(false));
                formulaPattern.Expression = pattern.Expression;
                if (pattern.Kind != formulaPattern.Kind)
                {
                    formulaPattern.Kind = pattern.Kind;
                    formulaPattern.IsCollection = formulaPattern.Kind.IsCollection();
                }
                // The value type follows the kind: Integer is long, Real is double, Boolean is
                // bool, Assignment is object, DateTimeOffset and Timeframe map to themselves, and
                // anything else is string.
                if (!object.Equals(pattern.Expression, formulaPattern.Value))
                    formulaPattern.Value = new Formula(pattern.Expression, formulaPattern.Kind is Tachyon.Data.FormulaKind.Integer ? typeof(long) : formulaPattern.Kind is Tachyon.Data.FormulaKind.Real ? typeof(double) : formulaPattern.Kind is Tachyon.Data.FormulaKind.Boolean ? typeof(bool) : formulaPattern.Kind is Tachyon.Data.FormulaKind.Assignment ? typeof(object) : formulaPattern.Kind is Tachyon.Data.FormulaKind.DateTimeOffset ? typeof(DateTimeOffset) : formulaPattern.Kind is Tachyon.Data.FormulaKind.Timeframe ? typeof(Timeframe) : typeof(string));
            }
        }

        public async ValueTask ResolveAwayAsync(AwayResolution resolution, string? reason = null)
        {
            var endingData = await Away!.ResolveEndingAsync(resolution, reason);
            await synchronizationContext;
            if (endingData is null)
                return;
            OnPropertyChanging(nameof(Away));
            Away = null;
            OnPropertyChanged(nameof(Away));
            AwayReturned = null;
            IsAwayReportPending = true;
            isAwayDeferred = false;
            var now = DateTimeOffset.Now;
            var placed = endingData.Placed;
            PersonAway? awayHandlingNewAway = null;
            // A placed ending is handled as a new away only if its period fully covers now, or
            // covers now shifted by part of the period's length. The shift uses only the Minutes,
            // Seconds and Milliseconds components of Duration, not the whole span. For a 1h30m20s
            // period the shift is 30m20s, because the hour is not included.
            if (placed is not null && (placed.Period.IsEntirely(now) || placed.Period.IsEntirely(now + new TimeSpan(0, placed.Period.Duration.Minutes, placed.Period.Duration.Seconds, 0, placed.Period.Duration.Milliseconds))))
            {
                // The new away is stored with an open end (MaxValue) and deferred, so the person
                // counts as away until they return or resolve it again.
                var newAway = await dataStore.ResolveAwayEndingAsync(isDeferred: true, DateTimeOffset.MaxValue, new DatedDuration(endingData.Contents.RelativeTo, endingData.Contents.Duration), endingData.Contents.NameExpression, endingData.Contents.Reason, endingData.Placed.BetweenRange, [.. endingData.Placed.Period.GetImportationTemplatesWithPlacement(endingData.Placed.Period.Duration, endingData.Placed.PinToIndex, endingData.Placed.IsRequirement, endingData.Contents.TimeSlice, endingData.Placed.BetweenRange, endingData.Contents.WorkItemName, endingData.Contents.Person, endingData.Contents.PersonId, endingData.Contents.Stamp, endingData.Contents.Reason, endingData.Contents.HighPriority)]);
                // The stored away is read back at 'now' so the handled instance carries the
                // person, start, return target and reason the store actually recorded.
                if (await newAway.OpenSession().GetPersonAwayAsync(newAway.PersonId, now) is PersonAway personAway)
                    awayHandlingNewAway = new PersonAway(newAway, personAway.PersonId, personAway.From, personAway.ReturningTo, personAway.Reason);
            }
            else
                await dataStore.ResolveAwayEndingAsync(endingData, isDeferred: true);
            // The refresh runs before the new away is handled and published, so the session state
            // is current when Away becomes non-null again.
            await RefreshAsync();
            if (awayHandlingNewAway is not null)
            {
                await awayHandlingNewAway.HandleAsync();
                // The field is set before the change notification and again through the property,
                // so handlers see the same instance whichever one they read.
                away = awayHandlingNewAway;
                OnPropertyChanging(nameof(Away));
                Away = away = awayHandlingNewAway;
                OnPropertyChanged(nameof(Away));
            }
        }

        public async ValueTask ResumeAwayAsync()
        {
            PersonAway? awayToResume;
            // Away is read under the gate, and the resume itself runs outside it.
            using (awayGate.EnterScope())
                awayToResume = away;
            if (awayToResume is null)
                return;
            await awayToResume.ResumeAsync();
            await synchronizationContext;
            away = null;
            OnPropertyChanging(nameof(Away));
            Away = null;
            OnPropertyChanged(nameof(Away));
            isAwayDeferred = false;
            IsAwayReportPending = true;
            // A refresh runs only while a session is running, because EndSessionAsync clears the
            // person id.
            if (perspectivePersonId != Guid.Empty)
                _ = RefreshAsync();
        }

        public async ValueTask ReturnAsync(DateTimeOffset returned)
        {
            // With no stored away, only local state is cleared. AwayReturned and the report flag
            // stay as they were.
            var currentAway = await dataStore.OpenSession().GetPersonAwayAsync(perspectivePersonId);
            if (currentAway is null)
            {
                await synchronizationContext;
                away = null;
                OnPropertyChanging(nameof(Away));
                Away = null;
                OnPropertyChanged(nameof(Away));
                return;
            }
            await using (dataStore.WithChangeSetCreationOptions(perspectivePersonId))
                await dataStore.OpenDynamoSession().ApplyChangeSetsAsync([new CreateDynamoValueDynamoChangeSet(FolioDynamoBuiltInTypes.CreateValue(Tachyon.Data.EntityValueTrait.OwnerPoint.Key, new Tachyon.Data.PersonReference(perspectivePersonId)), new TraitFormulaMap(Tachyon.Data.EntityValueTrait.AwayUntil.Key.CreateValue(returned.TruncatedToSecond())))]);
            await synchronizationContext;
            away = null;
            OnPropertyChanging(nameof(Away));
            Away = null;
            OnPropertyChanged(nameof(Away));
            AwayReturned = returned;
            IsAwayReportPending = true;
            isAwayDeferred = false;
            _ = RefreshAsync();
        }

        public async ValueTask SaveActionPatternAsync(ActionPattern pattern)
        {
            ArgumentNullException.ThrowIfNull(pattern);
            using (await actionPatternsLock.LockAsync())
                await using (dataStore.WithChangeSetCreationOptions(perspectivePersonId))
                {
                    var id = await dataStore.SaveActionPatternAsync(pattern.Id, ActionPatternCommand.SuppressPodMarkup(pattern.Expression), pattern.InitialReferences);
                    pattern.Id = id;
                }
        }

        public async ValueTask SaveCopyAsFolioAsync(Stream destination)
        {
            ArgumentNullException.ThrowIfNull(destination);
            if (!CanSaveCopyAsFolio)
                throw new InvalidOperationException("cannot save a copy of a Folio that does not contain data");
            var data = await SaveFolioAsync(await dataStore.PageDownAsync());
            await using var compressedStream = new GZipStream(destination, CompressionMode.Compress);
            await JsonSerializer.SerializeAsync(compressedStream, data);
        }

        public async ValueTask SaveFormulaPatternAsync(FormulaPattern pattern)
        {
            ArgumentNullException.ThrowIfNull(pattern);
            using (await formulaPatternsLock.LockAsync())
                await using (dataStore.WithChangeSetCreationOptions(perspectivePersonId))
                    await dataStore.SaveFormulaPatternAsync(pattern.Id, pattern.Expression.Normalized(false));
        }

        async Task<(PresetDocument, IReadOnlyList<PresetFault>)> ReadAndCheckPresetAsync(Stream preset)
        {
            try
            {
                var document = await PresetDocument.FromStreamAsync(preset);
                IReadOnlyList<PresetFault> faults = await document.CheckAsync(dynamoCore);
                return (document, faults);
            }
            catch (SoftwareMismatchException ex)
            {
                // On a read failure the document is null and the fault list explains why. Callers
                // must check faults before using the document.
                return (null!, [new Tachyon.Data.PresetVersionMismatchFault(ex.Expected.ToString(), ex.Found.ToString())]);
            }
            catch (Exception ex)
            {
                return (null!, [new UnexpectedPresetFault(ex.Message)]);
            }
        }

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
                var (presetDocument, faults) = await ReadAndCheckPresetAsync(preset);
                // Warnings and lower severities do not stop setup. Only Error and Critical do.
                if (faults.FirstOrDefault(fault => fault.Severity is Tachyon.Data.PresetFaultSeverity.Error or Tachyon.Data.PresetFaultSeverity.Critical) is PresetFault error)
                    throw new InvalidOperationException($"preset is not valid — {error}");
                await SetupAsync(personName, presetDocument, perspectivePersonId: Guid.Empty);
            }
        }

        public async ValueTask<Grindstone4ImportResult> SetupWorkspaceAsync(Grindstone4Database database, Stream preset)
        {
            ArgumentNullException.ThrowIfNull(database);
            ArgumentNullException.ThrowIfNull(preset);
            if (!preset.CanRead)
                throw new InvalidOperationException("preset stream is in an unexpected state");
            if (await IsWorkspaceSetupAsync())
                throw new InvalidOperationException("workspace has already been setup");
            var (document, faults) = await ReadAndCheckPresetAsync(preset);
            if (faults.FirstOrDefault(fault => fault.Severity is Tachyon.Data.PresetFaultSeverity.Error or Tachyon.Data.PresetFaultSeverity.Critical) is PresetFault fault)
                throw new InvalidOperationException($"preset is not valid — {fault}");
            var plan = await Folio.CreateTimecardGrindstone4ImportPlanAsync(database, document);
            // Exactly one Self person must be in the plan, or Single throws.
            await SetupAsync((from person in plan.PresetDocument.People where person.Value.PersonFlag is Tachyon.Data.PersonFlag.Self select person.Value.Name).Single(), plan.PresetDocument, plan.PerspectivePersonId);
            if (plan.ActivityStatusPatch?.HomeActionId is Guid actionId)
                await actionManager!.SaveMetadatumAsync(new Tachyon.Data.WorkspaceMetadatum(plan.ActivityStatusPatch.Id, actionId));
            return plan.Result;
        }

        async Task SetupAsync(string personName, PresetDocument? presetDocument, Guid perspectivePersonId)
        {
            // Store setup is written with global change-set options. The status and action
            // managers are created with empty change sets before any person exists.
            await using (dataStore.WithChangeSetCreationOptions(global: true))
            {
                var statusManagerFolioId = GetWorkspaceFolioId();
                await (await dynamoCore.UseAsync<IStatusManager>(statusManagerFolioId)).ApplyChangeSetsAsync([]);
                {
                    var setupActionManager = await dynamoCore.UseAsync<IActionManager>(statusManagerFolioId);
                    await setupActionManager.ApplyChangeSetsAsync([]);
                    await setupActionManager.SaveMetadatumAsync(new Tachyon.Data.WorkspaceMetadatum() { ActivityStatusId = default });
                }
                // With no person id, a Self person is created and its id becomes the perspective.
                if (perspectivePersonId == Guid.Empty)
                {
                    var person = new Person(perspectivePersonId, Guid.Empty, DateTimeOffset.Now, personName, Tachyon.Data.PersonFlag.Self);
                    perspectivePersonId = person.Id;
                    await using (dataStore.WithChangeSetCreationOptions())
                        await dataStore.SavePersonAsync(person);
                }
            }
            PerspectivePersonId = perspectivePersonId;
            var statuses = new List<IPersonStatus>();
            var statusManager = this.statusManager ?? throw new InvalidOperationException();
            var personStatuses = this.personStatuses;
            // Observed person statuses are used when present. Otherwise the statuses are rebuilt,
            // and the timing ids are read from the Timing status.
            if (personStatuses is not null)
            {
                observedPersonStatuses = await personStatuses.GetAllAsync();
                statuses.Clear();
                foreach (var status in observedPersonStatuses)
                    statuses.Add(status);
            }
            else
                foreach (var definition in await statusManager.GetAllDefinitionsAsync())
                {
                    var status = await statusManager.UpdateStatusOccurrencesAsync(definition.Id, perspectivePersonId);
                    statuses.Add(status);
                    if (definition.Id == BuiltInStatus.Timing.Id)
                    {
                        timingWorkItemId = statuses.OfType<StandardPersonStatusWithValue<DynamoWorkItemStatusValue>>().FirstOrDefault(status => status.PersonId == perspectivePersonId && status.Definition.Id == BuiltInStatus.Timing.Id)?.CurrentValue.WorkItemId;
                        timingTimeSliceId = statuses.OfType<StandardPersonStatusWithValue<DynamoTimeSliceStatusValue>>().FirstOrDefault(status => status.PersonId == perspectivePersonId && status.Definition.Id == BuiltInStatus.Timing.Id)?.CurrentValue.TimeSliceId;
                        timingAssignmentId = statuses.OfType<StandardPersonStatusWithValue<DynamoAssignmentStatusValue>>().FirstOrDefault(status => status.PersonId == perspectivePersonId && status.Definition.Id == BuiltInStatus.Timing.Id)?.CurrentValue.AssignmentId;
                    }
                }
        }

        public async ValueTask SetDashboardTilesAsync(IReadOnlyList<IDashboardTile> tiles)
        {
            ArgumentNullException.ThrowIfNull(tiles);
            using var scope = await dashboardLock.LockAsync();
            await using var session = dataStore.WithChangeSetCreationOptions(perspectivePersonId, mergeIds: true);
            var storedTile = await session.FindTileAsync(Folio.Instance.DashboardTilesTileId) ?? (Folio.Instance.DashboardTilesTile = await session.CreateVisualSettingForAreaAsync(Folio.Instance.DashboardTilesAreaId));
            var visibleViewIds = new HashSet<Guid>();
            var visibleStatusIds = new HashSet<Guid>();
            // The passed tiles come first, so DistinctBy keeps them over stored tiles with the
            // same id.
            var combinedDashboardTiles = tiles.Concat(StoredDashboardTilesInspection.GetStoredTiles(storedTile)).DistinctBy(tile => tile.Id).ToArray();
            foreach (var tile in combinedDashboardTiles)
            {
                // Formula tiles that are not alerting do not turn any alerting on.
                if (tile is FormulaDashboardTile { IsAlerting: null or false })
                    continue;
                if (!viewPerspectives.OfType<IFolioViewPerspective>().Any(viewPerspective => viewPerspective.ViewId == tile.ViewId))
                    continue;
                // Formula tiles with value formulas alert their view, and other tiles alert a
                // status under the same id.
                if (tile is FormulaDashboardTile { ValueFormulas: { Count: > 0 } })
                    visibleViewIds.Add(tile.ViewId);
                else
                    visibleStatusIds.Add(tile.ViewId);
            }
            foreach (var viewId in visibleViewIds)
                await viewManager.SetAlertingAsync(viewId, true);
            foreach (var statusId in visibleStatusIds)
                await statusManager!.SetAlertingAsync(statusId, true);
            // Only SelectAll perspectives are changed. Those not in the visible set are switched
            // off when they are currently alerting.
            foreach (var viewPerspective in viewPerspectives.OfType<ViewPerspective>())
            {
                if (viewPerspective.View.SelectViewId != Tachyon.Data.BuiltInView.SelectAll.Id)
                    continue;
                var viewId = viewPerspective.View.Id;
                if (visibleViewIds.Contains(viewId))
                    await viewPerspective.View.SetAlertingAsync(true, default);
                else if (viewPerspective.View.IsAlerting is true)
                    await viewPerspective.View.SetAlertingAsync(false, default);
            }
            // The finally block brings the local collection in line with the passed tiles even if
            // applying the session throws.
            try
            {
                Folio.Instance.PinnedTiles = tiles;
                OnPropertyChanged(nameof(DashboardTiles));
                _ = await session.ApplyAsync();
            }
            finally
            {
                // Tiles to add are computed before removals, and each change runs on the UI
                // context.
                var remainingTilesToPin = tiles.Where(tile => !DashboardTiles.Contains(tile)).ToList();
                foreach (var removedDashboardTile in DashboardTiles.Where(tile => !tiles.Contains(tile)).ToList())
                {
                    await synchronizationContext;
                    dashboardTiles.Remove(removedDashboardTile);
                }
                foreach (var tile in remainingTilesToPin)
                {
                    await synchronizationContext;
                    dashboardTiles.Add(tile);
                }
            }
        }

        public async ValueTask SetDefaultWorkScheduleAsync(WorkSchedule schedule)
        {
            using (dataStore.WithChangeSetCreationOptions(Folio.DefaultSchedulingGroupId, perspectivePersonId))
            {
                var changes = DynamoCollectionChanges.Create(FolioDynamoBuiltInTypes.CreateValue(EntityValueTrait.Key.Key, schedule.Id.WithGuidQueryTextAnd([]), [new(schedule, default)]), DynamoChanges.Reset.Instance);
                await dataStore.OpenDynamoSession().ApplyChangeSetsAsync([new CreateDynamoEntityDynamoChangeSet(FolioDynamoBuiltInTypes.WorkScheduleEntry, FolioDynamoBuiltInTypes.ToTraitChangeMaps((EntityValueTrait.Key.Key.TypedText[$"◊{schedule.Id:B}"][default], EntityValueTraitKey.Point)).Concat([new CreateTypedDynamoValueTraitChangeMap<WorkSchedule>(ScheduleListTraitValue.Key, changes)])), new DeleteDynamoEntityDynamoChangeSet(FolioDynamoBuiltInTypes.FindEntity, FolioDynamoBuiltInTypes.ToTraitChangeMaps((FolioDynamoBuiltInTypes.LongTraitValue.Key.TypedText[FolioDynamoBuiltInTypes.WorkScheduleEntry.Key][true], EntityValueTraitKey.Point)))]);
            }
        }

        public async ValueTask SetStatusAlertingAsync(Guid statusId, bool? isAlerting)
        {
            var isSet = await statusManager!.SetAlertingAsync(statusId, isAlerting is true);
            await synchronizationContext;
            // Get must find a tile with this key, and its alerting follows the requested value
            // even if the store returned false.
            dashboardTiles.Get(tile => tile.EntityKey == statusId).IsAlerting = isAlerting;
        }

        public async ValueTask SetSwitchViewAsync(Guid? viewId)
        {
            if (perspectivePersonId == Guid.Empty)
                throw new InvalidOperationException("cannot switch view without a person perspective");
            using var scope = await dashboardLock.LockAsync();
            var originalSwitchViewId = SwitchViewId;
            // Among time-slice Select perspectives, the first one matching the requested id stops
            // the loop. A current switch view that belongs to another one is cleared before that.
            foreach (var potentialViewPerspective in viewPerspectives.OfType<IFolioViewPerspective>().Where(viewPerspective => viewPerspective.View.BuiltInType is BuiltInType.TimeSlice && viewPerspective.BuiltInView.Kind is Tachyon.Data.BuiltInViewKind.Select))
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
            await synchronizationContext;
            OnPropertyChanging(nameof(SwitchViewId));
            SwitchViewId = viewId;
            OnPropertyChanged(nameof(SwitchViewId));
            // Stored choices are updated only on a real change, and the call is not awaited.
            if (originalSwitchViewId != viewId)
                _ = UpdateTimingFormulaChoicesInStorageAsync();
        }

        public async ValueTask SetTimingFormulaAsync(Guid timingFormulaId)
        {
            Trace.TraceInformation($"Tachyon Folio chose timing formula {timingFormulaId}.");
            await synchronizationContext;
            var timingFormula = folioTimingFormulas.TryGetValue(timingFormulaId, out var folioTimingFormula) ? folioTimingFormula : null;
            if (timingFormula is null)
                return;
            // A Readout choice uses the first element of the choices sequence, and any other kind
            // uses the second. If the element is missing, null is enqueued.
            var defaults = timingFormula.Definition.Kind is TimingFormulaKind.Readout ? timingFormulaChoices.Select(choice => TimingFormulaChanges.GetCollectionChanges(TimingFormulaChanges.Reset.Instance, choice.Key == timingFormula.Definition.Kind ? TimingFormulaChanges.Set.Create(timingFormula.Definition.Id) : TimingFormulaChanges.Reset.Instance)).ElementOrDefault() : timingFormulaChoices.Select(choice => TimingFormulaChanges.GetCollectionChanges(TimingFormulaChanges.Reset.Instance, choice.Key == timingFormula.Definition.Kind ? TimingFormulaChanges.Set.Create(timingFormula.Definition.Id) : TimingFormulaChanges.Reset.Instance)).ElementAtOrDefault(1);
            await timingChangesQueue.EnqueueAsync(defaults!);
            await RefreshTimingAsync();
            // After the refresh, the formula's setter is applied to its monitor's current value.
            timingFormula.SetValue((FolioViewEntryValue?)timingFormula.Monitor.Subject.Value);
        }

        async ValueTask<(IReadOnlyList<IDynamoChangeSet> ChangeSets, BuiltInType BuiltInType, Guid TimeContainingPersonId)> FindTimingSubjectAsync(BuiltInType builtInType, Guid entityId)
        {
            // Status and attribute subjects make sure the timing person's Person perspective is
            // refreshed first.
            if (builtInType is BuiltInType.Status || builtInType is BuiltInType.Attribute)
                await viewPerspectives.OfType<ViewPerspective>().First(viewPerspective => viewPerspective.View.BuiltInType is BuiltInType.Person && viewPerspective.View.PersonId == timingPersonId).EnsureRefreshedAsync();
            switch (builtInType)
            {
                // A paycode with an owner is timed under that owner instead of the timing person.
                case BuiltInType.Paycode when await dataStore.OpenSession().FindEntityComponentValueAsync(entityId, EntityValueTrait.Owner) is IPersonReferenceTraitValue ownerValue && ownerValue.Value.Flatten() is Guid ownerId:
                    return ([await dataStore.OpenSession().FindEntityComponentValueAsync(entityId, EntityValueTrait.Key)!], BuiltInType.Paycode, ownerId);
                case BuiltInType.Timing:
                    // For timing, the last map of the Hist status view decides. Time slice and
                    // paycode change sets are used when it holds a timing status, and the entity's
                    // point otherwise.
                    var finalFormulaMaps = await viewPerspectives.OfType<ViewPerspective>().First(viewPerspective => viewPerspective.View.BuiltInType is BuiltInType.Status && viewPerspective.View.Id == BuiltInView.Hist.Id).Montage.FormulaMaps.ToArrayAsync();
                    var finalFormulaMap = finalFormulaMaps.LastOrDefault();
                    var finalValue = finalFormulaMap?.Map.Values.OfType<StatusValue>().FirstOrDefault(value => value.Kind is Tachyon.Data.StatusKind.Timing);
                    var finalTimeSlice = finalValue is null ? null : (IReadOnlyList<IDynamoChangeSet>?)await dataStore.OpenSession().FindTimeSliceAndMatchingPaycodeChangeSetsAsync(builtInType);
                    return (finalTimeSlice ?? [await dataStore.OpenSession().FindEntityComponentValueAsync(entityId, EntityValueTrait.Point)!], finalTimeSlice is null ? BuiltInType.TimeSlice : BuiltInType.Status, timingPersonId);
                default:
                    return ([await dataStore.OpenSession().FindEntityComponentValueAsync(entityId, EntityValueTrait.Point)!], builtInType, timingPersonId);
            }
        }

        public async ValueTask<bool> SetUserViewParameterValueAsync(IViewParameter viewParameter, IViewEntryValue value)
        {
            ArgumentNullException.ThrowIfNull(viewParameter);
            ArgumentNullException.ThrowIfNull(value);
            var viewParameterId = viewParameter.Id;
            var viewParameterDefinition = await viewManager.FindParameterAsync(viewParameterId) ?? throw new InvalidOperationException($"unable to find view parameter ({viewParameterId:B})");
            if (await viewManager.TrySetUserViewParameterValueAsync(viewParameterId) is not IViewParameterValueStorage viewParameterValueStorage)
                return false;
            await synchronizationContext;
            try
            {
                // A query parameter is handled through the perspectives query when nothing is
                // stored or the stored formula equals the new one.
                if (viewParameterDefinition.IsQueryParameter && (viewParameterValueStorage.QueryFormula is null || await viewParameterValueStorage.QueryFormula.EqualsAsync(value.Formula)))
                {
                    bool? isQueryParameterProperty = viewPerspectivesQuery is not null && await viewPerspectivesQuery!.TryUpdateStaticArgumentAsync(p => p.Name == viewParameterDefinition.FoundItemName, value.Formula);
                    if (isQueryParameterProperty is true)
                    {
                        Trace.TraceInformation($"Tachyon Folio updated view parameter value formula to {value.Formula.NormalizedText}.");
                        await RefreshAsync();
                        return true;
                    }
                    Trace.TraceInformation($"Tachyon Folio is setting view parameter value formula to {value.Formula.NormalizedText}.");
                    // If the query could not say, the definition's QueryPropertyWasSet flag
                    // decides whether a rebuild is enough.
                    isQueryParameterProperty ??= viewParameterDefinition.QueryPropertyWasSet;
                    await SetupWorkspaceViewPerspectivesAsync(expectedViewPerspectiveCount: null);
                    if (isQueryParameterProperty is true)
                        return true;
                }
                // Other cases write the Value property by reflection on the storage's concrete
                // type.
                var viewParameterValueStorageProperty = viewParameterValueStorage.GetType().GetProperty(nameof(IViewParameterValueStorage.Value))!;
                viewParameterValueStorageProperty.SetValue(viewParameterValueStorage, value);
            }
            finally
            {
                // The refresh in finally runs on every exit, including after the refresh on the
                // early-return path.
                await RefreshAsync();
            }
            return true;
        }

        public async ValueTask SetViewAlertingAsync(Guid viewId, bool? isAlerting)
        {
            var alertingViewPersepective = await viewManager.FindPerspectiveForViewIdAsync(viewId);
            var isSet = await alertingViewPersepective!.View.SetAlertingAsync(isAlerting is true, cancellationToken: default);
            await synchronizationContext;
            dashboardTiles.Get(tile => tile.ViewId == viewId).IsAlerting = isAlerting;
        }

        public async ValueTask SetWorkScheduleAsync(WorkSchedule schedule, Guid? personId = null)
        {
            ArgumentNullException.ThrowIfNull(schedule);
            await using (dataStore.WithChangeSetCreationOptions(personId: personId))
            {
                var changes = DynamoCollectionChanges.Create(FolioDynamoBuiltInTypes.CreateValue(EntityValueTrait.Key.Key, schedule.Id.WithGuidQueryTextAnd([]), [new(schedule, default)]), DynamoChanges.Reset.Instance);
                await dataStore.OpenDynamoSession().ApplyChangeSetsAsync([new CreateDynamoEntityDynamoChangeSet(FolioDynamoBuiltInTypes.WorkScheduleEntry, FolioDynamoBuiltInTypes.ToTraitChangeMaps((EntityValueTrait.Key.Key.TypedText[$"◊{schedule.Id:B}"][default], EntityValueTraitKey.Point)).Concat([new CreateTypedDynamoValueTraitChangeMap<WorkSchedule>(ScheduleListTraitValue.Key, changes)])), new DeleteDynamoEntityDynamoChangeSet(FolioDynamoBuiltInTypes.FindEntity, FolioDynamoBuiltInTypes.ToTraitChangeMaps((FolioDynamoBuiltInTypes.LongTraitValue.Key.TypedText[FolioDynamoBuiltInTypes.WorkScheduleEntry.Key][true], EntityValueTraitKey.Point)))]);
            }
        }

        public async ValueTask<IEntityEditor> StartCreatingEntityAsync(IEntityScope scope, IReadOnlyDictionary<IntrinsicValue, object?>? defaults = null)
        {
            ArgumentNullException.ThrowIfNull(scope);
            var creator = lifetimeScope.Resolve<EntityCreator.Factory>()(scope.BuiltInType, scope.PersonId, defaults);
            await creator.EnsureReadyAsNewEntityAsync();
            return creator;
        }

        public async ValueTask<IViewEditor> StartCreatingViewAsync(IEntityScope scope)
        {
            ArgumentNullException.ThrowIfNull(scope);
            var perspective = scope.PersonId is Guid personId
                ? await CreateViewPerspectiveForSelectionAsync(personId, BuiltInViewInfo.For(scope), saveView: false)
                : viewPerspectives.FirstOrDefault(viewPerspective => viewPerspective.View.BuiltInType == scope.BuiltInType && viewPerspective.BuiltInView.Kind is Tachyon.Data.BuiltInViewKind.Select);
            if (perspective is not IFolioViewPerspective folioViewPerspective || folioViewPerspective.BuiltInView.Kind is not Tachyon.Data.BuiltInViewKind.Select)
                throw new InvalidOperationException($"could not create view for {scope.BuiltInType} {scope.PersonId}");
            var creator = lifetimeScope.Resolve<ViewCreator.Factory>()(folioViewPerspective);
            await creator.EnsureReadyAsNewViewAsync();
            return creator;
        }

        public async ValueTask<IGapDetector> StartDetectingGapsAsync(Guid? personId = null)
        {
            var schedule = await GetWorkScheduleAsync(personId ?? perspectivePersonId);
            return lifetimeScope.Resolve<GapDetector.Factory>()(schedule);
        }

        public async ValueTask<IViewEditor> StartDuplicatingViewAsync(Guid viewId)
        {
            var creator = lifetimeScope.Resolve<ViewCreator.Factory>()(viewId);
            await creator.EnsureReadyAsNewViewAsync();
            return creator;
        }

        public async ValueTask<IActionsEditor> StartEditingActionsAsync()
        {
            var editor = lifetimeScope.Resolve<ActionsEditor.Factory>()();
            await editor.EnsureReadyAsync();
            return editor;
        }

        public async ValueTask<IStatusesEditor> StartEditingStatusesAsync()
        {
            var editor = lifetimeScope.Resolve<StatusesEditor.Factory>()();
            await editor.EnsureReadyAsync();
            return editor;
        }

        public ValueTask<ITimeframeEditor> StartEditingTimeframeAsync(Guid timeSliceId) =>
            StartEditingTimeframeAsync(new() { TimeSliceId = timeSliceId });

        public ValueTask<ITimeframeEditor> StartEditingTimeframeAsync(Guid personId, DateTimeOffsetRange range) =>
            StartEditingTimeframeAsync(new() { PersonId = personId, Range = range });

        async ValueTask<ITimeframeEditor> StartEditingTimeframeAsync(TimeframeEditorOptions options)
        {
            var editor = lifetimeScope.Resolve<TimeframeEditor.Factory>()(options);
            await editor.EnsureReadyAsync();
            return editor;
        }

        public async ValueTask<ITimingFormulasEditor> StartEditingTimingFormulasAsync()
        {
            var editor = lifetimeScope.Resolve<TimingFormulasEditor.Factory>()();
            await editor.EnsureReadyAsync();
            return editor;
        }

        public async ValueTask<IMergeEditor> StartMergingTimeSlicesAsync(IReadOnlyList<Guid> timeSliceIds)
        {
            ArgumentNullException.ThrowIfNull(timeSliceIds);
            var merger = lifetimeScope.Resolve<TimelineMerger.Factory>()(timeSliceIds);
            await merger.EnsureReadyAsync();
            return merger;
        }

        public async ValueTask<IEntityEditor> StartModifyingEntitiesAsync(IEntityScope scope, IReadOnlyList<Guid> entityIds)
        {
            ArgumentNullException.ThrowIfNull(scope);
            var modifier = lifetimeScope.Resolve<EntityModifier.Factory>()(scope.BuiltInType, entityIds);
            await modifier.EnsureReadyAsExistingEntitiesAsync();
            return modifier;
        }

        public async ValueTask<IViewEditor> StartModifyingViewAsync(Guid viewId)
        {
            var modifier = lifetimeScope.Resolve<ViewModifier.Factory>()(viewId);
            await modifier.EnsureReadyAsExistingViewAsync();
            return modifier;
        }

        public async ValueTask<ITimeframeEditor> StartResolvingAwayAsync()
        {
            var editor = await StartEditingTimeframeAsync(timingTimeSliceId!.Value);
            return editor;
        }

        public ValueTask StartSessionAsync() =>
            ValueTask.CompletedTask;

        public async ValueTask StartTimingAsync(IEntityScope scope, Guid entityId, string? reason = null)
        {
            await synchronizationContext;
            if (viewPerspectives.FirstOrDefault(viewPerspective => viewPerspective.View.BuiltInType == scope.BuiltInType && viewPerspective.View.Id == BuiltInView.SelectSingle.Id) is not IFolioViewPerspective viewPerspective)
                throw new InvalidOperationException();
            await viewPerspective.Divert(entityId, isOrderingRootIncluded: false, setAsExecutedAction: true, reference: Reference.AbsoluteZero, highPriority: true, reason: reason);
            await RefreshAsync();
        }

        public async ValueTask StopTimingAsync(string? reason = null)
        {
            await synchronizationContext;
            if (viewPerspectives.FirstOrDefault(viewPerspective => viewPerspective.BuiltInView.View.BuiltInType is BuiltInType.TimeSlice && viewPerspective.BuiltInView.View.Id == BuiltInView.Pick.Id) is not IFolioViewPerspective viewPerspective)
                throw new InvalidOperationException();
            await viewPerspective.Divert(null, isOrderingRootIncluded: false, setAsExecutedAction: false, reference: Reference.AbsoluteZero, highPriority: true, reason: reason);
            TimingResumedFrom = null;
            await RefreshAsync();
        }

        public async ValueTask TerminateAsync()
        {
            // The UI context is awaited only when the current thread does not hold the away gate.
            if (!awayGate.IsHeldByCurrentThread)
                await synchronizationContext;
            OnPropertyChanging(nameof(Away));
            Away = null;
            OnPropertyChanged(nameof(Away));
            away = null;
        }

        public Task WaitForSessionEndedAsync() => sessionEnded.WaitAsync();

        sealed record FormulaPatternDeletions
        {
            public required IReadOnlyList<IDynamoEntity> Entities { get; init; }
            public TaskCompletionSource Enlistment { get; init; } = new();
        }

        sealed record TimingChange
        {
            public Guid? TimeSliceId { get; init; }
            public Guid? AssignmentId { get; init; }
            public Guid? WorkItemId { get; init; }
        }

        sealed record TimingFormulasRefresh
        {
            public TaskCompletionSource Completion { get; init; } = new();
        }

        sealed class TimingFormula
        {
            IFormulaNode? formula;

            public TimingFormula(Action<IViewEntryValue> setValue) => SetValue = setValue;

            public IFormulaNode? Formula
            {
                get => formula;
                set => formula = value;
            }

            public FolioViewEntryValue? Observation { get; set; }
            public IRuntimeFormulaNode? RuntimeFormula { get; set; }
            public Action<IViewEntryValue> SetValue { get; }
        }
    }
}
