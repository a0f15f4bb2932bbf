using Autofac;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Components;
using System.Collections.ObjectModel;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;
using Tachyon.Services.Traits;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Editors;

public partial class FolioTimeframeEditor : SyncDisposable, ITimeframeEditor
{
	static readonly BuiltInEntityScope assignmentScope = BuiltInEntityScopes.BuiltInEntityScope(BuiltInEntityScope.Assignment);
	static readonly BuiltInEntityScope timeSliceScope = BuiltInEntityScopes.BuiltInEntityScope(BuiltInEntityScope.TimeSlice);
	static readonly BuiltInEntityScope workItemScope = BuiltInEntityScopes.BuiltInEntityScope(BuiltInEntityScope.WorkItem);

	readonly List<FolioTimeframeEditorTimeSlice> allTimeSlices = [];
	readonly FolioSubjectChoices choices;
	readonly IClientSession clientSession;
	readonly HashSet<Guid> deletedSubjectIds = [];
	readonly IDynamoCore dynamoCore;
	readonly Lock gate = new();
	bool isChanged;
	bool isCommitted;
	bool isConflicted;
	bool isTiming;
	bool isValid;
	readonly ILifetimeScope lifetimeScope;
	Guid? openingTimedSliceId;
	readonly TimeframeEditorOptions options;
	IDynamoPerson? person;
	DateTimeOffsetRange range;
	readonly TimeProvider timeProvider;
	readonly ObservableRangeCollection<ITimeframeEditorTimeSlice> timeSlices = [];
	readonly IViewManager viewManager;

	public ReadOnlyObservableCollection<IViewEntry> AssignmentChoices => choices.AssignmentChoices;
	IEnumerable<FolioTimeframeEditorTimeSlice> ActiveTimeSlices => from timeSlice in allTimeSlices
																   where timeSlice.IsActive
																   select timeSlice;
	public Task Initialization { get; }
	public bool IsChanged { get => isChanged; private set => Set(ref isChanged, value); }
	public bool IsCommitted { get => isCommitted; private set => Set(ref isCommitted, value); }
	public bool IsConflicted { get => isConflicted; private set => Set(ref isConflicted, value); }
	public bool IsTiming { get => isTiming; private set => Set(ref isTiming, value); }
	public bool IsValid { get => isValid; private set => Set(ref isValid, value); }
	public Guid PersonId { get; }
	public DateTimeOffsetRange Range => range;
	internal bool StopsTiming { get; set; }
	public ReadOnlyObservableCollection<ITimeframeEditorTimeSlice> TimeSlices { get; }
	public ReadOnlyObservableCollection<IViewEntry> WorkItemChoices => choices.WorkItemChoices;

