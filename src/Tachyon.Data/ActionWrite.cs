/*
 * Pairs a trait id with a formula node, keyed for MessagePack.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public sealed record ActionWrite
{
    [Key(0)] public Guid TraitId { get; init; }
    [Key(1)] public IFormulaNode Value { get; init; }
}
