using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Compares whole trees: two nodes are equal when they serialize to the same bytes, so kinds, values
/// and parameters all have to match.
/// </summary>
public partial class FormulaNodeEqualityComparer
{
    public bool Equals(IFormulaNode? x, IFormulaNode? y) =>
        ReferenceEquals(x, y) || (x is not null && y is not null && Serialize(x).AsSpan().SequenceEqual(Serialize(y)));

    public int GetHashCode(IFormulaNode node)
    {
        var hashCode = new HashCode();
        hashCode.AddBytes(Serialize(node));
        return hashCode.ToHashCode();
    }

    private static byte[] Serialize(IFormulaNode node) => MessagePackSerializer.Serialize(node, KeyedObjectResolver.Options);
}
