namespace Tachyon.Data;

/// <summary>
/// The data types shared by a value type and the evaluator's result, including the
/// types a result can carry that no trait can be of.
/// </summary>
public enum DataType
{
    /// <summary>
    /// Zero, the default when no type is set.
    /// </summary>
    None,
    Id,
    SingleLineText,
    MultiLineText,
    Integer,
    Float,
    Decimal,
    DateTime,
    TimeSpan,
    DateTimeRange,
    Boolean,
    Subject,
    /// <summary>
    /// A result can itself be a data type, one of the kinds no trait holds.
    /// </summary>
    DataType,
    ListValue,
    Person,
    WorkItem,
    Assignment,
    TimeSlice,
    Trait,
}
