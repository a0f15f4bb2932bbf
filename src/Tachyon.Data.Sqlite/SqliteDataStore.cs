/*
 * Stores workspace data in SQLite through Entity Framework Core. This part declares the shared
 * constants and fields used by the other partial files, plus two static trait-value helpers that
 * work on a context the caller passes in. InitializeAsync fills timingEndsAtInitialization and
 * starts the processing task. TerminateAsync sets terminatedEvent and completes
 * dynamoCoreAppliedChangesQueue. initializationLock keeps two initializations from running at
 * once.
 */
using System.Collections.Concurrent;
using Epiforge.Extensions.Components;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Data;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using Nito.AsyncEx;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Tachyon.Services.Dynamo;

namespace Tachyon.Data.Sqlite;

/// <summary>
/// A data store that saves data in a SQLite database.
/// </summary>
public partial class SqliteDataStore :
    SyncDisposable,
    IDataStore
{
    internal const int sqliteBusyErrorCode = 5;
    private const int sqliteIoErrorCode = 10;
    internal const int sqliteLockedErrorCode = 6;
    /// <summary>
    /// Transient runs its operation once plus up to five retries, waiting 50 ms before each retry.
    /// Attempts 0 to 4 that fail with a transient DbUpdateException are retried, and a failure at
    /// attempt 5 propagates, so there are at most six runs and 250 ms of waiting.
    /// </summary>
    private const int transientRetryAttempts = 5;
    private const int transientRetryDelayMilliseconds = 50;

    /// <summary>
    /// A new, short-lived context is created from this factory for each call.
    /// </summary>
    private readonly IDbContextFactory<SqliteDbContext> dbContextFactory;
    private volatile bool durabilityUnavailable;
    private readonly IDynamoCore dynamoCore;
    /// <summary>
    /// TerminateAsync calls CompleteAdding on this queue and then awaits the processing task
    /// started by InitializeAsync.
    /// </summary>
    private readonly AsyncProducerConsumerQueue<object> dynamoCoreAppliedChangesQueue;
    private readonly ConcurrentDictionary<TaskCompletionSource, byte> enlistments;
    /// <summary>
    /// This lock lets only one InitializeAsync run at a time, and isInitialized is read and set
    /// only while it is held.
    /// </summary>
    private readonly AsyncLock initializationLock;
    /// <summary>
    /// Read through IsFaulted. It is volatile so that reads on other threads see the latest value.
    /// </summary>
    private volatile bool isFaulted;
    /// <summary>
    /// Filled once in InitializeAsync with each person's timing end. A person with no entry reads
    /// back as null from GetTimingEndAtInitializationAsync.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, DateTimeOffset> timingEndsAtInitialization;
    private bool isInitialized;
    private readonly ILogger<SqliteDataStore> logger;
    /// <summary>
    /// TerminateAsync sets this event.
    /// </summary>
    private readonly AsyncManualResetEvent terminatedEvent;

    /// <inheritdoc/>
    public ValueTask<DateTimeOffset?> GetTimingEndAtInitializationAsync(Guid personId) =>
        new ValueTask<DateTimeOffset?>(timingEndsAtInitialization.TryGetValue(personId, out var endsAt) ? endsAt : null);

    /// <summary>
    /// ExecuteSqlRawAsync runs the DELETE at once and not at SaveChanges. It removes trait values
    /// whose GuidValue is set but matches no Id in Assignments, ListValues, People, TimeSlices,
    /// Traits or WorkItems. Rows with a null GuidValue are never touched.
    /// </summary>
    internal static Task RemoveUnusedTraitValueAsync(SqliteDbContext dbContext) =>
        dbContext.Database.ExecuteSqlRawAsync(
            "DELETE FROM\n" +
            "    TraitValues\n" +
            "WHERE\n" +
            "    GuidValue IS NOT NULL\n" +
            "    AND GuidValue NOT IN (\n" +
            "        SELECT\n" +
            "            Id\n" +
            "        FROM\n" +
            "            Assignments\n" +
            "        UNION\n" +
            "        SELECT\n" +
            "            Id\n" +
            "        FROM\n" +
            "            ListValues\n" +
            "        UNION\n" +
            "        SELECT\n" +
            "            Id\n" +
            "        FROM\n" +
            "            People\n" +
            "        UNION\n" +
            "        SELECT\n" +
            "            Id\n" +
            "        FROM\n" +
            "            TimeSlices\n" +
            "        UNION\n" +
            "        SELECT\n" +
            "            Id\n" +
            "        FROM\n" +
            "            Traits\n" +
            "        UNION\n" +
            "        SELECT\n" +
            "            Id\n" +
            "        FROM\n" +
            "            WorkItems\n" +
            "    );");

    /// <summary>
    /// Applies trait changes keyed by trait ID to the values of one entity and returns the tracked
    /// entities that were added or updated. Nothing is saved here; the caller owns SaveChanges and
    /// any transaction. A null value removes the entity's value for that trait, and removed values
    /// are not part of the result.
    /// </summary>
    internal static async ValueTask<IReadOnlyList<SqliteTraitValue>> ApplyTraitValueChangesAsync(SqliteDbContext dbContext, BuiltInType entityType, Guid entityId, IReadOnlyDictionary<Guid, ITraitValue?> changeSetTraitValues)
    {
        // Collects the tracked instances that were added or updated, in the dictionary's order.
        // Removals are not added.
        var applied = new List<SqliteTraitValue>();
        foreach (var (traitId, traitValue) in changeSetTraitValues)
        {
            // FindAsync returns a trait already tracked by this context before it queries. An
            // unknown trait throws a SqliteException with code 19, and changes already staged in
            // this loop stay staged for the caller to save or drop.
            var trait = await dbContext.Traits.FindAsync(traitId).ConfigureAwait(false) ?? throw new SqliteException($"Could not find Trait with ID {traitId}", 19);
            if (traitValue is null)
            {
                // RemoveRange runs the query and marks each matching row as Deleted. The rows are
                // deleted only when the caller saves.
                dbContext.TraitValues.RemoveRange(dbContext.TraitValues.Where(traitValue => traitValue.OfTraitId == traitId && traitValue.ForEntityId == entityId));
                continue;
            }
            // The unique index allows one value per trait and entity.
            var gotTraitValue = dbContext.TraitValues.FirstOrDefault(gotTraitValue => gotTraitValue.OfTraitId == trait.Id && gotTraitValue.ForEntityId == entityId);
            // GuidValue copies the value only for GuidTraitValue and is null for every other kind.
            // RemoveUnusedTraitValueAsync uses this column.
            var guidValue = (traitValue as GuidTraitValue)?.Value;
            if (gotTraitValue is null)
            {
                // Only the For…Id column that matches entityType gets entityId, and the others
                // stay null. For Person, ForPersonId equals entityId and the other five are null.
                // A type outside those six sets none of them, and only ForEntityId is set.
                var newTraitValue = new SqliteTraitValue
                {
                    OfTraitId = trait.Id,
                    ForEntityId = entityId,
                    ForTraitId = entityType is BuiltInType.Trait ? entityId : null,
                    ForListValueId = entityType is BuiltInType.ListValue ? entityId : null,
                    ForPersonId = entityType is BuiltInType.Person ? entityId : null,
                    ForWorkItemId = entityType is BuiltInType.WorkItem ? entityId : null,
                    ForAssignmentId = entityType is BuiltInType.Assignment ? entityId : null,
                    ForTimeSliceId = entityType is BuiltInType.TimeSlice ? entityId : null,
                    Value = traitValue,
                    GuidValue = guidValue
                };
                // Add returns an EntityEntry, and its Entity is the tracked instance the caller
                // gets back.
                applied.Add(dbContext.TraitValues.Add(newTraitValue).Entity);
            }
            else
            {
                // The existing row keeps its identity and no second row is added.
                gotTraitValue.Value = traitValue;
                // GuidValue is reset together with Value, so a value that changes from a Guid to
                // another kind clears GuidValue.
                gotTraitValue.GuidValue = guidValue;
                applied.Add(gotTraitValue);
            }
        }
        return applied;
    }
}
