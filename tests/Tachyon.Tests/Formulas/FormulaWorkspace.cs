/*
 * Builds a service container whose clock is a fake fixed at Monday and whose clock options use
 * UTC, then opens a workspace lifetime scope from it. The test's checking context types one
 * DateTime parameter and three traits. The workspace also serves as the name source for formula
 * text, mapping bracketed names and the @ parameter to the fixed ids. Tests that evaluate against
 * entities must call CreateAsync first to write the graph into the core, and Dispose releases the
 * scope before the container.
 */
using Autofac;
using Microsoft.Extensions.Time.Testing;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;

namespace Tachyon.Tests.Formulas;

/// <summary>
/// A workspace resolved as <see cref="ContainerConfiguration"/> registers it, with a work item that has
/// a name, a due date and a done flag, and a person's two time slices on it.
/// </summary>
public sealed class FormulaWorkspace : IDisposable, IFormulaTextNames
{
    /// <summary>
    /// Fixed start for the fake clock, and the base from which every slice and due date here is
    /// built.
    /// </summary>
    public static readonly DateTimeOffset Monday = new(2026, 1, 5, 9, 0, 0, TimeSpan.Zero);
    /// <summary>
    /// Empty trait value map shared by the entities that need no values.
    /// </summary>
    static readonly Dictionary<Guid, ITraitValue> none = [];

    /// <summary>
    /// New ids for each instance, so each test class instance gets ids of its own.
    /// </summary>
    public readonly Guid NameTraitId = Guid.NewGuid(), DueTraitId = Guid.NewGuid(), DoneTraitId = Guid.NewGuid(), PersonId = Guid.NewGuid(), WorkItemId = Guid.NewGuid(), AssignmentId = Guid.NewGuid(), SinceId = Guid.NewGuid();
    readonly IContainer container;

    public FormulaWorkspace()
    {
        var builder = new ContainerBuilder().RegisterTachyonServices();
        builder.RegisterInstance(new FakeTimeProvider(Monday)).As<TimeProvider>();
        builder.RegisterInstance(new ClockOptions { TimeZone = TimeZoneInfo.Utc });
        container = builder.Build();
        // The lifetime scope adds the workspace registrations on top of the container's services,
        // and Core and every formula service are resolved from it.
        Scope = container.BeginLifetimeScope(workspace => workspace.RegisterWorkspace());
        Core = Scope.Resolve<IDynamoCore>();
        // Done is typed here for checking, while CreateAsync creates only the Name and Due traits.
        Context = new FormulaCheckingContext(new Dictionary<Guid, DataType> { [SinceId] = DataType.DateTime }, new Dictionary<Guid, DataType> { [NameTraitId] = DataType.SingleLineText, [DueTraitId] = DataType.DateTime, [DoneTraitId] = DataType.Boolean });
    }

    public ILifetimeScope Scope { get; }

    public IDynamoCore Core { get; }

    public IFormulaCheckingContext Context { get; }

    /// <summary>
    /// A root type makes the parse check the formula's result type, as FormulaTextTests does with
    /// bool.
    /// </summary>
    public IFormulaText Text(Type? rootType = null) =>
        Scope.Resolve<Func<FormulaTextOptions, IFormulaText>>()(new() { Context = Context, Names = this, Parameters = new Dictionary<Guid, DataType> { [SinceId] = DataType.DateTime }, RootType = rootType });

    /// <summary>
    /// A null type asks for parameter names, which gives @[Since]; built-in types other than the
    /// three listed have no names.
    /// </summary>
    public IReadOnlyList<FormulaTextName> GetNames(BuiltInType? builtInType) => builtInType switch
    {
        BuiltInType.Trait => [new() { Id = NameTraitId, Name = "Name" }, new() { Id = DueTraitId, Name = "Due" }, new() { Id = DoneTraitId, Name = "Done" }],
        BuiltInType.WorkItem => [new() { Id = WorkItemId, Name = "Report" }],
        null => [new() { Id = SinceId, Name = "Since" }],
        _ => []
    };

    /// <summary>
    /// One transaction recorded as by the person: the Name and Due traits, the person, the work
    /// item with Due five days after Monday, its assignment, and slices of one hour and half an
    /// hour starting at Monday and two hours later, which total 1.5 hours.
    /// </summary>
    public Task CreateAsync() => Core.ApplyTransactionAsync(new(
    [
        new CreateTraits([new Trait(NameTraitId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.SingleLineText, none), new Trait(DueTraitId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.DateTime, none)]),
        new CreatePeople([new Person(PersonId, none)]),
        new CreateWorkItems([new WorkItem(WorkItemId, new Dictionary<Guid, ITraitValue> { [NameTraitId] = new StringTraitValue(DataType.SingleLineText, "Write the report"), [DueTraitId] = new DateTimeTraitValue(Monday.AddDays(5)) })]),
        new CreateAssignments([new Assignment(AssignmentId, WorkItemId, PersonId, none)], []),
        new CreateTimeSlices([new TimeSlice(Guid.NewGuid(), AssignmentId, new(Monday, Monday.AddHours(1)), none), new TimeSlice(Guid.NewGuid(), AssignmentId, new(Monday.AddHours(2), Monday.AddHours(2.5)), none)]),
    ], "create", PersonId));

    public void Dispose()
    {
        // The scope is disposed before the container it was opened from.
        Scope.Dispose();
        container.Dispose();
    }
}
