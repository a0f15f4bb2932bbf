using System.Text.Json;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

/// <summary>Reads a value scope from its JSON shape, dispatching on its Type discriminator.</summary>
public class ValueScopeJsonConverter : JsonConverter<IValueScope>
{
    /// <summary>
    /// Buffers the whole scope to read Type first, wherever it sits in the object, then deserializes
    /// the same element as the matching type.
    /// </summary>
    public override IValueScope? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var document = JsonDocument.ParseValue(ref reader);
        var element = document.RootElement;

        return GetValue<ValueScopeType>(element, nameof(IValueScope.Type), options) switch
        {
            ValueScopeType.Entity => element.Deserialize<EntityValueScope>(options),
            ValueScopeType.EntitySet => element.Deserialize<EntitySetValueScope>(options),
            var type => throw new JsonException($"Unknown value scope type '{type}'.")
        };
    }

    /// <summary>
    /// Serializes by runtime type so the concrete type's properties, including Type, are written.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, IValueScope value, JsonSerializerOptions options) =>
        JsonSerializer.Serialize(writer, value, value.GetType(), options);

    private static T GetValue<T>(JsonElement element, string propertyName, JsonSerializerOptions options) =>
        PresetJsonException.GetValue<T>(element, propertyName, options, "a value scope");
}
