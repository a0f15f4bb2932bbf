/*
 * Keeps the folio's actions in memory: it loads their definitions from the data store at start,
 * persists created, updated and deleted definitions, and compiles each action's formulas into
 * runtime formula trees. The public methods that read or change actions first await initialization
 * and then hold one async lock, so loading, planning and invoking do not overlap. Preparing and
 * invoking both run Plan inside a dynamo read to decide, row by row, which trait changes to write
 * or why the row is skipped. Invoking then applies the writes as one transaction. Snapshots of the
 * action list go through a queue to a background loop that calls observers, and TerminateAsync
 * completes that queue and waits for the loop to end.
 */
using System.Buffers;
using System.Collections.ObjectModel;
using Autofac;
using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable;
using Nito.AsyncEx;
using OneOf;
using Tachyon.Data;
using Tachyon.Services.Actions;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios.Actions;

/// <summary>
/// Sole owner of the folio's action set.
/// </summary>
public sealed partial class FolioActionManager : SyncDisposable, IActionManager
{
	/// <summary>
	/// Creates <see cref="FolioActionManager"/>.
	/// </summary>
	/// <param name="activeAssignments">Detects whether an assignment is in effect.</param>
	/// <param name="dataStore">The folio's data store.</param>
	/// <param name="dynamoCore">The shared entity store.</param>
	/// <param name="expressionObserver">An expression observer.</param>
	/// <param name="formulaChecker">Validates action formulas and message templates.</param>
	/// <param name="lifetimeScope">The folio's lifetime scope.</param>
	/// <param name="runtimeFormulaTranscoder">Transcodes action formulas to <see cref="Formulas.IRuntimeFormulaNode"/> trees.</param>
	public FolioActionManager(
		IActiveAssignments activeAssignments,
		IDataStore dataStore,
		IDynamoCore dynamoCore,
		IExpressionObserver expressionObserver,
		IFormulaChecker formulaChecker,
		ILifetimeScope lifetimeScope,
		IRuntimeFormulaTranscoder runtimeFormulaTranscoder
		)
	{
		this.activeAssignments = activeAssignments ?? throw new ArgumentNullException(nameof(activeAssignments));
		this.dataStore = dataStore ?? throw new ArgumentNullException(nameof(dataStore));
		this.dynamoCore = dynamoCore ?? throw new ArgumentNullException(nameof(dynamoCore));
		this.expressionObserver = expressionObserver ?? throw new ArgumentNullException(nameof(expressionObserver));
		this.formulaChecker = formulaChecker ?? throw new ArgumentNullException(nameof(formulaChecker));
		this.lifetimeScope = lifetimeScope ?? throw new ArgumentNullException(nameof(lifetimeScope));
		this.runtimeFormulaTranscoder = runtimeFormulaTranscoder ?? throw new ArgumentNullException(nameof(runtimeFormulaTranscoder));
		actions = [];
		actionsObservers = new List<Action<IReadOnlyList<IAction>>>();
		applyLock = new AsyncLock();
		folioActions = new Dictionary<Guid, FolioAction>();
		workQueue = new AsyncProducerConsumerQueue<object>();
		workQueueTerminated = new AsyncManualResetEvent();
		// A read-only view over the same collection, so adds and removes made by Load and
		// ApplyActionChangesAsync show through it.
		Actions = new ReadOnlyObservableCollection<IAction>(actions);
		// Started here and awaited by the methods that use actions, so calls made before loading
		// finishes wait instead of seeing an empty set.
		Initialization = InitializeAsync();
	}

	/// <summary>
	/// Observes the expression once against the entity and disposes the observation on return. The
	/// evaluation's (exception, value) order is swapped to (value, exception), so callers can match
	/// patterns such as (true, null).
	/// </summary>
	private (object?, Exception?) Evaluate<TResult>(System.Linq.Expressions.Expression<Func<IDynamoEntity, TResult>> expression, IDynamoEntity entity)
	{
		using var observableExpression = expressionObserver.Observe(expression, entity);
		var (exception, value) = observableExpression.Evaluation;
		return (value, exception);
	}

