using Autofac;

namespace Tachyon.Data.Sqlite;

/// <summary>
/// Registration of the SQLite store with the Autofac container.
/// </summary>
public static class SqliteContainerConfiguration
{
    /// <summary>
    /// Registers the store of one open workspace, kept in the SQLite file at <paramref name="location"/> (created
    /// when it does not exist); apply it to the workspace's child lifetime scope together with
    /// <c>RegisterWorkspace</c>.
    /// </summary>
    public static ContainerBuilder RegisterSqliteWorkspace(this ContainerBuilder builder, string location)
    {
        builder.RegisterInstance(new SqliteDbContextFactory(location)).As<IDbContextFactory<SqliteDbContext>>();
        builder.RegisterType<SqliteDataStore>().As<IDataStore>().InstancePerLifetimeScope();
        builder.RegisterType<SqliteFolioWriter>().As<IFolioWriter>().InstancePerLifetimeScope();
        return builder;
    }
}
