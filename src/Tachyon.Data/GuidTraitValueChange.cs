/*
 * A change to an Id trait value, with the value before and after; either may be null.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class GuidTraitValueChange(
    Guid? fromValue,
    Guid? toValue
) : ITraitValueChange
{
    [Key(0)] public DataType Type => DataType.Id;
    [Key(1)] public Guid? FromValue => fromValue;
    [Key(2)] public Guid? ToValue => toValue;
}
