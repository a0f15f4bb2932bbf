using System.Text.Json;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

/// <summary>Reads a trait value from its JSON shape, dispatching on its Type discriminator.</summary>
public class TraitValueJsonConverter : JsonConverter<ITraitValue>
{
    /// <summary>
    /// Buffers the whole value to read Type first, wherever it sits in the object, then deserializes
    /// the same element as the matching type.
    /// </summary>
    public override ITraitValue? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var document = JsonDocument.ParseValue(ref reader);
        var element = document.RootElement;

        return GetValue<DataType>(element, nameof(ITraitValue.Type), options) switch
        {
            DataType.SingleLineText or DataType.MultiLineText => element.Deserialize<StringTraitValue>(options),
            DataType.Integer => element.Deserialize<LongTraitValue>(options),
            DataType.Float => element.Deserialize<DoubleTraitValue>(options),
            DataType.Decimal => element.Deserialize<DecimalTraitValue>(options),
            DataType.DateTime => element.Deserialize<DateTimeTraitValue>(options),
            DataType.TimeSpan => element.Deserialize<TimeSpanTraitValue>(options),
            DataType.DateTimeRange => element.Deserialize<DateTimeRangeTraitValue>(options),
            DataType.Boolean => element.Deserialize<BooleanTraitValue>(options),
            DataType.Id => element.Deserialize<GuidTraitValue>(options),
            var type => throw new JsonException($"Unknown trait value type '{type}'.")
        };
    }

    /// <summary>
    /// Serializes by runtime type so the concrete type's properties, including Type, are written.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, ITraitValue value, JsonSerializerOptions options) =>
        JsonSerializer.Serialize(writer, value, value.GetType(), options);

    private static T GetValue<T>(JsonElement element, string propertyName, JsonSerializerOptions options) =>
        PresetJsonException.GetValue<T>(element, propertyName, options, "a trait value");
}
