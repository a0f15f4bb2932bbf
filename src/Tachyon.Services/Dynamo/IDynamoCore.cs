/*
 * The contract for the core that holds the entity state. It combines transactions, entity lookup,
 * live queries and synchronous disposal. There are events for each kind of state change and for
 * each stage of a transaction: applying, applied or rejected. The core is loaded from a list of
 * change sets, synchronously or asynchronously. It also offers Read overloads that run an action
 * or function and give back its result, and a way to reserve an assignment before it is created.
 */
using Epiforge.Extensions.Components;
namespace Tachyon.Services.Dynamo;

using Tachyon.Data;

public interface IDynamoCore : ISyncDisposable, IDynamoTransactor, IDynamoEntityLookup, IDynamoQueryable, IEquatable<IDynamoCore>
{
    event EventHandler<DynamoCoreChangeSetEventArgs>? ChangeSetApplied;

    event EventHandler<DynamoCoreEntityEventArgs>? EntityCreated;

    event EventHandler<DynamoCoreEntityEventArgs>? EntityDeleted;

    event EventHandler<DynamoCorePersonEventArgs>? PersonAwayChanged;

    event EventHandler<DynamoCorePersonEventArgs>? PersonTimingSliceChanged;

    event EventHandler<DynamoCoreTimeSliceEventArgs>? TimeSliceAssignmentChanged;

    event EventHandler<DynamoCoreTimeSliceEventArgs>? TimeSliceRangeChanged;

    event EventHandler<DynamoCoreTimeSlicesEventArgs>? TimingSlicesTick;

    event EventHandler<DynamoCoreTraitValueEventArgs>? TraitValueCreated;

    event EventHandler<DynamoCoreTraitValueEventArgs>? TraitValueDeleted;

    event EventHandler<DynamoCoreTraitValueEventArgs>? TraitValueUpdated;

    event EventHandler<DynamoCoreTransactionEventArgs>? TransactionApplied;

    event EventHandler<DynamoCoreTransactionApplyingEventArgs>? TransactionApplying;

    event EventHandler<DynamoCoreTransactionRejectedEventArgs>? TransactionRejected;

    /// <summary>
    /// A default method that forwards with a default token, so this call cannot be cancelled.
    /// </summary>
    public Task InitializeAsync(IReadOnlyList<IDynamoChangeSet> changeSets) => InitializeAsync(changeSets, default);

    IReadOnlyList<Guid> GetAssignmentIds(Guid personId, Guid workItemId);

    void Initialize(IReadOnlyList<IDynamoChangeSet> changeSets, CancellationToken cancellationToken);

    Task InitializeAsync(IReadOnlyList<IDynamoChangeSet> changeSets, CancellationToken cancellationToken);

    /// <summary>
    /// Returns a prospect whose Dispose runs the core's release action at most once.
    /// </summary>
    DynamoProspect<IDynamoAssignment> ProspectAssignment(Guid assignmentId, Guid personId, Guid workItemId);

    void Read(Action action);

    T Read<T>(Func<T> func);

    Task ReadAsync(Action action);

    Task<T> ReadAsync<T>(Func<T> func);
}
