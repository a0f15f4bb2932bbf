namespace Tachyon.Data.Sqlite;

/// <summary>
/// Connects the store's contexts to a workspace file.
/// </summary>
public static class TachyonSqlite
{
    /// <summary>
    /// Points <paramref name="builder"/> at the SQLite workspace file at <paramref name="location"/>; a file that does
    /// not exist yet is created with the workspace schema.
    /// </summary>
    /// <param name="builder"> The options builder to configure. </param>
    /// <param name="location"> The path of the workspace file. </param>
    /// <param name="cancellationToken"> A <see cref="CancellationToken"/> to observe while the schema is created. </param>
    public static async Task ConfigureDbContextOptionsBuilderAsync(DbContextOptionsBuilder<SqliteDbContext> builder, string location, CancellationToken cancellationToken = default)
    {
        builder.UseSqlite(new SqliteConnectionStringBuilder { DataSource = location }.ConnectionString);
        await using var dbContext = new SqliteDbContext(builder.Options);
        await dbContext.Database.EnsureCreatedAsync(cancellationToken).ConfigureAwait(false);
    }
}
