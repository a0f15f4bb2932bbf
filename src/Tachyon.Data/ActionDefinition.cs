using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// A saved action: rows in Scope that satisfy the optional Predicate receive the Writes at Target.
/// </summary>
[MessagePackObject]
public sealed record ActionDefinition
{
    [Key(0)] public Guid Id { get; init; }
    [Key(1)] public string Name { get; init; }
    [Key(2)] public IEntityScope Scope { get; init; }
    [Key(3)] public ActionTarget Target { get; init; }
    [Key(4)] public IFormulaNode? Predicate { get; init; }
    [Key(5)] public IReadOnlyList<ActionWrite> Writes { get; init; }
}
