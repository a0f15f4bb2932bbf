/*
 * Records a boolean trait's from and to values, either of which may be null, tagged
 * DataType.Boolean.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class BooleanTraitValueChange(
    bool? fromValue,
    bool? toValue
) : ITraitValueChange
{
    [Key(0)] public DataType Type => DataType.Boolean;
    [Key(1)] public bool? FromValue => fromValue;
    [Key(2)] public bool? ToValue => toValue;
}
