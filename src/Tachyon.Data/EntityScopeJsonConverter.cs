using System.Text.Json;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

/// <summary>Reads an entity scope from its JSON shape, dispatching on its Type discriminator.</summary>
public class EntityScopeJsonConverter : JsonConverter<IEntityScope>
{
    /// <summary>
    /// Buffers the whole scope to read Type first, wherever it sits in the object, then deserializes
    /// the same element as the matching type.
    /// </summary>
    public override IEntityScope? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var document = JsonDocument.ParseValue(ref reader);
        var element = document.RootElement;

        return GetValue<EntityScopeType>(element, nameof(IEntityScope.Type), options) switch
        {
            EntityScopeType.BuiltIn => element.Deserialize<BuiltInEntityScope>(options),
            EntityScopeType.Trait => element.Deserialize<TraitEntityScope>(options),
            var type => throw new JsonException($"Unknown entity scope type '{type}'.")
        };
    }

    /// <summary>
    /// Serializes by runtime type so the concrete type's properties, including Type, are written.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, IEntityScope value, JsonSerializerOptions options) =>
        JsonSerializer.Serialize(writer, value, value.GetType(), options);

    private static T GetValue<T>(JsonElement element, string propertyName, JsonSerializerOptions options) =>
        PresetJsonException.GetValue<T>(element, propertyName, options, "an entity scope");
}
