using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Single timestamp value of a trait.
/// </summary>
[MessagePackObject]
public class DateTimeTraitValue(
    DateTimeOffset value
) : ITraitValue
{
    [Key(0)] public DataType Type => DataType.DateTime;
    [Key(1)] public DateTimeOffset Value => value;
}