	async Task InitializeAsync()
	{
		person = await dynamoCore.GetEntityAsync<IDynamoPerson>(PersonId).ConfigureAwait(false);
		var timeframePerson = options.PersonId != PersonId ? await dynamoCore.GetEntityAsync<IDynamoPerson>(options.PersonId).ConfigureAwait(false) : person;
		var window = options.Window;
		// Only the person's slices overlapping the window are considered.
		var personTimeSlices = (from timeSlice in await LoadEntitiesAsync(person.TimeSlices).ConfigureAwait(false)
								where timeSlice.Range.Overlaps(window)
								select timeSlice).ToList();
		var now = timeProvider.GetLocalNow();
		// SingleOrDefault throws if more than one open-ended slice overlaps the window.
		var runningTimeSlice = personTimeSlices.SingleOrDefault(timeSlice => timeSlice.Range.IsOpenEnded);
		// With a running slice that starts at or after the window start, no clip start is applied
		// and the range begins at the earliest overlapping slice.
		var clipStart = runningTimeSlice is not null && window?.Start <= runningTimeSlice.Range.Start
			? (DateTimeOffset?)null
			: window?.Start;
		// A newly clocked-in editor opens no timed slice; otherwise the running slice wins, else
		// the last slice starting on or before now.
		openingTimedSliceId = !options.IsNewlyClockedIn ? runningTimeSlice?.Id ?? personTimeSlices.FindLast(timeSlice => timeSlice.Range.StartsOnOrBefore(now))?.Id : null;
		// When a slice is running it is swapped for the timeframe person's hypothetical slices,
		// which then join the overlap set.
		var overlappingTimeSlices = (from timeSlice in runningTimeSlice is null ? personTimeSlices : [.. personTimeSlices.Except([runningTimeSlice]), .. (await timeframePerson.TimeSlices.LoadAsync().ConfigureAwait(false)).Where(timeSlice => timeSlice.Id != runningTimeSlice.Id && timeSlice.IsHypothetical)]
									 where timeSlice.Range.Overlaps(window)
									 select timeSlice).ToList();
		// Min and Max throw when no slice overlaps and no clip start applies; a running slice
		// makes the end unbounded.
		var clippedRange = new DateTimeOffsetRange(clipStart ?? overlappingTimeSlices.Min(timeSlice => timeSlice.Range.Start), runningTimeSlice is not null ? DateTimeOffset.MaxValue : overlappingTimeSlices.Max(timeSlice => timeSlice.Range.End!.Value));
		// After clipping, slices ending before the clipped start are dropped; open-ended slices
		// are appended separately, since a null end fails the comparison.
		var timeSliceEntities = clipStart is null ? overlappingTimeSlices : [.. overlappingTimeSlices.Where(timeSlice => timeSlice.Range.End >= clippedRange.Start), .. overlappingTimeSlices.Where(timeSlice => timeSlice.Range.IsOpenEnded)];
		await choices.InitializeAsync(options.ChoosingPerson is not null ? await dynamoCore.GetEntityAsync<IDynamoPerson>(options.ChoosingPerson.Id).ConfigureAwait(false) : person).ConfigureAwait(false);
		// A placeholder slice with a fresh subject id is added when a minimum slice count is
		// requested or timing is to stop.
		if (options.MinimumTimeSlices is not null || options.StopsTiming == true)
		{
			// IsTiming is still false at this point, so stopping timing always yields the maximal
			// open-ended range here.
			range = options.StopsTiming == true && !IsTiming
				? DateTimeOffsetRange.MaxOpenEnded
				: window ?? DateTimeOffsetRange.MaxOpenEnded;
			var subjectId = Guid.NewGuid();
			allTimeSlices.Add(lifetimeScope.BeginLifetimeScope().Resolve<FolioTimeframeEditorTimeSlice>(TypedParameter.From(this), TypedParameter.From(range), TypedParameter.From(subjectId), TypedParameter.From(timeSliceScope.Id), TypedParameter.From<IReadOnlyDictionary<Guid, object>>(await (from trait in await (await dynamoCore.CreateQueryAsync(TraitStatuses.Guid).ConfigureAwait(false)).LoadAsync().ConfigureAwait(false)
																																																												where trait.TraitId == TachyonIds.WorkItemRadialTypeOfWorkStatusTrait
																																																												let value = trait.ValueQuery.Entity
																																																												select new KeyValuePair<Guid, object>(trait.TraitId, value)).ToDictionaryAsync(pair => pair.Key, pair => pair.Value)), TypedParameter.From<IDynamoTimeSlice?>(null), TypedParameter.From<Guid?>(null), TypedParameter.From(clippedRange)));
		}
		// Existing slices linked to an assignment take the assignment scope; others keep the time
		// slice scope.
		foreach (var timeSliceEntity in timeSliceEntities)
			allTimeSlices.Add(lifetimeScope.BeginLifetimeScope().Resolve<FolioTimeframeEditorTimeSlice>(TypedParameter.From(this), TypedParameter.From(timeSliceEntity.Range), TypedParameter.From(timeSliceEntity.Id), TypedParameter.From(timeSliceEntity.AssignmentQuery.Fact is not null ? assignmentScope.Id : timeSliceScope.Id), TypedParameter.From<IReadOnlyDictionary<Guid, object>>(await (from trait in await timeSliceEntity.Traits.LoadAsync().ConfigureAwait(false)
																																																					 let value = trait.ValueQuery.Entity
																																																					 select new KeyValuePair<Guid, object>(trait.TraitId, value)).ToDictionaryAsync(pair => pair.Key, pair => pair.Value)), TypedParameter.From(timeSliceEntity), TypedParameter.From(timeSliceEntity.AssignmentQuery.Fact?.Entity?.Id), TypedParameter.From(clippedRange)));
		if (options.AddNewTimeSlice?.Invoke(range) is { } newTimeSlice)
			allTimeSlices.Add(lifetimeScope.BeginLifetimeScope().Resolve<FolioTimeframeEditorTimeSlice>(TypedParameter.From(this), TypedParameter.From(newTimeSlice.Range), TypedParameter.From(newTimeSlice.SubjectId), TypedParameter.From<Guid?>(null), TypedParameter.From<IReadOnlyDictionary<Guid, object>?>(newTimeSlice.TraitValues), TypedParameter.From<IDynamoTimeSlice?>(null), TypedParameter.From<Guid?>(null), TypedParameter.From(clippedRange)));
		foreach (var timeSlice in ActiveTimeSlices)
		{
			timeSlices.Add(timeSlice);
			// The opening timed slice is reopened by clearing its end, which marks the slice and
			// the editor changed and timing.
			if (openingTimedSliceId is not null && timeSlice.TraitSourceId == openingTimedSliceId)
			{
				timeSlice.CurrentRange = timeSlice.Range = new DateTimeOffsetRange(timeSlice.Range.Start, null);
				timeSlice.IsChanged = true;
				IsChanged = true;
				IsTiming = true;
				var pairs = await GetRawTraitValuesAsync(timeSlice.SubjectId).ConfigureAwait(false);
				// If the reopened slice already has any trait value, the opening id is cleared.
				if (pairs.Values.Any(value => value is not null))
					openingTimedSliceId = null;
			}
		}
	}

