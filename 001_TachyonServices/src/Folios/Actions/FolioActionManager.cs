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
		// Each dependency is rejected when null here, so later members can use the fields without
		// null checks.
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
		// Wraps the same collection, so callers see changes to actions without being able to
		// modify it.
		Actions = new ReadOnlyObservableCollection<IAction>(actions);
		// Started last, after every field and the Actions wrapper exist, because the
		// initialization task may run synchronously up to its first await and touch any of them.
		Initialization = InitializeAsync();
	}

	/// <summary>
	/// Returns the pair as (value, exception), reversed from the observer's (exception, value)
	/// evaluation, so callers deconstruct value first; the observable expression is disposed as
	/// soon as the evaluation is read.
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
	private readonly List<Action<IReadOnlyList<IAction>>> actionsObservers;
	private readonly IActiveAssignments activeAssignments;
	private readonly AsyncLock applyLock;
	private readonly IDataStore dataStore;
	private readonly IDynamoCore dynamoCore;
	private readonly IExpressionObserver expressionObserver;
	private readonly Dictionary<Guid, FolioAction> folioActions;
	private readonly IFormulaChecker formulaChecker;
	/// <summary>
	/// Set separately from the queue itself; the work queue and the termination event are both
	/// created once, in the constructor.
	/// </summary>
	private bool isWorkQueueCompleted;
	private readonly ILifetimeScope lifetimeScope;
	private readonly IRuntimeFormulaTranscoder runtimeFormulaTranscoder;
	private readonly AsyncProducerConsumerQueue<object> workQueue;
	private readonly AsyncManualResetEvent workQueueTerminated;

	sealed record Candidate
	{
		public Guid RowId { get; init; }
		public IDynamoEntity Target { get; init; }
		/// <summary>
		/// Null when the candidate row has no new assignment work item.
		/// </summary>
		public Guid? NewAssignmentWorkItemId { get; init; }
	}

	sealed partial class FrozenClock : SyncDisposable, IClock
	{
		/// <summary>
		/// Local time is derived from the fixed instant and the zone's base offset, ignoring
		/// daylight saving; for example, an instant of 12:00 UTC with a base offset of -05:00 reads
		/// as 07:00-05:00.
		/// </summary>
		public DateTimeOffset Now => UtcNow.ToOffset(TimeZone.BaseUtcOffset);
		public TimeZoneInfo TimeZone => timeZone;
		public DateTimeOffset UtcNow => instant;
		private DateTimeOffset instant;
		private TimeZoneInfo timeZone = null!;
	}

	/// <summary>One action's runtime formulas.</summary>
	sealed record RuntimeFormulas
	{
		public IRuntimeFormulaNode Target { get; init; }
		public IRuntimeFormulaNode Predicate { get; init; }
		/// <summary>
		/// One transcoded node per action value, held alongside the target and predicate nodes.
		/// </summary>
		public IReadOnlyList<IRuntimeFormulaNode> Values { get; init; }
	}

	sealed partial class ActionsObservation : IDisposable
	{
		private FolioActionManager manager;
		private Action<IReadOnlyList<IAction>> observer;
	}
}
