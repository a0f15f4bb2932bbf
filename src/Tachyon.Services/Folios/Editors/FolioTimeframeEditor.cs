/*
 * Edits one person's time slices over a fixed range. It loads the overlapping slices from the
 * store and keeps two lists: allTimeSlices, which also keeps removed slices marked inactive, and
 * the visible timeSlices. It follows store events to mark slices conflicted or deleted elsewhere,
 * and writes every edit in one transaction on commit. Update recomputes the editor's changed,
 * conflicted and valid flags after each edit; the slices call into it when they change. The gate
 * guards reads and writes of allTimeSlices and of each slice's IsActive flag. CommitAsync waits on
 * Initialization before it reads anything.
 */
using Autofac;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Components;
using System.Collections.ObjectModel;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Editors;

public partial class FolioTimeframeEditor : SyncDisposable, ITimeframeEditor
{
	static readonly BuiltInEntityScope assignmentScope = new(BuiltInType.Assignment);
	static readonly BuiltInEntityScope timeSliceScope = new(BuiltInType.TimeSlice);
	static readonly BuiltInEntityScope workItemScope = new(BuiltInType.WorkItem);

	/// <summary>
	/// Keeps every loaded or added slice, including removed ones with IsActive false, so commit can
	/// delete them. Reset drops only the created ones.
	/// </summary>
	readonly List<FolioTimeframeEditorTimeSlice> allTimeSlices = [];
	readonly FolioSubjectChoices choices;
	readonly IClientSession clientSession;
	/// <summary>
	/// Filled by HandleEntityDeleted with the ids of slices deleted in the store while this editor
	/// is open.
	/// </summary>
	readonly HashSet<Guid> deletedTimeSliceIds = [];
	readonly IDynamoCore dynamoCore;
	readonly Lock gate = new();
	bool isChanged;
	bool isCommitted;
	bool isConflicted;
	bool isTiming;
	bool isValid;
	readonly ILifetimeScope lifetimeScope;
	/// <summary>
	/// The slice the person was timing when loaded. It relaxes the end check for conflicts, and
	/// commit moves or stops timing away from it.
	/// </summary>
	Guid? openingTimedSliceId;
	readonly TimeframeEditorOptions options;
	IDynamoPerson? person;
	DateTimeOffsetRange range;
	readonly TimeProvider timeProvider;
	readonly ObservableRangeCollection<ITimeframeEditorTimeSlice> timeSlices = [];
	readonly IViewManager viewManager;

	public ReadOnlyObservableCollection<IViewEntry> AssignmentChoices => choices.AssignmentChoices;
	/// <summary>
	/// A deferred query that is evaluated again on each enumeration, so callers copy it with ToList
	/// or into a sorted list before using it.
	/// </summary>
	IEnumerable<FolioTimeframeEditorTimeSlice> ActiveTimeSlices => from timeSlice in allTimeSlices
																   where timeSlice.IsActive
																   select timeSlice;
	/// <summary>
	/// Started by the constructor and awaited by CommitAsync.
	/// </summary>
	public Task Initialization { get; }
	public bool IsChanged { get => isChanged; private set => Set(ref isChanged, value); }
	public bool IsCommitted { get => isCommitted; private set => Set(ref isCommitted, value); }
	public bool IsConflicted { get => isConflicted; private set => Set(ref isConflicted, value); }
	public bool IsTiming { get => isTiming; private set => Set(ref isTiming, value); }
	public bool IsValid { get => isValid; private set => Set(ref isValid, value); }
	public Guid PersonId { get; }
	public DateTimeOffsetRange Range => range;
	/// <summary>
	/// When set, and ResumesTimingOn is not, commit clears the person's timed slice, but only if
	/// the person was timing at load.
	/// </summary>
	internal bool StopsTiming { get; set; }
	/// <summary>
	/// A slice added in the editor that the person's timing moves to when the timeframe is committed.
	/// </summary>
	internal FolioTimeframeEditorTimeSlice? ResumesTimingOn { get; set; }
	public ReadOnlyObservableCollection<ITimeframeEditorTimeSlice> TimeSlices { get; }
	public ReadOnlyObservableCollection<IViewEntry> WorkItemChoices => choices.WorkItemChoices;