	public async Task<IReadOnlyList<Guid>> CommitAsync(string? reason = null)
	{
		Check();
		if (!IsValid)
			throw new InvalidOperationException("Time slice cannot be committed, as it is not valid.");
		var allChangesSets = new List<IDynamoChangeSet>();
		var allValuesChangesSets = new List<IDynamoChangeSet>();
		var commitedAssignmentIds = new List<Guid>();
		// Closed slices are processed before open-ended ones.
		foreach (var timeSlice in ActiveTimeSlices.OrderBy(ts => ts.OpeningRange.End is null ? 1 : 0))
		{
			var assignmentId = timeSlice.CurrentAssignmentId;
			if (timeSlice.IsCreated)
			{
				// A created slice without an assignment gets a new assignment for the person and
				// subject, carrying the slice's trait values.
				if (assignmentId is null)
				{
					assignmentId = Guid.NewGuid();
					var timeSliceTraitValues = await GetTraitValuesAsync(timeSlice.SubjectId).ConfigureAwait(false);
					allChangesSets.Add(new AtomicDynamoChangeSet()
						.Add(new AddEntity(assignmentId.Value, assignmentScope.Id))
						.Add(new AddEntityFromBuiltInEntityId(PersonId, BuiltInEntityId.Assignee, assignmentId.Value))
						.Add(new AddEntityFromBuiltInEntityId(timeSlice.SubjectId, BuiltInEntityId.WorkItem, assignmentId.Value))
						.Add(from kvp in timeSliceTraitValues
							 select new SetTraitValueLiteral(assignmentId.Value, kvp.Key, kvp.Value.Node)));
				}
				IReadOnlyList<IDynamoChangeSet> sessionChangesSets;
				if (!timeSlice.Range.IsOpenEnded)
				{
					sessionChangesSets = [
						new AtomicDynamoChangeSet()
							.Add(new AddEntity(timeSlice.SubjectId, timeSliceScope.Id))
							.Add(new AddEntityFromBuiltInEntityId(PersonId, BuiltInEntityId.PersonWorkthread, timeSlice.SubjectId))
							.Add(new AddEntityFromBuiltInEntityId(assignmentId.Value, BuiltInEntityId.Assignment, timeSlice.SubjectId))
							.Add(new SetTraitValueLiteral(timeSlice.SubjectId, TachyonIds.TimeSlice.ClockInTrait, ValueNode.DateAndOptionalTime(timeSlice.Range.Start)))
							.Add(new SetTraitValueLiteral(timeSlice.SubjectId, TachyonIds.TimeSlice.ClockOutTrait, ValueNode.DateAndOptionalTime(timeSlice.Range.End!.Value)))
					];
				}
				else
				{
					// For an open-ended slice the clock-out is cleared in a second change set
					// after the slice is created.
					sessionChangesSets = [
						new AtomicDynamoChangeSet()
							.Add(new AddEntity(timeSlice.SubjectId, timeSliceScope.Id))
							.Add(new AddEntityFromBuiltInEntityId(PersonId, BuiltInEntityId.PersonWorkthread, timeSlice.SubjectId))
							.Add(new AddEntityFromBuiltInEntityId(assignmentId.Value, BuiltInEntityId.Assignment, timeSlice.SubjectId))
							.Add(new SetTraitValueLiteral(timeSlice.SubjectId, TachyonIds.TimeSlice.ClockInTrait, ValueNode.DateAndOptionalTime(timeSlice.Range.Start))),
						new AtomicDynamoChangeSet()
							.Add(new SetTraitValueLiteral(timeSlice.SubjectId, TachyonIds.TimeSlice.ClockOutTrait, KeyValueNode.None))
					];
				}
				// Slice creation goes into the values batch, which is committed after the
				// assignment batch it depends on.
				allValuesChangesSets.AddRange(sessionChangesSets);
			}
			else
			{
				if (timeSlice.IsChanged)
				{
					allChangesSets.Add(timeSlice.CreateChangeSet(timeSlice.CurrentRange!.Value, BuiltInEntityScope.TimeSlice));
					if (assignmentId is not null && timeSlice.PendingTraitValues is not null)
						allValuesChangesSets.Add(new AtomicDynamoChangeSet()
							.Add(from kvp in timeSlice.PendingTraitValues
								 select new SetTraitValueLiteral(assignmentId.Value, kvp.Key, kvp.Value is ValueNode valueNode ? valueNode : new KeyValueNode(kvp.Value is string str ? ValueNode.Text(str) : kvp.Value is bool bol ? ValueNode.Logical(bol ? LogicalValue.True : LogicalValue.False) : kvp.Value is DateTimeOffset dto ? ValueNode.Date(dto) : kvp.Value is TimeSpan ts ? ValueNode.Time(ts) : kvp.Value is double r ? ValueNode.Real(r) : kvp.Value is long i ? ValueNode.Integer(i) : throw new NotSupportedException()))));
				}
			}
			if (assignmentId is not null)
				commitedAssignmentIds.Add(assignmentId.Value);
		}
		// Assignment changes commit first; the values batch is sent only when non-empty.
		await dynamoCore.CommitChangesAsync(allChangesSets, reason).ConfigureAwait(false);
		if (allValuesChangesSets.Count != 0)
			await dynamoCore.CommitChangesAsync(allValuesChangesSets, reason).ConfigureAwait(false);
		// State is reset before the editor is marked committed.
		Reset();
		IsCommitted = true;
		return commitedAssignmentIds.AsReadOnly();
	}