	/// <summary>Gets the action observable collection.</summary>
	public ReadOnlyObservableCollection<IAction> Actions { get; }

	/// <summary>Gets the initialization task.</summary>
	public Task Initialization { get; }
	private readonly ObservableCollection<IAction> actions;
	/// <summary>
	/// Guarded by a lock on the list itself, because the queue loop copies it and
	/// ActionsObservation.Dispose removes from it without holding applyLock.
	/// </summary>
	private readonly List<Action<IReadOnlyList<IAction>>> actionsObservers;
	private readonly IActiveAssignments activeAssignments;
	private readonly AsyncLock applyLock;
	private readonly IDataStore dataStore;
	private readonly IDynamoCore dynamoCore;
	private readonly IExpressionObserver expressionObserver;
	/// <summary>
	/// Keyed by definition id; it holds the same FolioAction instances as the actions collection,
	/// and the two are changed together.
	/// </summary>
	private readonly Dictionary<Guid, FolioAction> folioActions;
	private readonly IFormulaChecker formulaChecker;
	/// <summary>
	/// Makes repeated TerminateAsync calls complete the queue only once.
	/// </summary>
	private bool isWorkQueueCompleted;
	private readonly ILifetimeScope lifetimeScope;
	private readonly IRuntimeFormulaTranscoder runtimeFormulaTranscoder;
	/// <summary>
	/// Carries List&lt;IAction&gt; snapshots typed as object; ProcessWorkQueueAsync casts them
	/// back.
	/// </summary>
	private readonly AsyncProducerConsumerQueue<object> workQueue;
	private readonly AsyncManualResetEvent workQueueTerminated;

	/// <summary>
	/// A row of the request paired with the entity to write. When NewAssignmentWorkItemId is set,
	/// Target is the work item and InvokeAsync first creates the person's assignment on it.
	/// </summary>
	sealed record Candidate
	{
		public Guid RowId { get; init; }
		public IDynamoEntity Target { get; init; }
		public Guid? NewAssignmentWorkItemId { get; init; }
	}

	sealed partial class FrozenClock : SyncDisposable, IClock
	{
		/// <summary>
		/// Uses the zone's base offset, so no daylight-saving adjustment is applied to Now.
		/// </summary>
		public DateTimeOffset Now => UtcNow.ToOffset(TimeZone.BaseUtcOffset);
		public TimeZoneInfo TimeZone => timeZone;
		public DateTimeOffset UtcNow => instant;
		private DateTimeOffset instant;
		private TimeZoneInfo timeZone = null!;

		public FrozenClock(DateTimeOffset instant, TimeZoneInfo timeZone)
		{
			this.instant = instant;
			this.timeZone = timeZone;
		}
	}

	/// <summary>One action's runtime formulas.</summary>
	sealed record RuntimeFormulas
	{
		/// <summary>
		/// Target and Predicate may hold null (Compile sets null! when the definition has no target
		/// formula or predicate); Plan tests both before use.
		/// </summary>
		public IRuntimeFormulaNode Target { get; init; }
		public IRuntimeFormulaNode Predicate { get; init; }
		public IReadOnlyList<IRuntimeFormulaNode> Values { get; init; }
	}

	sealed partial class ActionsObservation : IDisposable
	{
		private FolioActionManager manager;
		private Action<IReadOnlyList<IAction>> observer;

		public ActionsObservation(FolioActionManager manager, Action<IReadOnlyList<IAction>> observer)
		{
			this.manager = manager;
			this.observer = observer;
		}

		public void Dispose()
		{
			// List.Remove drops the first equal delegate, so an observer added twice is removed
			// one registration per dispose.
			lock (manager.actionsObservers)
				manager.actionsObservers.Remove(observer);
		}
	}

