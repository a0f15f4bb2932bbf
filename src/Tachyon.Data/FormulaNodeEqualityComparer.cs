/*
 * Exposes one shared, eagerly created comparer for formula node equality through Instance.
 */
using MessagePack;

namespace Tachyon.Data;

public partial class FormulaNodeEqualityComparer : IEqualityComparer<IFormulaNode>
{
    private static readonly FormulaNodeEqualityComparer instance = new();

    public static FormulaNodeEqualityComparer Instance => instance;
}
