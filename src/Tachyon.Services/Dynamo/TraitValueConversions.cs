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
    /// The data's trait value for a value (as the data has it) of a trait of the data type.
    /// </summary>
    public static ITraitValue TraitValueOf(DataType dataType, object value) => value switch
    {
        string text => new StringTraitValue(dataType, text),
        long number => new LongTraitValue(number),
        double number => new DoubleTraitValue(number),
        decimal number => new DecimalTraitValue(number),
        DateTimeOffset dateTime => new DateTimeTraitValue(dateTime),
        TimeSpan timeSpan => new TimeSpanTraitValue(timeSpan),
        DateTimeOffsetRange range => new DateTimeRangeTraitValue(range.Start, range.End),
        bool boolean => new BooleanTraitValue(boolean),
        Guid id => new GuidTraitValue(id),
        _ => throw new NotSupportedException($"Values of type {value.GetType().Name} are not supported.")
    };

    /// <summary>
    /// The data's trait value change from one value (as the data has it, or none) to another, for a
    /// trait of the data type.
    /// </summary>
    public static ITraitValueChange TraitValueChangeOf(DataType dataType, object? from, object? to) => dataType switch
    {
        DataType.SingleLineText or DataType.MultiLineText => new StringTraitValueChange(dataType, (string?)from, (string?)to),
        DataType.Integer => new LongTraitValueChange((long?)from, (long?)to),
        DataType.Float => new DoubleTraitValueChange((double?)from, (double?)to),
        DataType.Decimal => new DecimalTraitValueChange((decimal?)from, (decimal?)to),
        DataType.DateTime => new DateTimeTraitValueChange((DateTimeOffset?)from, (DateTimeOffset?)to),
        DataType.TimeSpan => new TimeSpanTraitValueChange((TimeSpan?)from, (TimeSpan?)to),
        DataType.DateTimeRange => new DateTimeRangeTraitValueChange(((DateTimeOffsetRange?)from)?.Start, ((DateTimeOffsetRange?)from)?.End, ((DateTimeOffsetRange?)to)?.Start, ((DateTimeOffsetRange?)to)?.End),
        DataType.Boolean => new BooleanTraitValueChange((bool?)from, (bool?)to),
        _ => new GuidTraitValueChange((Guid?)from, (Guid?)to)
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