	/// <summary>
	/// Edits the time slices of a person over a range: the range given, the away's (from when the
	/// person left until now), the range since a moment until now, or the range of one time slice.
	/// </summary>
	internal FolioTimeframeEditor(TimeframeEditorOptions options, IDynamoCore dynamoCore, ILifetimeScope lifetimeScope, TimeProvider timeProvider, FolioSubjectChoices choices)
	{
		this.options = options;
		this.dynamoCore = dynamoCore;
		this.lifetimeScope = lifetimeScope;
		this.timeProvider = timeProvider;
		this.choices = choices;
		var now = timeProvider.GetUtcNow();
		// The slice is read only when options name one, and is used only for the fallbacks below.
		var timeSlice = options.TimeSliceId is { } timeSliceId ? dynamoCore.Read(() => dynamoCore.TryGetTimeSlice(timeSliceId)) : null;
		PersonId = options.PersonId ?? timeSlice!.Assignment.Person.Id;
		// Precedence is Range, then Away (from away.Left until now), then Since until now, then
		// the slice's own range. For example, Since 09:00 with now at 11:30 gives 09:00–11:30.
		range = options.Range ?? (options.Away is { } away ? new(away.Left, now) : options.Since is { } since ? new(since, now) : timeSlice!.Range);
		TimeSlices = new(timeSlices);
		// Runs synchronously until its first await, so loading is under way before the constructor
		// returns.
		Initialization = InitializeAsync();
	}

	async Task InitializeAsync()
	{
		var personTimeSlices = await dynamoCore.ReadAsync(() =>
		{
			person = dynamoCore.TryGetPerson(PersonId);
			// Captured once at load, so later timing changes in the store do not alter what commit
			// treats as the timed slice.
			openingTimedSliceId = person.TimedSlice?.Id;
			// For a range of 09:00–10:00, a slice of 08:00–09:00 only touches the range and is
			// left out. A zero-length slice at 10:00 is kept, because the boundaries count for it.
			// Results are ordered by start.
			using var query = dynamoCore.QueryEntities(timeSliceScope);
			// Slices overlapping the range, and a slice of no length within it.
			return query.OfType<IDynamoTimeSlice>().Where(timeSlice => timeSlice.Assignment.Person.Equals(person) && timeSlice.Range.Start <= range.End && timeSlice.Range.End >= range.Start && (timeSlice.Range.Length == TimeSpan.Zero || timeSlice.Range.Start < range.End && timeSlice.Range.End > range.Start)).OrderBy(timeSlice => timeSlice.Range.Start).ToList();
		}).ConfigureAwait(false);
		var subject = new BuiltInTraitSubject(BuiltInType.TimeSlice);
		foreach (var timeSliceEntity in personTimeSlices)
		{
			var traitValues = await dynamoCore.ReadAsync(() => dynamoCore.TraitValuesOf(timeSliceEntity, subject)).ConfigureAwait(false);
			// Loaded slices get the assignment scope with their own assignment id as subject, so
			// an untouched slice commits no reassignment.
			var timeSlice = CreateTimeSlice(timeSliceEntity, timeSliceEntity.Range, assignmentScope, timeSliceEntity.Assignment.Id, traitValues);
			allTimeSlices.Add(timeSlice);
			timeSlices.Add(timeSlice);
		}
		// True only when the timed slice is among those loaded for this range.
		IsTiming = openingTimedSliceId is not null && allTimeSlices.Any(timeSlice => timeSlice.Id == openingTimedSliceId);
		// Subscribed only after the slices are loaded; Dispose unsubscribes.
		dynamoCore.TimeSliceRangeChanged += HandleTimeSliceRangeChanged;
		dynamoCore.EntityDeleted += HandleEntityDeleted;
		await choices.InitializeAsync(person!).ConfigureAwait(false);
		Update();
	}