	/// <inheritdoc/>
	public async Task<bool> ApplyActionChangesAsync(ActionChanges changes)
	{
		ArgumentNullException.ThrowIfNull(changes);
		await Initialization.ConfigureAwait(false);
		using (await applyLock.LockAsync().ConfigureAwait(false))
		{
			// With nothing to apply it returns false without touching the store or queueing a
			// snapshot.
			if (changes.CreatedActions.Count + changes.UpdatedActions.Count + changes.DeletedActionIds.Count == 0)
				return false;
			// Persisted before memory changes, so if the store throws, the in-memory actions stay
			// as they were.
			await dataStore.ApplyActionChangesAsync(changes).ConfigureAwait(false);
			// Ids that are not loaded are ignored.
			foreach (var id in changes.DeletedActionIds)
				if (folioActions.Remove(id, out var deleted))
					actions.Remove(deleted);
			// Updated and created definitions both go through Load, which adds unknown ids and
			// updates known ones in place.
			foreach (var definition in changes.UpdatedActions.Concat(changes.CreatedActions))
				Load(definition);
			// A copied list is queued so that later changes to actions do not alter what observers
			// receive; after TerminateAsync, TryEnqueue refuses it.
			workQueue.TryEnqueue(actions.ToList());
			return true;
		}
	}

	/// <inheritdoc/>
	public async Task<ActionInvocationResult> InvokeAsync(Guid actionId, Guid personId, IReadOnlyList<Guid> rowIds)
	{
		await Initialization.ConfigureAwait(false);
		using (await applyLock.LockAsync().ConfigureAwait(false))
		{
			// An unknown action id throws KeyNotFoundException.
			var action = folioActions[actionId];
			// The action's formulas are evaluated for every row at one frozen now.
			var clock = lifetimeScope.Resolve<IClock>();
			using var frozenClock = new FrozenClock(clock.UtcNow, clock.TimeZone);
			// The child scope supplies the frozen clock and the core to the formulas compiled for
			// this call; ExternallyOwned keeps the scope's disposal from disposing them.
			using var frozenScope = lifetimeScope.BeginLifetimeScope(builder =>
			{
				builder.RegisterInstance(frozenClock).As<IClock>().ExternallyOwned();
				builder.RegisterInstance(dynamoCore).As<IDynamoCore>().ExternallyOwned();
			});
			// Formulas are compiled afresh against the frozen scope here, unlike PrepareAsync,
			// which uses those compiled at Load.
			var (writes, skippedRows) = await dynamoCore.ReadAsync(() => Plan(action, Compile(action.Target, action.Predicate, action.Writes, new RuntimeFormulaTranscoder(dynamoCore, frozenScope)), personId, rowIds)).ConfigureAwait(false);
			var changeSets = new List<IDynamoChangeSet>();
			foreach (var (candidate, changes) in writes)
			{
				// No assignment exists yet, so one is created with empty trait values, and a
				// second change set then writes the planned changes to it.
				if (candidate.NewAssignmentWorkItemId is { } workItemId)
				{
					var assignmentId = Guid.NewGuid();
					changeSets.Add(new CreateAssignments([new Assignment(assignmentId, workItemId, personId, new Dictionary<Guid, ITraitValue>())], []));
					changeSets.Add(new UpdateAssignmentTraitValues(assignmentId, changes));
				}
				else
					changeSets.Add(candidate.Target switch
					{
						IDynamoWorkItem workItem => new UpdateWorkItemTraitValues(workItem.Id, changes),
						IDynamoPerson person => new UpdatePersonTraitValues(person.Id, changes),
						IDynamoAssignment assignment => new UpdateAssignmentTraitValues(assignment.Id, changes),
						IDynamoTimeSlice timeSlice => new UpdateTimeSliceTraitValues(timeSlice.Id, changes),
						IDynamoTrait trait => new UpdateTraitTraitValues(trait.Id, changes),
						_ => new UpdateListValueTraitValues(candidate.Target.Id, changes)
					});
			}
			// When every row is skipped, no transaction is applied.
			if (changeSets.Count > 0)
				await dynamoCore.ApplyTransactionAsync(new DynamoTransaction(changeSets, action.Name, personId)).ConfigureAwait(false);
			// Written row ids follow the distinct order of the request.
			return new ActionInvocationResult([.. writes.Select(write => write.Candidate.RowId)], skippedRows);
		}
	}

