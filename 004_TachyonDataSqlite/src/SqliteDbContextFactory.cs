using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Tachyon.Data.Sqlite
{
    /// <summary>
    /// Creates <see cref="SqliteDbContext"/> instances which are configured with the directory of the current workspace.
    /// </summary>
    public class SqliteDbContextFactory : IDbContextFactory<SqliteDbContext>
    {
        /// <summary>
        /// Built once on the first call and reused, so the workspace location is read only then;
        /// later workspace changes are not picked up.
        /// </summary>
        private DbContextOptions<SqliteDbContext> options;

        /// <inheritdoc/>
        public async Task<SqliteDbContext> CreateDbContextAsync(CancellationToken cancellationToken = default)
        {
            if (options is null)
            {
                var builder = new DbContextOptionsBuilder<SqliteDbContext>();
                // A null workspace location is passed through as is when no workspace is open.
                await TachyonSqlite.ConfigureDbContextOptionsBuilderAsync(builder, DynamoApplicationComponent.Workspace?.Location,
                    cancellationToken).ConfigureAwait(false);
                options = builder.Options;
            }
            return new(options);
        }
    }
}
