/*
 * A change to an Integer trait value, with the value before and after; either may be null.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class LongTraitValueChange(
    long? fromValue,
    long? toValue
) : ITraitValueChange
{
    [Key(0)] public DataType Type => DataType.Integer;
    [Key(1)] public long? FromValue => fromValue;
    [Key(2)] public long? ToValue => toValue;
}
