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
using Tachyon.Scripting;

namespace Tachyon.Data.Sqlite;

/// <summary>
/// A data store that saves data in a SQLite database.
/// </summary>
public partial class SqliteDataStore :
    SyncDisposable,
    IDataStore
{
    /// <summary>
    /// SQLite primary result codes used to recognise busy, locked and I/O conditions; the extended
    /// codes share these low bits.
    /// </summary>
    private const int sqliteBusyErrorCode = 5;
    private const int sqliteIoErrorCode = 10;
    private const int sqliteLockedErrorCode = 6;
    /// <summary>
    /// Transient retries this many times after the first try, so an operation runs at most six
    /// times in all.
    /// </summary>
    private const int transientRetryAttempts = 5;
    /// <summary>
    /// Fixed pause between retries, so five retries wait about 250 milliseconds in total.
    /// </summary>
    private const int transientRetryDelayMilliseconds = 50;

    private readonly IDbContextFactory<SqliteDbContext> dbContextFactory;
    /// <summary>
    /// Volatile because it is read and written from different threads without a lock.
    /// </summary>
    private volatile bool durabilityUnavailable;
    private readonly IDynamoCore dynamoCore;
    private readonly AsyncProducerConsumerQueue<object> dynamoCoreAppliedChangesQueue;
    private readonly ConcurrentDictionary<TaskCompletionSource, byte> enlistments;
    private readonly AsyncLock initializationLock;
    private volatile bool isFaulted;
    /// <summary>
    /// Filled once during InitializeAsync and only read afterwards; a person with no entry reads
    /// back as null.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, DateTimeOffset> timingEndsAtInitialization;
    private bool isInitialized;
    private readonly ILogger<SqliteDataStore> logger;
    private readonly AsyncManualResetEvent terminatedEvent;

    /// <inheritdoc/>
    public ValueTask<DateTimeOffset?> GetTimingEndAtInitializationAsync(Guid personId) =>
        new ValueTask<DateTimeOffset?>(timingEndsAtInitialization.TryGetValue(personId, out var endsAt) ? endsAt : null);

    /// <summary>
    /// Deletes trait values whose Guid points at no row in any of the listed tables, so removing
    /// the referenced row elsewhere needs no matching trait value delete. Rows with a null
    /// GuidValue are never touched. This runs as raw SQL straight away and does not wait for
    /// SaveChanges.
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
    /// Applies trait changes keyed by trait ID and returns the tracked entities that were added or
    /// updated. Nothing is saved here; the caller owns SaveChanges and any transaction. A null
    /// value removes every value for that trait, and removed values are not part of the result.
    /// </summary>
    internal static async ValueTask<IReadOnlyList<SqliteTraitValue>> ApplyTraitValueChangesAsync(SqliteDbContext dbContext, IReadOnlyDictionary<Guid, ITraitValue> changeSetTraitValues)
    {
        var applied = new List<SqliteTraitValue>();
        foreach (var (traitId, traitValue) in changeSetTraitValues)
        {
            // Error code 19 is SQLite's constraint code, so a missing trait is reported like a
            // foreign key failure.
            var trait = await dbContext.Traits.FindAsync(traitId).ConfigureAwait(false) ?? throw new SqliteException($"Could not find Trait with ID {traitId}", 19);
            if (traitValue is null)
            {
                // The lambda parameter hides the loop variable; the filter compares only
                // AttributeId against traitId.
                dbContext.TraitValues.RemoveRange(dbContext.TraitValues.Where(traitValue => traitValue.AttributeId == traitId));
                continue;
            }
            // Only the first existing value for the trait is taken, so one value per trait is
            // assumed.
            var gotTraitValue = dbContext.TraitValues.FirstOrDefault(gotTraitValue => gotTraitValue.AttributeId == trait.Id);
            var updatedTraitValue = new SqliteTraitValue(traitValue, trait);
            if (gotTraitValue is null)
            {
                // A new value must carry the field its type needs; derived values can never be
                // stored.
                switch (updatedTraitValue.ValueType)
                {
                case TraitValueType.Derived:
                    throw new InvalidOperationException($"Cannot create or update derived {nameof(TraitValue)}");
                case TraitValueType.Guid:
                    if (updatedTraitValue.GuidValue is null)
                        throw new ArgumentNullException(nameof(traitValue));
                    updatedTraitValue.ApplyValue(updatedTraitValue.GuidValue);
                    break;
                case TraitValueType.Number:
                    // The pattern accepts only true or false, so a null NumberValue is rejected.
                    if (updatedTraitValue.NumberValue is not true and not false)
                        throw new ArgumentNullException(nameof(traitValue));
                    updatedTraitValue.ApplyValue(updatedTraitValue.NumberValue);
                    break;
                case TraitValueType.Text:
                    if (updatedTraitValue.TextValue is null)
                        throw new ArgumentNullException(nameof(traitValue));
                    updatedTraitValue.ApplyValue(updatedTraitValue.TextValue);
                    break;
                }
                applied.Add(dbContext.TraitValues.Add(updatedTraitValue).Entity);
            }
            else
            {
                // On update a missing field is not an error: the existing row keeps its other
                // columns and only the copied values change.
                switch (updatedTraitValue.ValueType)
                {
                case TraitValueType.Derived:
                    throw new InvalidOperationException($"Cannot create or update derived {nameof(TraitValue)}");
                case TraitValueType.Guid:
                    if (updatedTraitValue.GuidValue is not null)
                        updatedTraitValue.ApplyValue(updatedTraitValue.GuidValue);
                    break;
                case TraitValueType.Number:
                    if (updatedTraitValue.NumberValue is true or false)
                        updatedTraitValue.ApplyValue(updatedTraitValue.NumberValue);
                    break;
                case TraitValueType.Text:
                    if (updatedTraitValue.TextValue is not null)
                        updatedTraitValue.ApplyValue(updatedTraitValue.TextValue);
                    break;
                }
                // SetValues copies scalar properties onto the tracked entity, so the existing row
                // keeps its identity and no second row is added.
                dbContext.Entry(gotTraitValue).CurrentValues.SetValues(updatedTraitValue);
                applied.Add(gotTraitValue);
            }
        }
        return applied;
    }
}