	/// <inheritdoc/>
	public async Task<IDisposable> ObserveActionsAsync(Action<IReadOnlyList<IAction>> observer)
	{
		ArgumentNullException.ThrowIfNull(observer);
		await Initialization.ConfigureAwait(false);
		using (await applyLock.LockAsync().ConfigureAwait(false))
		{
			lock (actionsObservers)
				actionsObservers.Add(observer);
			// The observer is called at once, under applyLock, with the current actions, so it
			// starts from a full list before any queued snapshot reaches it.
			observer(actions.ToList());
		}
		return new ActionsObservation(this, observer);
	}

	/// <inheritdoc/>
	public async Task<ActionPreparation> PrepareAsync(Guid actionId, Guid personId, IReadOnlyList<Guid> rowIds)
	{
		await Initialization.ConfigureAwait(false);
		using (await applyLock.LockAsync().ConfigureAwait(false))
		{
			var action = folioActions[actionId];
			// These formulas were compiled at Load with the shared transcoder, not against a
			// frozen clock; the null-forgiving values are tested in Plan.
			var runtimeFormulas = new RuntimeFormulas { Target = action.RuntimeTarget!, Predicate = action.RuntimePredicate!, Values = action.RuntimeValues! };
			var (writes, skippedRows) = await dynamoCore.ReadAsync(() => Plan(action, runtimeFormulas, personId, rowIds)).ConfigureAwait(false);
			return new ActionPreparation([.. writes.Select(write => write.Candidate.RowId)], skippedRows);
		}
	}

	/// <inheritdoc/>
	public async ValueTask TerminateAsync()
	{
		// Each call, first or not, then waits for the queue loop to drain.
		if (!isWorkQueueCompleted)
		{
			isWorkQueueCompleted = true;
			workQueue.CompleteAdding();
		}
		await workQueueTerminated.WaitAsync().ConfigureAwait(false);
	}

	/// <summary>
	/// The runtime formulas of an action's target, predicate and values.
	/// </summary>
	static RuntimeFormulas Compile(ActionTarget target, IFormulaNode? predicate, IReadOnlyList<ActionWrite> writes, IRuntimeFormulaTranscoder transcoder) => new()
	{
		Target = target.Formula is { } formula ? transcoder.Materialize(formula) : null!,
		Predicate = predicate is not null ? transcoder.Materialize(predicate) : null!,
		Values = [.. writes.Select(write => transcoder.Materialize(write.Value))]
	};

	/// <summary>
	/// The trait value change from one value (as the graph has it) to another, for a trait of the
	/// data type; an entity stands for its id.
	/// </summary>
	static ITraitValueChange ChangeOf(DataType dataType, object? from, object to) => dataType switch
	{
		DataType.SingleLineText or DataType.MultiLineText => new StringTraitValueChange(dataType, (string?)from, (string)to),
		DataType.Integer => new LongTraitValueChange((long?)from, (long)to),
		DataType.Float => new DoubleTraitValueChange((double?)from, (double)to),
		DataType.Decimal => new DecimalTraitValueChange((decimal?)from, (decimal)to),
		DataType.DateTime => new DateTimeTraitValueChange((DateTimeOffset?)from, (DateTimeOffset)to),
		DataType.TimeSpan => new TimeSpanTraitValueChange((TimeSpan?)from, (TimeSpan)to),
		DataType.DateTimeRange => new DateTimeRangeTraitValueChange(((DateTimeOffsetRange?)from)?.Start, ((DateTimeOffsetRange?)from)?.End, ((DateTimeOffsetRange)to).Start, ((DateTimeOffsetRange)to).End),
		DataType.Boolean => new BooleanTraitValueChange((bool?)from, (bool)to),
		_ => new GuidTraitValueChange((Guid?)from, (Guid)to)
	};

