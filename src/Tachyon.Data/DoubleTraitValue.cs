using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Double value of a trait; Type Float tells it from DecimalTraitValue.
/// </summary>
[MessagePackObject]
public class DoubleTraitValue(
    double value
) : ITraitValue
{
    [Key(0)] public DataType Type => DataType.Float;
    [Key(1)] public double Value => value;
}
