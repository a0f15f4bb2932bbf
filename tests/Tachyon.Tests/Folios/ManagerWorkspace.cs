/*
 * Builds the test workspace. The constructor makes a container with a fake clock set to a Monday
 * at 9:00 UTC and a UTC time zone, then a lifetime scope backed by a randomly named SQLite file in
 * the temp folder. The constructor is private, so OpenAsync is the way in: it initializes either a
 * client session or the data store, creates the person, and adds name and done traits plus two
 * work items. DisposeAsync shuts these down and deletes the file.
 */
using Autofac;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Time.Testing;
using Tachyon.Data;
using Tachyon.Data.Sqlite;
using Tachyon.Services;
using Tachyon.Services.Dynamo;

namespace Tachyon.Tests.Folios;

/// <summary>
/// A workspace on a SQLite file in a temp folder, resolved as the program registers it, with a fake
/// clock, a person (set up through the client session, when there is one) and two named work items.
/// </summary>
public sealed class ManagerWorkspace : IAsyncDisposable
{
    public static readonly DateTimeOffset Monday = new(2026, 1, 5, 9, 0, 0, TimeSpan.Zero);
    /// <summary>
    /// An empty trait map shared by the entities created without trait values.
    /// </summary>
    static readonly Dictionary<Guid, ITraitValue> none = [];

    /// <summary>
    /// Each instance gets fresh ids for its traits and work items.
    /// </summary>
    public readonly Guid NameTraitId = Guid.NewGuid(), DoneTraitId = Guid.NewGuid(), ReportId = Guid.NewGuid(), InvoiceId = Guid.NewGuid();
    public readonly FakeTimeProvider Time = new(Monday);
    readonly IContainer container;
    readonly string path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.tachyon");

    ManagerWorkspace()
    {
        var builder = new ContainerBuilder().RegisterTachyonServices();
        builder.RegisterInstance(Time).As<TimeProvider>();
        builder.RegisterInstance(new ClockOptions { TimeZone = TimeZoneInfo.Utc });
        container = builder.Build();
        Scope = container.BeginLifetimeScope(workspace => workspace.RegisterWorkspace().RegisterSqliteWorkspace(path));
        Core = Scope.Resolve<IDynamoCore>();
    }

    public ILifetimeScope Scope { get; }

    public IDynamoCore Core { get; }

    /// <summary>
    /// This is a random id unless OpenAsync with a session replaces it with the session's
    /// perspective person.
    /// </summary>
    public Guid PersonId { get; private set; } = Guid.NewGuid();

    public IClientSession? Session { get; private set; }

    public static async Task<ManagerWorkspace> OpenAsync(bool withSession = false)
    {
        var workspace = new ManagerWorkspace();
        if (withSession)
        {
            workspace.Session = workspace.Scope.Resolve<IClientSession>();
            await workspace.Session.InitializeAsync();
            await workspace.Session.SetupWorkspaceAsync("Ada");
            // With a session, the person comes from workspace setup rather than from a
            // CreatePeople transaction.
            workspace.PersonId = workspace.Session.PerspectivePersonId;
        }
        else
        {
            await workspace.Scope.Resolve<IDataStore>().InitializeAsync();
            await workspace.Core.ApplyTransactionAsync(new([new CreatePeople([new Person(workspace.PersonId, none)])], "person", workspace.PersonId));
        }
        // This runs after either branch, so the traits and work items are created by a person who
        // already exists.
        await workspace.Core.ApplyTransactionAsync(new(
        [
            new CreateTraits([new Trait(workspace.NameTraitId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.SingleLineText, none), new Trait(workspace.DoneTraitId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.Boolean, none)]),
            new CreateWorkItems(
            [
                new WorkItem(workspace.ReportId, new Dictionary<Guid, ITraitValue> { [workspace.NameTraitId] = new StringTraitValue(DataType.SingleLineText, "Write the report") }),
                new WorkItem(workspace.InvoiceId, new Dictionary<Guid, ITraitValue> { [workspace.NameTraitId] = new StringTraitValue(DataType.SingleLineText, "Send the invoice") }),
            ]),
        ], "create", workspace.PersonId));
        return workspace;
    }

    /// <summary>
    /// Starts the person timing the work item, on a new assignment and time slice.
    /// </summary>
    public Task StartTimingAsync(Guid workItemId) =>
        Core.ApplyTransactionAsync(new([new StartTiming(PersonId, BuiltInType.WorkItem, workItemId, Guid.NewGuid(), Guid.NewGuid())], "start", PersonId));

    /// <summary>
    /// The value of a trait of an entity, as the graph has it now.
    /// </summary>
    public async Task<object?> TraitValueAsync(Guid workItemId, Guid traitId)
    {
        // The null-forgiving lookups assume that both ids exist in the graph.
        using var query = await Core.QueryTraitValueAsync(Core.TryGetWorkItem(workItemId)!, Core.TryGetTrait(traitId)!);
        return query.Value;
    }

    public async ValueTask DisposeAsync()
    {
        if (Session is not null)
            await Session.TerminateAsync();
        // The data store is terminated before its scope is disposed, and pools are cleared before
        // deletion because pooled SQLite connections can keep the file open.
        await Scope.Resolve<IDataStore>().TerminateAsync();
        await Scope.DisposeAsync();
        await container.DisposeAsync();
        SqliteConnection.ClearAllPools();
        File.Delete(path);
    }
}
