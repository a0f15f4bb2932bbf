/*
 * Names the kinds of formula node; each value equals the MessagePack union key of the matching
 * IFormulaNode implementation.
 */
namespace Tachyon.Data;

public enum FormulaNodeType
{
    FunctionCall = 0,
    Boolean = 1,
    DateTime = 2,
    DateTimeRange = 3,
    Decimal = 4,
    Double = 5,
    EntityScope = 6,
    Guid = 7,
    IntrinsicValue = 8,
    Long = 9,
    String = 10,
    Subject = 11,
    TimeSpan = 12,
    Formula = 13
}
