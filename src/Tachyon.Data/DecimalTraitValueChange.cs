/*
 * Records the nullable decimal from and to values of a trait change, tagged DataType.Decimal.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class DecimalTraitValueChange(
    decimal? fromValue,
    decimal? toValue
) : ITraitValueChange
{
    [Key(0)] public DataType Type => DataType.Decimal;
    [Key(1)] public decimal? FromValue => fromValue;
    [Key(2)] public decimal? ToValue => toValue;
}
