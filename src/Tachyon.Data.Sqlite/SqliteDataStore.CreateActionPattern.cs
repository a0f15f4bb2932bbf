/*
 * Adds a new action pattern after checking that no stored pattern has the same Id, then saves it,
 * all in one short-lived context.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask CreateActionPatternAsync(ActionPattern pattern)
    {
        ArgumentNullException.ThrowIfNull(pattern);
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // A duplicate Id throws before anything is added, so nothing is written for it.
            if (await dbContext.ActionPatterns.AnyAsync(p => p.PatternId == pattern.Id).ConfigureAwait(false))
                throw new InvalidOperationException($"An {nameof(ActionPattern)} with ID {pattern.Id} already exists in the workspace.");
            _ = await dbContext.ActionPatterns.AddAsync(new SqliteActionPattern(pattern)).ConfigureAwait(false);
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }
}
