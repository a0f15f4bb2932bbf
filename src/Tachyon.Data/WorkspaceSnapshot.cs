using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// All of a <see cref="Workspace" />'s data that is to be serialized to and from the file system. This is all of the
/// data that is to persist between sessions.
/// </summary>
[MessagePackObject]
public sealed record WorkspaceSnapshot
{
    /// <inheritdoc cref="DefaultWorkSchedule" />
    [Key(8)]
    public WorkSchedule DefaultWorkSchedule { get; init; } = WorkSchedule.Default;

    /// <inheritdoc cref="ChangeSets" />
    [Key(0)]
    public required IReadOnlyList<IDynamoChangeSet> ChangeSets { get; init; }

    /// <inheritdoc cref="Views" />
    [Key(1)]
    public required IReadOnlyList<WorkspaceSnapshotView> Views { get; init; }

    /// <inheritdoc cref="Actions" />
    [Key(4)]
    public required IReadOnlyList<ActionDefinition> Actions { get; init; }

    /// <inheritdoc cref="ActionPatterns" />
    [Key(5)]
    public required IReadOnlyList<ActionPattern> ActionPatterns { get; init; }

    /// <inheritdoc cref="Statuses" />
    [Key(2)]
    public required IReadOnlyList<StatusDefinition> Statuses { get; init; }

    /// <inheritdoc cref="TimingFormulas" />
    [Key(3)]
    public required IReadOnlyList<TimingFormulaDefinition> TimingFormulas { get; init; }

    /// <inheritdoc cref="FormulaPatterns" />
    [Key(6)]
    public required IReadOnlyList<FormulaPattern> FormulaPatterns { get; init; }

    /// <inheritdoc cref="Metadata" />
    [Key(10)]
    public required IReadOnlyDictionary<WorkspaceMetadatumKey, Guid> Metadata { get; init; }

    /// <inheritdoc cref="People" />
    [Key(9)]
    public required IReadOnlyList<WorkspaceSnapshotPerson> People { get; init; }

    /// <inheritdoc cref="PresetLineage" />
    [Key(7)]
    public required IReadOnlyList<PresetAncestor> PresetLineage { get; init; }
}
