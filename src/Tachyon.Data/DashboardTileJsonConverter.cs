/*
 * Converts dashboard tiles between JSON and IDashboardTile. Reading buffers the tile into a
 * JsonDocument, reads its Type property, and then deserializes the same element as the matching
 * concrete record. Writing serializes the runtime type directly.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

/// <summary>Reads a dashboard tile from its persisted JSON shape, dispatching on its Type discriminator.</summary>
public class DashboardTileJsonConverter : JsonConverter<IDashboardTile>
{
    public override IDashboardTile? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var document = JsonDocument.ParseValue(ref reader);
        var element = document.RootElement;

        // A Type value that is neither Chart nor Status throws JsonException, naming the value.
        return GetValue<DashboardTileType>(element, nameof(IDashboardTile.Type), options) switch
        {
            DashboardTileType.Chart => element.Deserialize<DashboardChartTile>(options),
            DashboardTileType.Status => element.Deserialize<DashboardStatusTile>(options),
            var type => throw new JsonException($"Unknown dashboard tile type '{type}'.")
        };
    }

    /// <summary>
    /// Passing the runtime type writes the concrete record's own properties, not just the
    /// interface's.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, IDashboardTile value, JsonSerializerOptions options) =>
        JsonSerializer.Serialize(writer, value, value.GetType(), options);

    private static T GetValue<T>(JsonElement element, string propertyName, JsonSerializerOptions options) =>
        PresetJsonException.GetValue<T>(element, propertyName, options, "a dashboard tile");
}
