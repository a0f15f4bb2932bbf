using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Tachyon.Data.Sqlite
{
    /// <summary>
    /// Creates <see cref="SqliteDbContext"/> instances which are configured with the directory of the current workspace.
    /// </summary>
    /// <param name="location"> The path of the workspace file. </param>
    public class SqliteDbContextFactory(string location) : IDbContextFactory<SqliteDbContext>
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
                // The first call creates the workspace file and its schema when the file is new.
                await TachyonSqlite.ConfigureDbContextOptionsBuilderAsync(builder, location,
                    cancellationToken).ConfigureAwait(false);
                options = builder.Options;
            }
            return new(options);
        }

        /// <inheritdoc/>
        public SqliteDbContext CreateDbContext() => CreateDbContextAsync().GetAwaiter().GetResult();
    }
}
