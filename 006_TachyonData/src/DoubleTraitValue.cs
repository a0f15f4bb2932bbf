using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Double value that still reports Type Decimal, so readers can't tell it from DecimalTraitValue by
/// Type.
/// </summary>
[MessagePackObject]
public class DoubleTraitValue(
    double value
) : ITraitValue
{
    [Key(0)] public DataType Type => DataType.Decimal;
    [Key(1)] public double Value => value;
}
