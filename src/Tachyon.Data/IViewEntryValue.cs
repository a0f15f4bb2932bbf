using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Null and Fault are values in their own right, so absence and evaluation errors travel in the
/// same channel as results.
/// </summary>
[Union(0, typeof(ViewEntryStringValue))]
[Union(1, typeof(ViewEntryLongValue))]
[Union(2, typeof(ViewEntryDoubleValue))]
[Union(3, typeof(ViewEntryDecimalValue))]
[Union(4, typeof(ViewEntryDateTimeValue))]
[Union(5, typeof(ViewEntryDateTimeRangeValue))]
[Union(6, typeof(ViewEntryTimeSpanValue))]
[Union(7, typeof(ViewEntryBooleanValue))]
[Union(8, typeof(ViewEntryGuidValue))]
[Union(9, typeof(ViewEntryDataTypeValue))]
[Union(10, typeof(ViewEntryNullValue))]
[Union(11, typeof(ViewEntryFaultValue))]
[Union(12, typeof(ViewEntryEntityValue))]
public interface IViewEntryValue
{
    /// <summary>
    /// Excluded from serialization because it is derived from the typed payload; null for a value
    /// with no payload.
    /// </summary>
    [IgnoreMember]
    object? AsObject => null;

    ViewEntryValueType Type { get; }
}
