using System.Text.Json;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

/// <summary>Reads a trait value change from its JSON shape, dispatching on its Type discriminator.</summary>
public class TraitValueChangeJsonConverter : JsonConverter<ITraitValueChange>
{
    /// <summary>
    /// Buffers the whole change to read Type first, wherever it sits in the object, then deserializes
    /// the same element as the matching type.
    /// </summary>
    public override ITraitValueChange? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var document = JsonDocument.ParseValue(ref reader);
        var element = document.RootElement;

        return GetValue<DataType>(element, nameof(ITraitValueChange.Type), options) switch
        {
            DataType.SingleLineText or DataType.MultiLineText => element.Deserialize<StringTraitValueChange>(options),
            DataType.Integer => element.Deserialize<LongTraitValueChange>(options),
            DataType.Float => element.Deserialize<DoubleTraitValueChange>(options),
            DataType.Decimal => element.Deserialize<DecimalTraitValueChange>(options),
            DataType.DateTime => element.Deserialize<DateTimeTraitValueChange>(options),
            DataType.TimeSpan => element.Deserialize<TimeSpanTraitValueChange>(options),
            DataType.DateTimeRange => element.Deserialize<DateTimeRangeTraitValueChange>(options),
            DataType.Boolean => element.Deserialize<BooleanTraitValueChange>(options),
            DataType.Id => element.Deserialize<GuidTraitValueChange>(options),
            var type => throw new JsonException($"Unknown trait value change type '{type}'.")
        };
    }

    /// <summary>
    /// Serializes by runtime type so the concrete type's properties, including Type, are written.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, ITraitValueChange value, JsonSerializerOptions options) =>
        JsonSerializer.Serialize(writer, value, value.GetType(), options);

    private static T GetValue<T>(JsonElement element, string propertyName, JsonSerializerOptions options) =>
        PresetJsonException.GetValue<T>(element, propertyName, options, "a trait value change");
}
