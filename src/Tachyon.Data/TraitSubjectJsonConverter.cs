using System.Text.Json;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

/// <summary>Reads a trait subject from its JSON shape, dispatching on its Type discriminator.</summary>
public class TraitSubjectJsonConverter : JsonConverter<ITraitSubject>
{
    /// <summary>
    /// Buffers the whole subject to read Type first, wherever it sits in the object, then deserializes
    /// the same element as the matching type.
    /// </summary>
    public override ITraitSubject? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var document = JsonDocument.ParseValue(ref reader);
        var element = document.RootElement;

        return GetValue<TraitSubjectType>(element, nameof(ITraitSubject.Type), options) switch
        {
            TraitSubjectType.BuiltIn => element.Deserialize<BuiltInTraitSubject>(options),
            TraitSubjectType.Trait => element.Deserialize<TraitTraitSubject>(options),
            var type => throw new JsonException($"Unknown trait subject type '{type}'.")
        };
    }

    /// <summary>
    /// Serializes by runtime type so the concrete type's properties, including Type, are written.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, ITraitSubject value, JsonSerializerOptions options) =>
        JsonSerializer.Serialize(writer, value, value.GetType(), options);

    private static T GetValue<T>(JsonElement element, string propertyName, JsonSerializerOptions options) =>
        PresetJsonException.GetValue<T>(element, propertyName, options, "a trait subject");
}