	FolioTimeframeEditorTimeSlice CreateTimeSlice(IDynamoTimeSlice? entity, DateTimeOffsetRange range, IEntityScope subjectScope, Guid subjectId, IReadOnlyDictionary<Guid, object> traitValues) =>
		lifetimeScope.Resolve<FolioTimeframeEditorTimeSlice>(TypedParameter.From(this), TypedParameter.From(entity), TypedParameter.From(range), TypedParameter.From(subjectScope), TypedParameter.From(subjectId), TypedParameter.From(traitValues));

	void HandleTimeSliceRangeChanged(object? sender, DynamoCoreTimeSliceEventArgs e)
	{
		using (gate.EnterScope())
			foreach (var timeSlice in allTimeSlices.Where(timeSlice => timeSlice.Id == e.TimeSlice.Id))
			{
				// CurrentRange follows the store while Range keeps the edit, and conflicts are
				// measured against the loaded baseline. For example, a timed slice loaded as
				// 09:00–09:30 and reported as 09:00–09:31 is not conflicted, but a reported start
				// of 08:55 is.
				timeSlice.CurrentRange = e.TimeSlice.Range;
				// The end of the slice being timed moves every second; only a move elsewhere is a conflict.
				timeSlice.IsConflicted = e.TimeSlice.Range.Start != timeSlice.BaselineRange.Start || timeSlice.Id != openingTimedSliceId && e.TimeSlice.Range.End != timeSlice.BaselineRange.End;
			}
		// Called after leaving the gate; Update takes the gate itself.
		Update();
	}

	void HandleEntityDeleted(object? sender, DynamoCoreEntityEventArgs e)
	{
		using (gate.EnterScope())
			foreach (var timeSlice in allTimeSlices.Where(timeSlice => timeSlice.Id == e.Entity.Id))
			{
				deletedTimeSliceIds.Add(timeSlice.Id);
				// A slice deleted elsewhere makes the editor conflicted only while it stays
				// active, so removing it in the editor clears that conflict.
				timeSlice.IsDeletedElsewhere = true;
			}
		Update();
	}

	/// <summary>
	/// Works out whether the timeframe is changed, conflicted and valid (every slice ending no
	/// earlier than it starts, none overlapping another).
	/// </summary>
	internal void Update()
	{
		List<FolioTimeframeEditorTimeSlice> active;
		bool removed;
		using (gate.EnterScope())
		{
			// Snapshot taken under the gate, sorted by start for the overlap check below.
			active = [.. ActiveTimeSlices.OrderBy(timeSlice => timeSlice.Range.Start)];
			// Removing a loaded slice is a change; removing a slice created in the editor is not.
			removed = allTimeSlices.Any(timeSlice => !timeSlice.IsActive && !timeSlice.IsCreated);
		}
		IsChanged = removed || active.Any(timeSlice => timeSlice.IsChanged);
		IsConflicted = allTimeSlices.Any(timeSlice => timeSlice.IsConflicted || timeSlice.IsDeletedElsewhere && timeSlice.IsActive);
		// Touching slices are valid and zero-length slices are allowed. For example, 09:00–09:30
		// followed by 09:30–10:00 is valid, but 09:00–09:45 followed by 09:30–10:00 is not.
		IsValid = active.All(timeSlice => timeSlice.Range.End >= timeSlice.Range.Start) && active.Zip(active.Skip(1)).All(pair => pair.First.Range.End <= pair.Second.Range.Start);
	}

	/// <summary>
	/// The slice stays in allTimeSlices as inactive, so commit deletes it if it was loaded and
	/// simply skips it if it was created.
	/// </summary>
	internal void Remove(FolioTimeframeEditorTimeSlice timeSlice)
	{
		using (gate.EnterScope())
			timeSlice.IsActive = false;
		timeSlices.Remove(timeSlice);
		Update();
	}

	public ITimeframeEditorTimeSlice AddTimeSlice(IEntityScope subjectScope, Guid subjectId, DateTimeOffsetRange range)
	{
		// Appended at the end of TimeSlices, not placed by start time. It starts with no trait
		// values.
		var timeSlice = CreateTimeSlice(null, range, subjectScope, subjectId, new Dictionary<Guid, object>());
		using (gate.EnterScope())
			allTimeSlices.Add(timeSlice);
		timeSlices.Add(timeSlice);
		Update();
		return timeSlice;
	}