	async Task<IReadOnlyDictionary<Guid, object>> GetRawTraitValuesAsync(Guid timeSliceId)
	{
		var timeSliceEntity = await dynamoCore.GetEntityAsync<IDynamoTimeSlice>(timeSliceId).ConfigureAwait(false);
		// Clock-out and type-of-work traits are excluded; traits without a present value map to
		// null.
		var traitValues = from trait in await timeSliceEntity.Traits.LoadAsync().ConfigureAwait(false)
						  where trait.TraitId != TachyonIds.TimeSlice.ClockOutTrait && trait.TraitId != TachyonIds.WorkItem.RadialTypeOfWorkTrait && trait.TraitId != TachyonIds.WorkItem.RadialTypeOfWorkTrait
						  let value = trait.ValueQuery.Engine.GetPresentValue(trait.ValueQuery.ToQueryNodeWithoutSegments())
						  select new KeyValuePair<Guid, object>(trait.TraitId, value.Match(value => value, _ => null, _ => null));
		var traitValuesDictionary = (await traitValues.ToDictionaryAsync(pair => pair.Key, pair => pair.Value).ConfigureAwait(false)).AsReadOnly();
		return traitValuesDictionary;
	}

	async Task<IReadOnlyDictionary<Guid, ITraitValue>> GetTraitValuesAsync(Guid timeSliceId)
	{
		var timeSliceEntity = await dynamoCore.GetEntityAsync<IDynamoTimeSlice>(timeSliceId).ConfigureAwait(false);
		var traitValues = from trait in await timeSliceEntity.Traits.LoadAsync().ConfigureAwait(false)
						  where trait.TraitId != TachyonIds.TimeSlice.ClockOutTrait && trait.TraitId != TachyonIds.WorkItem.RadialTypeOfWorkTrait && trait.TraitId != TachyonIds.WorkItem.RadialTypeOfWorkTrait
						  let value = trait.ValueQuery.Entity
						  select new KeyValuePair<Guid, ITraitValue>(trait.TraitId, value);
		var traitValuesDictionary = (await traitValues.ToDictionaryAsync(pair => pair.Key, pair => pair.Value).ConfigureAwait(false)).AsReadOnly();
		return traitValuesDictionary;
	}

