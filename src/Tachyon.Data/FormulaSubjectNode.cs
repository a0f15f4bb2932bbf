/*
 * Formula leaf holding a trait subject, with the Subject type tag at key 0.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class FormulaSubjectNode(ITraitSubject value) : IFormulaNode
{
    [Key(0)]
    public FormulaNodeType Type { get; } = FormulaNodeType.Subject;

    [Key(1)]
    public ITraitSubject Value { get; } = value;
}
