/*
 * Defines the MessagePack records that carry a workspace snapshot's people, views and each
 * person's perspective on a view. Every property has an integer Key, so data is laid out by
 * position; changing or reusing a key breaks reading of data written with the old numbering.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public sealed record WorkspaceSnapshotPerson
{
    [Key(0)]
    public Guid Id { get; init; }

    [Key(1)]
    public WorkSchedule? WorkSchedule { get; init; }

    [Key(2)]
    public Guid? SwitchViewId { get; init; }

    [Key(3)]
    public required IReadOnlyDictionary<Guid, bool> StatusAlerting { get; init; }

    [Key(4)]
    public required IReadOnlyDictionary<Guid, bool> ViewAlerting { get; init; }

    /// <summary>
    /// A dictionary allows one formula id per TimingFormulaKind, so each kind has at most one
    /// formula for a person.
    /// </summary>
    [Key(5)]
    public required IReadOnlyDictionary<TimingFormulaKind, Guid> TimingFormulas { get; init; }

    [Key(6)]
    public required IReadOnlyList<IDashboardTile> DashboardTiles { get; init; }
}

[MessagePackObject]
public sealed record WorkspaceSnapshotView
{
    [Key(0)]
    public Guid Id { get; init; }

    [Key(1)]
    public required IViewDomain Domain { get; init; }

    [Key(2)]
    public bool IsSystem { get; init; }

    [Key(3)]
    public required string Name { get; init; }

    [Key(4)]
    public IFormulaNode? Predicate { get; init; }

    [Key(5)]
    public IFormulaNode? Visibility { get; init; }

    [Key(6)]
    public bool IsAlertingByDefault { get; init; }

    [Key(7)]
    public required IReadOnlyList<ViewColumnDefinition> Columns { get; init; }

    [Key(8)]
    public required IReadOnlyList<ViewParameterDefinition> Parameters { get; init; }

    [Key(9)]
    public required IReadOnlyList<WorkspaceSnapshotViewPerspective> Perspectives { get; init; }
}

[MessagePackObject]
public sealed record WorkspaceSnapshotViewPerspective
{
    [Key(0)]
    public Guid Id { get; init; }

    /// <summary>
    /// A view keeps all its perspectives in one list, and PersonId tells which person each belongs
    /// to.
    /// </summary>
    [Key(1)]
    public Guid PersonId { get; init; }

    [Key(2)]
    public IFormulaNode? OrderingFormula { get; init; }

    [Key(3)]
    public bool OrderingDescending { get; init; }

    /// <summary>
    /// Columns are ordered by their position in this list of ids, apart from the order of the
    /// view's Columns.
    /// </summary>
    [Key(4)]
    public required IReadOnlyList<Guid> OrderedColumnIds { get; init; }

    [Key(5)]
    public ChartDefinition? Chart { get; init; }

    [Key(6)]
    public required IReadOnlyDictionary<Guid, IViewEntryValue> ParameterValues { get; init; }
}
