/*
 * Boolean trait value whose Type tag is always DataType.Boolean.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class BooleanTraitValue(
    bool value
) : ITraitValue
{
    [Key(0)] public DataType Type => DataType.Boolean;
    [Key(1)] public bool Value => value;
}
