/*
 * Sets or clears the work schedule for one person, or for the shared row when personId is null.
 */
namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask SetWorkScheduleAsync(Guid? personId, WorkSchedule? schedule)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // A null personId matches the row whose PersonId is null, so the shared schedule is
            // handled the same way as a person's.
            if (await dbContext.WorkSchedules.FirstOrDefaultAsync(gotSchedule => gotSchedule.PersonId == personId).ConfigureAwait(false) is SqliteWorkSchedule existingSchedule)
            {
                // A null schedule removes the row.
                if (schedule is null)
                    _ = dbContext.WorkSchedules.Remove(existingSchedule);
                else
                    existingSchedule.Schedule = schedule;
            }
            else if (schedule is not null)
            {
                // A new shared schedule gets a null Person. For a person's schedule, the person is
                // looked up and not checked here.
                var gotPerson = personId is not Guid gotPersonId ? null : await dbContext.People.GetByIdAsync(gotPersonId).ConfigureAwait(false);
                var newSchedule = new SqliteWorkSchedule
                {
                    Person = gotPerson,
                    Schedule = schedule
                };
                _ = await dbContext.WorkSchedules.AddAsync(newSchedule).ConfigureAwait(false);
            }
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }
}
