/*
 * Decimal trait value, tagged DataType.Decimal at key 0 with its value at key 1.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class DecimalTraitValue(
    decimal value
) : ITraitValue
{
    [Key(0)] public DataType Type => DataType.Decimal;
    [Key(1)] public decimal Value => value;
}
