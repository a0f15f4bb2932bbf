using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Reports Type Decimal although it holds doubles.
/// </summary>
[MessagePackObject]
public class DoubleTraitValueChange(
    double? fromValue,
    double? toValue
) : ITraitValueChange
{
    [Key(0)] public DataType Type => DataType.Decimal;
    [Key(1)] public double? FromValue => fromValue;
    [Key(2)] public double? ToValue => toValue;
}
