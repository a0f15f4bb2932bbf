using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Which row an action writes to; Formula is set only when Kind is <see cref="ActionTargetKind.Formula" />.
/// </summary>
[MessagePackObject]
public sealed record ActionTarget
{
    [Key(0)] public ActionTargetKind Kind { get; init; }
    [Key(1)] public IFormulaNode? Formula { get; init; }
}
