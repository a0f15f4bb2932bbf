using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Holds doubles, so it reports Type Float.
/// </summary>
[MessagePackObject]
public class DoubleTraitValueChange(
    double? fromValue,
    double? toValue
) : ITraitValueChange
{
    [Key(0)] public DataType Type => DataType.Float;
    [Key(1)] public double? FromValue => fromValue;
    [Key(2)] public double? ToValue => toValue;
}
