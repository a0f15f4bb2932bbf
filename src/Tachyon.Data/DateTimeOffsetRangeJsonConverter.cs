using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

/// <summary>
/// Writes a range as its "start/end" text and parses it back, since System.Text.Json builds a struct
/// through its parameterless constructor and would lose both ends.
/// </summary>
public class DateTimeOffsetRangeJsonConverter : JsonConverter<DateTimeOffsetRange>
{
    public override DateTimeOffsetRange Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        DateTimeOffsetRange.Parse(reader.GetString()!, CultureInfo.InvariantCulture);

    public override void Write(Utf8JsonWriter writer, DateTimeOffsetRange value, JsonSerializerOptions options) =>
        writer.WriteStringValue(value.ToString(null, CultureInfo.InvariantCulture));
}