	async Task InitializeAsync()
	{
		// The consumer loop is started before loading; its task is discarded and its end is
		// signalled through workQueueTerminated.
		_ = ProcessWorkQueueAsync();
		var definitions = new List<ActionDefinition>();
		// Definitions are read in full before taking the lock, so the lock is not held while the
		// store is enumerated.
		await foreach (var definition in dataStore.GetActionsAsync().ConfigureAwait(false))
			definitions.Add(definition);
		using (await applyLock.LockAsync().ConfigureAwait(false))
			foreach (var definition in definitions)
				Load(definition);
	}

	/// <summary>
	/// Adds or updates the action of a definition, with its runtime formulas.
	/// </summary>
	void Load(ActionDefinition definition)
	{
		// The first load adds the action to both collections; later loads change the same
		// FolioAction in place, so its position in actions stays the same.
		if (!folioActions.TryGetValue(definition.Id, out var action))
		{
			folioActions.Add(definition.Id, action = new FolioAction(definition));
			actions.Add(action);
		}
		var runtimeFormulas = Compile(definition.Target, definition.Predicate, definition.Writes, runtimeFormulaTranscoder);
		action.Update(definition, runtimeFormulas.Target, runtimeFormulas.Predicate, runtimeFormulas.Values);
	}

	/// <summary>
	/// Works out, for each row, what the action writes to which entity, or why the row is skipped:
	/// the row must be found and meet the predicate, the target must be found (a row's work item
	/// without the person's assignment gets a new one), and each value must be there, fit its trait
	/// and (for one of them at least) differ from the target's.
	/// </summary>
	(List<(Candidate Candidate, IReadOnlyDictionary<Guid, ITraitValueChange> Changes)> Writes, Dictionary<Guid, ActionSkipReason> SkippedRows) Plan(FolioAction action, RuntimeFormulas runtimeFormulas, Guid personId, IReadOnlyList<Guid> rowIds)
	{
		// TryGetEntity and TraitValueSelector need the concrete DynamoCore; any other IDynamoCore
		// would throw InvalidCastException here.
		var core = (DynamoCore)dynamoCore;
		var options = new FormulaExpressionBuildingOptions();
		var writes = new List<(Candidate, IReadOnlyDictionary<Guid, ITraitValueChange>)>();
		var skippedRows = new Dictionary<Guid, ActionSkipReason>();
		// Duplicate ids are planned once, and skippedRows is keyed by row id.
		foreach (var rowId in rowIds.Distinct())
		{
			if (core.TryGetEntity(rowId) is not { } row)
			{
				skippedRows[rowId] = ActionSkipReason.RowNotFound;
				continue;
			}
			// The predicate must evaluate to exactly true with no exception; false, null, a
			// non-boolean or a thrown exception all count as not met.
			if (runtimeFormulas.Predicate is { } predicate && Evaluate(predicate.BuildPredicateExpression(options), row) is not (true, null))
			{
				skippedRows[rowId] = ActionSkipReason.PredicateNotMet;
				continue;
			}
			Candidate? candidate = null;
			// Row targets the row itself; Formula accepts an entity, or a Guid naming a found
			// entity; MyAssignment reaches a work item from a work item, assignment or time slice
			// row and takes the person's first assignment on it, or marks a new one. Any other
			// case leaves candidate null.
			if (action.Target.Kind is ActionTargetKind.Row)
				candidate = new() { RowId = rowId, Target = row };
			else if (action.Target.Kind is ActionTargetKind.Formula && runtimeFormulas.Target is { } target)
				candidate = Evaluate(target.BuildExpression(options), row) switch
				{
					(IDynamoEntity entity, null) => new() { RowId = rowId, Target = entity },
					(Guid id, null) when core.TryGetEntity(id) is { } entity => new() { RowId = rowId, Target = entity },
					_ => null
				};
			else if (action.Target.Kind is ActionTargetKind.MyAssignment && (row as IDynamoWorkItem ?? (row as IDynamoAssignment)?.WorkItem ?? (row as IDynamoTimeSlice)?.Assignment.WorkItem) is { } workItem)
				candidate = dynamoCore.GetAssignmentIds(personId, workItem.Id) is [var assignmentId, ..] && dynamoCore.TryGetAssignment(assignmentId) is { } assignment
					? new() { RowId = rowId, Target = assignment }
					: new() { RowId = rowId, Target = workItem, NewAssignmentWorkItemId = workItem.Id };
			if (candidate is null)
			{
				skippedRows[rowId] = ActionSkipReason.NoTarget;
				continue;
			}
			var changes = new Dictionary<Guid, ITraitValueChange>();
			ActionSkipReason? skipReason = null;
			// Index i pairs action.Writes with runtimeFormulas.Values, which Compile builds in the
			// same order; the loop stops at the first skip reason.
			for (var i = 0; i < action.Writes.Count && skipReason is null; ++i)
			{
				var trait = dynamoCore.TryGetTrait(action.Writes[i].TraitId);
				var (value, fault) = Evaluate(runtimeFormulas.Values[i].BuildExpression(options), row);
				// Entity values become their ids, so they compare with current and suit ChangeOf's
				// Guid case.
				value = value is IDynamoEntity valueEntity ? valueEntity.Id : value;
				// For a new assignment there is no current value, so any non-null value counts as
				// a change.
				var current = candidate.NewAssignmentWorkItemId is null && trait is not null ? Evaluate(core.TraitValueSelector(trait), candidate.Target).Item1 : null;
				current = current is IDynamoEntity currentEntity ? currentEntity.Id : current;
				// Checks run in order: fault, missing trait or a value that does not fit gives
				// ValueFault, then null gives NoValue, then an equal value adds nothing. With two
				// writes where only the second differs, one change is planned and the row is
				// written.
				if (fault is not null || trait is null || (value is not null && !TraitValueConversions.Fits(trait.DataType, value)))
					skipReason = ActionSkipReason.ValueFault;
				else if (value is null)
					skipReason = ActionSkipReason.NoValue;
				else if (!Equals(value, current))
					changes[trait.Id] = ChangeOf(trait.DataType, current, value);
			}
			// Unchanged is assigned only when no other reason was set and no change was found.
			if ((skipReason ??= changes.Count == 0 ? ActionSkipReason.Unchanged : null) is { } reason)
				skippedRows[rowId] = reason;
			else
				writes.Add((candidate, changes));
		}
		return (writes, skippedRows);
	}

	/// <summary>
	/// Hands each list of actions to the observers, in order.
	/// </summary>
	async Task ProcessWorkQueueAsync()
	{
		// Runs until the queue is completed and empty. Observers are copied under the lock and
		// called outside it, one after another, so an observer can dispose its own subscription
		// while being called.
		while (await workQueue.OutputAvailableAsync().ConfigureAwait(false))
		{
			var list = (IReadOnlyList<IAction>)await workQueue.DequeueAsync().ConfigureAwait(false);
			Action<IReadOnlyList<IAction>>[] observers;
			lock (actionsObservers)
				observers = [.. actionsObservers];
			foreach (var observer in observers)
				observer(list);
		}
		// Releases TerminateAsync once the loop has ended.
		workQueueTerminated.Set();
	}
}
