using System.Collections.ObjectModel;
using Autofac;
using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable;
using Nito.AsyncEx;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;
using Tachyon.Services.Statuses;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Statuses;

public sealed partial class FolioStatusManager : SyncDisposable, IStatusManager
{
    /// <summary>
    /// Keyed by status and person together, so one person's choice for a status never overwrites
    /// another person's choice for the same status.
    /// </summary>
    readonly Dictionary<(Guid StatusId, Guid PersonId), bool> alertingChoices = [];
    readonly AsyncLock applyLock = new();
    readonly IDataStore dataStore;
    readonly IDynamoCore dynamoCore;
    readonly IExpressionObserver expressionObserver;
    readonly Dictionary<Guid, FolioStatus> folioStatuses = [];
    readonly IFormulaChecker formulaChecker;
    bool isWorkQueueCompleted;
    readonly ILifetimeScope lifetimeScope;
    /// <summary>
    /// Records whose alerting choices have already been read, so the data store is queried at most
    /// once per person.
    /// </summary>
    readonly HashSet<Guid> peopleWithLoadedAlertingChoices = [];
    readonly Dictionary<Guid, FolioPersonStatusSet> personStatusSets = [];
    readonly IRuntimeFormulaTranscoder runtimeFormulaTranscoder;
    readonly ObservableCollection<IStatus> statuses = [];
    readonly List<Action<IReadOnlyList<IStatus>>> statusesObservers = [];
    readonly IViewManager viewManager;
    /// <summary>
    /// Background work is pushed here and drained one item at a time by ProcessWorkQueueAsync,
    /// which keeps the jobs in order and never overlapping.
    /// </summary>
    readonly AsyncProducerConsumerQueue<object> workQueue = new();
    /// <summary>
    /// Set once the queue loop has stopped, so termination can wait for in-flight work to finish.
    /// </summary>
    readonly AsyncManualResetEvent workQueueTerminated = new();

    /// <summary>
    /// Read-only wrapper over statuses; observers can watch the set but cannot change it.
    /// </summary>
    readonly ReadOnlyObservableCollection<IStatus> readOnlyStatuses;

    public Task Initialization { get; }
    public ReadOnlyObservableCollection<IStatus> Statuses { get; }

    public partial Task<bool> ApplyStatusChangesAsync(StatusChanges changes);

    private partial Task<bool> ApplyUnderLockAsync(StatusChanges changes, IReadOnlyDictionary<Guid, (IRuntimeFormulaNode? ValueFormula, IRuntimeFormulaNode? VisualFormula)> replacedRuntimeFormulas);

    private partial Task InitializeAsync();

    public partial Task<IDisposable> ObserveStatusesAsync(Action<IReadOnlyList<IStatus>> observer);

    public partial Task<IPersonStatuses> OpenPersonStatusesAsync(Guid personId);

    private partial Task ProcessWorkQueueAsync();

    private partial Task ReplaceDeletedEntityUnderApplyLockAsync(IDynamoEntity entity);

    public partial Task<bool> SetPersonStatusAlertingAsync(Guid personId, Guid statusId, bool? isAlerting);

    public partial ValueTask TerminateAsync();

    /// <summary>
    /// Handle returned to a statuses observer; disposing it unsubscribes that observer.
    /// </summary>
    sealed class StatusesObservation(FolioStatusManager parent, Action<IReadOnlyList<IStatus>> observer) : IDisposable
    {
        public void Dispose()
        {
            // List.Remove drops only the first match, so an observer registered twice needs two
            // disposals.
            parent.statusesObservers.Remove(observer);
        }
    }
}
