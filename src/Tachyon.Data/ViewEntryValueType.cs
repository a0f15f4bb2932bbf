/*
 * Names the view entry value kinds; each value equals IViewEntryValue's union key for that kind.
 */
namespace Tachyon.Data;

public enum ViewEntryValueType
{
    String,
    Long,
    Double,
    Decimal,
    DateTime,
    DateTimeRange,
    TimeSpan,
    Boolean,
    Guid,
    DataType,
    Null,
    Fault,
    Entity
}
