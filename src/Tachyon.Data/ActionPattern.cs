using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// A reusable action shape with typed holes, like a <see cref="FormulaPattern" />: the holes are
/// filled in its Predicate and Writes for each subject it is applied to.
/// </summary>
[MessagePackObject]
public sealed record ActionPattern
{
    [Key(0)] public Guid Id { get; init; }
    [Key(1)] public string Name { get; init; }
    [Key(2)] public string? Description { get; init; }

    /// <summary>The built-in types this pattern fits.</summary>
    [Key(3)] public IReadOnlyList<BuiltInType> Subjects { get; init; }

    [Key(4)] public IFormulaNode? Predicate { get; init; }
    [Key(5)] public IReadOnlyList<ActionWrite> Writes { get; init; }
    [Key(6)] public IReadOnlyList<FormulaPatternHole> Holes { get; init; }
}
