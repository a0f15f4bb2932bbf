namespace Tachyon.Services.Views;

using System;
using System.Collections.Generic;
using System.Globalization;
using Tachyon.Data;

public static class ViewExtensions
{
    /// <summary>
    /// Maps built-in types to the data type, formula function, intrinsic value and display text
    /// used when offering entities for choice.
    /// </summary>
    private static readonly IReadOnlyDictionary<BuiltInType, (DataType DataType, FormulaFunction Function, IntrinsicValue IntrinsicValue, string Display)> choosableEntities;

    /// <summary>
    /// The text of a view entry value as a person reads it: dates in <paramref name="timeZone"/> (the local one when
    /// null), durations as hours, minutes and seconds, an entity by its label, a fault by its message.
    /// </summary>
    public static string ToText(this IViewEntryValue value, TimeZoneInfo? timeZone = null) => value switch
    {
        ViewEntryDateTimeValue dateTime => TimeZoneInfo.ConvertTime(dateTime.Value, timeZone ?? TimeZoneInfo.Local).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
        ViewEntryDateTimeRangeValue range => $"{new ViewEntryDateTimeValue(range.Value.Start).ToText(timeZone)} - {new ViewEntryDateTimeValue(range.Value.End).ToText(timeZone)}",
        ViewEntryTimeSpanValue duration => $"{(duration.Value < TimeSpan.Zero ? "-" : string.Empty)}{(long)Math.Abs(duration.Value.TotalHours)}:{Math.Abs(duration.Value.Minutes):00}:{Math.Abs(duration.Value.Seconds):00}",
        ViewEntryEntityValue entity => entity.Label,
        ViewEntryFaultValue fault => fault.Message,
        ViewEntryNullValue => string.Empty,
        _ => Convert.ToString(value.AsObject, CultureInfo.InvariantCulture) ?? string.Empty
    };
}
