namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask<WorkSchedule?> GetWorkScheduleAsync(Guid? personId)
    {
        // A null personId matches the shared schedule row. No row reads back as null; more than
        // one throws.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            return await dbContext.WorkSchedules.Where(gotSchedule => gotSchedule.PersonId == personId).Select(gotSchedule => gotSchedule.Schedule).SingleOrDefaultAsync().ConfigureAwait(false);
    }
}
