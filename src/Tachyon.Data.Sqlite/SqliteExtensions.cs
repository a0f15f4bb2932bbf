namespace Tachyon.Data.Sqlite;

/// <summary>
/// Small helpers the store calls on EF Core's sets and exceptions.
/// </summary>
internal static class SqliteExtensions
{
    /// <summary>
    /// Finds the row with the given primary key, or null when there is none.
    /// </summary>
    public static ValueTask<TEntity?> GetByIdAsync<TEntity>(this DbSet<TEntity> set, object id) where TEntity : class =>
        set.FindAsync(id);

    /// <summary>
    /// Whether the save failed because SQLite was busy or locked, so trying again may succeed; the
    /// primary code is the low byte of the extended code.
    /// </summary>
    public static bool IsTransient(this DbUpdateException exception, out int errorCode, out int extendedErrorCode)
    {
        (errorCode, extendedErrorCode) = exception.InnerException is SqliteException sqliteException ? (sqliteException.SqliteErrorCode, sqliteException.SqliteExtendedErrorCode) : (0, 0);
        return (extendedErrorCode & 0xFF) is SqliteDataStore.sqliteBusyErrorCode or SqliteDataStore.sqliteLockedErrorCode;
    }
}