	public void Reset()
	{
		using (gate.EnterScope())
		{
			// Created slices are dropped entirely; loaded ones go back to their baseline and are
			// reactivated.
			allTimeSlices.RemoveAll(timeSlice => timeSlice.IsCreated);
			foreach (var timeSlice in allTimeSlices)
				timeSlice.Reset();
		}
		// Rebuilds the visible list sorted by start, which also restores removed slices.
		timeSlices.Reset(ActiveTimeSlices.OrderBy(timeSlice => timeSlice.Range.Start).ToList());
		Update();
	}

	/// <summary>
	/// Writes the timeframe in one transaction: removed slices deleted, created slices created (with
	/// an assignment to the work item when the person has none), changed slices moved, reassigned and
	/// given their trait values, and the away resolved when the timeframe is an away's. Returns the
	/// ids of the time slices and assignments created.
	/// </summary>
	public async Task<IReadOnlyList<Guid>> CommitAsync(string? reason = null)
	{
		// Waits for loading, so IsValid and the slice lists reflect the stored slices.
		await Initialization.ConfigureAwait(false);
		if (!IsValid)
			throw new InvalidOperationException("Time slice cannot be committed, as it is not valid.");
		var allChangesSets = new List<IDynamoChangeSet>();
		var createdIds = new List<Guid>();
		// Maps a work item id to the assignment made for it, so several created slices on one work
		// item share one new assignment.
		var newAssignmentIds = new Dictionary<Guid, Guid>();
		var removedIds = allTimeSlices.Where(timeSlice => !timeSlice.IsActive && !timeSlice.IsCreated).Select(timeSlice => timeSlice.Id).ToList();
		if (removedIds.Count != 0)
			allChangesSets.Add(new DeleteEntities(removedIds));
		foreach (var timeSlice in ActiveTimeSlices.ToList())
		{
			var assignmentId = AssignmentIdOf(timeSlice.SubjectScope, timeSlice.SubjectId);
			var traitValues = timeSlice.PendingTraitValues ?? timeSlice.CurrentTraitValues!;
			if (timeSlice.IsCreated)
			{
				// Values left null are dropped, and the rest are converted by the trait's data
				// type.
				allChangesSets.Add(new CreateTimeSlices([new TimeSlice(timeSlice.Id, assignmentId, timeSlice.Range, traitValues.Where(value => value.Value is not null).ToDictionary(value => value.Key, value => TraitValueConversions.TraitValueOf(dynamoCore.TryGetTrait(value.Key).DataType, value.Value)))]));
				createdIds.Add(timeSlice.Id);
				continue;
			}
			// The store's present range is the "from" side of the move, not the baseline.
			var current = timeSlice.Entity!.Range;
			// Compared with the baseline, so a slice moved only in the store sends no range
			// change.
			if (timeSlice.Range != timeSlice.BaselineRange)
				allChangesSets.Add(new UpdateTimeSliceRange(timeSlice.Id, current.Start, current.End, timeSlice.Range.Start, timeSlice.Range.End));
			if (assignmentId != timeSlice.CurrentAssignmentId)
				allChangesSets.Add(new UpdateTimeSlicesAssignment([timeSlice.Id], timeSlice.CurrentAssignmentId!.Value, assignmentId));
			// Only keys whose values differ are sent, and a missing key counts as null. For
			// example, current {A:1, B:2} and pending {A:1, C:3} send B from 2 to null and C from
			// null to 3.
			if (timeSlice.AreTraitValuesChanged)
				allChangesSets.Add(new UpdateTimeSliceTraitValues(timeSlice.Id, traitValues.Keys.Union(timeSlice.CurrentTraitValues!.Keys).Where(traitId => !Equals(traitValues.GetValueOrDefault(traitId), timeSlice.CurrentTraitValues.GetValueOrDefault(traitId))).ToDictionary(traitId => traitId, traitId => TraitValueConversions.TraitValueChangeOf(dynamoCore.TryGetTrait(traitId).DataType, timeSlice.CurrentTraitValues.GetValueOrDefault(traitId), traitValues.GetValueOrDefault(traitId)))));
		}
		// Resuming takes precedence over stopping, and both need the person to have been timing at
		// load.
		if (ResumesTimingOn is { } resumed && openingTimedSliceId is not null)
			allChangesSets.Add(new UpdatePersonTimingTimeSlice(PersonId, openingTimedSliceId, resumed.Id));
		else if (StopsTiming && openingTimedSliceId is not null)
			allChangesSets.Add(new UpdatePersonTimingTimeSlice(PersonId, openingTimedSliceId, null));
		if (options.Away is { } away)
			allChangesSets.Add(new UpdatePersonAway(PersonId, away, null!));
		await dynamoCore.ApplyTransactionAsync(new DynamoTransaction(allChangesSets, reason ?? string.Empty, PersonId)).ConfigureAwait(false);
		IsCommitted = true;
		// Ids of created slices first, then those of new assignments.
		return [.. createdIds, .. newAssignmentIds.Values];

		// The assignment a subject stands for: an assignment itself, or the person's assignment to a
		// work item (made in this transaction when there is none).
		Guid AssignmentIdOf(IEntityScope subjectScope, Guid subjectId)
		{
			// An assignment subject is already the assignment.
			if (subjectScope.Equals(assignmentScope))
				return subjectId;
			// Uses the person's first existing assignment to the work item.
			if (dynamoCore.GetAssignmentIds(PersonId, subjectId) is [var assignmentId, ..])
				return assignmentId;
			if (!newAssignmentIds.TryGetValue(subjectId, out assignmentId))
			{
				// Called before the slice's create is added, so the assignment's creation comes
				// earlier in the transaction than any slice that uses it.
				newAssignmentIds.Add(subjectId, assignmentId = Guid.NewGuid());
				allChangesSets.Add(new CreateAssignments([new Assignment(assignmentId, subjectId, PersonId, new Dictionary<Guid, ITraitValue>())], []));
			}
			return assignmentId;
		}
	}

