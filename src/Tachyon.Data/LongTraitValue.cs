using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Whole number value of a trait.
/// </summary>
[MessagePackObject]
public class LongTraitValue(
    long value
) : ITraitValue
{
    [Key(0)] public DataType Type => DataType.Integer;
    [Key(1)] public long Value => value;
}
