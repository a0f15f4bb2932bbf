using Tachyon.Data;

namespace Tachyon.Services.Dynamo;

/// <summary>
/// Reads the values out of the data's trait values and trait value changes, and tells which values
/// fit a data type.
/// </summary>
internal static class TraitValueConversions
{
    public static object? ValueOf(ITraitValue traitValue) => traitValue switch
    {
        StringTraitValue value => value.Value,
        LongTraitValue value => value.Value,
        DoubleTraitValue value => value.Value,
        DecimalTraitValue value => value.Value,
        DateTimeTraitValue value => value.Value,
        TimeSpanTraitValue value => value.Value,
        DateTimeRangeTraitValue value => value.Value,
        BooleanTraitValue value => value.Value,
        GuidTraitValue value => value.Value,
        _ => throw new NotSupportedException($"Trait values of type {traitValue.GetType().Name} are not supported.")
    };

    public static (object? From, object? To) ValuesOf(ITraitValueChange change) => change switch
    {
        StringTraitValueChange value => (value.FromValue, value.ToValue),
        LongTraitValueChange value => (value.FromValue, value.ToValue),
        DoubleTraitValueChange value => (value.FromValue, value.ToValue),
        DecimalTraitValueChange value => (value.FromValue, value.ToValue),
        DateTimeTraitValueChange value => (value.FromValue, value.ToValue),
        TimeSpanTraitValueChange value => (value.FromValue, value.ToValue),
        DateTimeRangeTraitValueChange value => (value.FromValue, value.ToValue),
        BooleanTraitValueChange value => (value.FromValue, value.ToValue),
        GuidTraitValueChange value => (value.FromValue, value.ToValue),
        _ => throw new NotSupportedException($"Trait value changes of type {change.GetType().Name} are not supported.")
    };

    /// <summary>
    /// Whether a value (as the data has it) can be the value of a trait of the data type; entity
    /// types take the id of the entity.
    /// </summary>
    public static bool Fits(DataType dataType, object value) => dataType switch
    {
        DataType.SingleLineText or DataType.MultiLineText => value is string,
        DataType.Integer => value is long,
        DataType.Float => value is double,
        DataType.Decimal => value is decimal,
        DataType.DateTime => value is DateTimeOffset,
        DataType.TimeSpan => value is TimeSpan,
        DataType.DateTimeRange => value is DateTimeOffsetRange,
        DataType.Boolean => value is bool,
        DataType.Id or DataType.ListValue or DataType.Person or DataType.WorkItem or DataType.Assignment or DataType.TimeSlice or DataType.Trait => value is Guid,
        _ => false
    };
}