	internal async ValueTask<IEntityEditor> StartEditingTraitValuesAsync(FolioTimeframeEditorTimeSlice timeSlice)
	{
		// The entity editor gets no entity ids and is seeded with pending values, or current ones
		// when none are staged; each stage writes back to the slice.
		var editor = lifetimeScope.Resolve<Func<EntityEditorOptions, IEntityEditor>>()(new()
		{
			EntityIds = [],
			Scope = timeSliceScope,
			TraitValues = timeSlice.PendingTraitValues ?? timeSlice.CurrentTraitValues,
			Stage = staged =>
			{
				// Cleared values are dropped; the slice counts as changed only when the remaining
				// set differs from the current values.
				timeSlice.PendingTraitValues = staged.Where(value => value.Value.Value is not null).ToDictionary(value => value.Key, value => value.Value.Value!);
				// Keys are sorted first, so order does not matter: pending {B:2, A:1} against
				// current {A:1, B:2} is unchanged.
				timeSlice.AreTraitValuesChanged = !timeSlice.PendingTraitValues.OrderBy(value => value.Key).SequenceEqual(timeSlice.CurrentTraitValues!.OrderBy(value => value.Key));
				Update();
			}
		});
		// Returned only once the entity editor has finished loading.
		await editor.Initialization.ConfigureAwait(false);
		return editor;
	}

	/// <summary>
	/// Stops following store events, then disposes the slices and the choice lists this editor
	/// owns.
	/// </summary>
	protected override bool Dispose(bool disposing)
	{
		if (disposing)
		{
			dynamoCore.TimeSliceRangeChanged -= HandleTimeSliceRangeChanged;
			dynamoCore.EntityDeleted -= HandleEntityDeleted;
			foreach (var timeSlice in allTimeSlices)
				timeSlice.Dispose();
			choices.Dispose();
		}
		return true;
	}
}
