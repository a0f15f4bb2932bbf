using Autofac;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Time.Testing;
using Tachyon.Data;
using Tachyon.Data.Sqlite;
using Tachyon.Services;
using Tachyon.Services.Dynamo;

namespace Tachyon.Tests.Editors;

/// <summary>
/// A workspace on a SQLite file, resolved as the program registers it, with a fake clock: work items
/// named by a name trait (the workspace's work item name trait) with a due date, a person, and (once
/// <see cref="CreateAsync"/> has run) two work items, the person's assignment on the first and two of
/// its time slices on Monday, 9:00 to 10:00 and 11:00 to 12:00.
/// </summary>
public sealed class EditorWorkspace : IAsyncDisposable
{
    public static readonly DateTimeOffset Monday = new(2026, 1, 5, 9, 0, 0, TimeSpan.Zero);
    static readonly Dictionary<Guid, ITraitValue> none = [];

    public readonly Guid NameTraitId = Guid.NewGuid(), DueTraitId = Guid.NewGuid(), PersonId = Guid.NewGuid(), WorkItemId = Guid.NewGuid(), OtherWorkItemId = Guid.NewGuid(), AssignmentId = Guid.NewGuid(), FirstSliceId = Guid.NewGuid(), SecondSliceId = Guid.NewGuid();
    readonly string path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.tachyon");
    readonly IContainer container;

    public EditorWorkspace()
    {
        var builder = new ContainerBuilder().RegisterTachyonServices();
        builder.RegisterInstance(Time).As<TimeProvider>();
        builder.RegisterInstance(new ClockOptions { TimeZone = TimeZoneInfo.Utc });
        container = builder.Build();
        Scope = container.BeginLifetimeScope(workspace => workspace.RegisterWorkspace().RegisterSqliteWorkspace(path));
        Core = Scope.Resolve<IDynamoCore>();
        Store = Scope.Resolve<IDataStore>();
    }

    public FakeTimeProvider Time { get; } = new(Monday.AddHours(8));

    public ILifetimeScope Scope { get; }

    public IDynamoCore Core { get; }

    public IDataStore Store { get; }

    public static async Task<EditorWorkspace> CreateAsync()
    {
        var workspace = new EditorWorkspace();
        await workspace.Store.InitializeAsync();
        await workspace.Store.SetWorkspaceGuidMetadatumAsync(WorkspaceMetadatumKey.WorkItemNameTraitId, workspace.NameTraitId);
        await workspace.Core.ApplyTransactionAsync(new(
        [
            new CreateTraits([new Trait(workspace.NameTraitId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.SingleLineText, none), new Trait(workspace.DueTraitId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.DateTime, none)]),
            new CreatePeople([new Person(workspace.PersonId, none)]),
            new CreateWorkItems([new WorkItem(workspace.WorkItemId, workspace.Named("Write the report")), new WorkItem(workspace.OtherWorkItemId, workspace.Named("Read the mail"))]),
            new CreateAssignments([new Assignment(workspace.AssignmentId, workspace.WorkItemId, workspace.PersonId, none)], []),
            new CreateTimeSlices([new TimeSlice(workspace.FirstSliceId, workspace.AssignmentId, new(Monday, Monday.AddHours(1)), none), new TimeSlice(workspace.SecondSliceId, workspace.AssignmentId, new(Monday.AddHours(2), Monday.AddHours(3)), none)]),
        ], "create", workspace.PersonId));
        return workspace;
    }

    public Dictionary<Guid, ITraitValue> Named(string name) => new() { [NameTraitId] = new StringTraitValue(DataType.SingleLineText, name) };

    /// <summary>
    /// The value of a trait of an entity, as the graph has it.
    /// </summary>
    public object? ValueOf(IDynamoEntity entity, Guid traitId)
    {
        using var query = Core.QueryTraitValue(entity, Core.TryGetTrait(traitId), scalarMode: QueryScalarMode.First);
        return query.Value;
    }

    public async ValueTask DisposeAsync()
    {
        await Store.TerminateAsync();
        Scope.Dispose();
        container.Dispose();
        SqliteConnection.ClearAllPools();
        File.Delete(path);
    }
}