	internal async ValueTask<IEntityEditor> StartEditingTraitValuesAsync(FolioTimeframeEditorTimeSlice timeSlice)
	{
		// Pending values, when present, replace loaded values as the reference set and are
		// appended after derandomizing.
		var hasPendingTraitValues = timeSlice.PendingTraitValues?.Values.Any() == true;
		var currentTraitValues = from pair in await GetRawTraitValuesAsync(timeSlice.SubjectId).ConfigureAwait(false)
								 where (timeframeEditorTimeSlice: timeSlice, timeSlice: timeSlice, values: pair.Value).values is not null
								 select pair;
		// Random calls inside formulas, including nested array elements, are replaced by their
		// results so reopening shows stable values.
		var derandomizedTraitValues = from pair in timeSlice.PendingTraitValues
									  select new KeyValuePair<Guid, object>(pair.Key, GetTraitValue(derandomizeNode((pair.Value as ValueNode)!), pair.Key.ToString()));
		IDynamoValueNode derandomizeNode(IDynamoValueNode value) => value is FormulaNode { } formula
			? new FormulaNode(Formula.SubstituteRandomCallsWithResults(formula.Root, true))
			: value is ArrayValueNode { Elements: { } elements }
				? new ArrayValueNode(from element in elements
									 select derandomizeNode(element)!)
				: value;
		var editor = await TraitValuesEditor.CreateAsync(dynamoCore, clientSession, lifetimeScope, TraitValuesEditor.Mode.Custom, traitValuesToReference: [
				.. hasPendingTraitValues ? timeSlice.CurrentTraitValues! :
					(from pair in currentTraitValues
					 select new KeyValuePair<Guid, object>(pair.Key, pair.Value))
			],
			traitValuesToAppend: hasPendingTraitValues ? derandomizedTraitValues : []).ConfigureAwait(false);
		editor.CloseTraitSetValueChanged = derivedValues =>
		{
			// Null derived values are dropped; the slice counts as changed only when the remaining
			// set differs from the current values.
			timeSlice.PendingTraitValues = (from kvp in derivedValues where kvp.Value is not null select kvp).ToDictionary();
			timeSlice.AreTraitValuesChanged = !timeSlice.PendingTraitValues.SetEquals(timeSlice.CurrentTraitValues!);
		};
		// Starting a close discards staged baselines.
		editor.CloseTraitSetValueChanging = _ => timeSlice.StagedTraitBaselines = null;
		return editor;
	}
}
