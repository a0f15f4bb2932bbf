using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Id value of a trait, such as a list value's.
/// </summary>
[MessagePackObject]
public class GuidTraitValue(
    Guid value
) : ITraitValue
{
    [Key(0)] public DataType Type => DataType.Id;
    [Key(1)] public Guid Value => value;
}
