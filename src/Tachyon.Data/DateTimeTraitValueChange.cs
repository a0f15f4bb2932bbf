/*
 * Records a timestamp trait's from and to values, either of which may be null, under
 * DataType.DateTime.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class DateTimeTraitValueChange(
    DateTimeOffset? fromValue,
    DateTimeOffset? toValue
) : ITraitValueChange
{
    [Key(0)] public DataType Type => DataType.DateTime;
    [Key(1)] public DateTimeOffset? FromValue => fromValue;
    [Key(2)] public DateTimeOffset? ToValue => toValue;
}
