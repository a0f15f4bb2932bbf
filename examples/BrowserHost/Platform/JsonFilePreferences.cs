/*
 * Keeps preferences as one JSON object in a file, read on first use and then cached; each Set or
 * Clear rewrites the whole file, all under one lock.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Tachyon.Client.Services;

namespace Tachyon.BrowserHost.Platform;

/// <summary>
/// The preferences, kept as one JSON object in a file of the data folder (each value under its key).
/// </summary>
sealed class JsonFilePreferences(FileInfo file) : IAppPreferences
{
    readonly Lock gate = new();
    JsonObject? values;

    public void Clear()
    {
        lock (gate)
        {
            values = [];
            Save();
        }
    }

    public T Get<T>(string key, T defaultValue)
    {
        // A key stored as JSON null returns the default.
        lock (gate)
            return Load().TryGetPropertyValue(key, out var value) && value is not null ? value.Deserialize<T>()! : defaultValue;
    }

    public void Set<T>(string key, T value)
    {
        lock (gate)
        {
            Load()[key] = JsonSerializer.SerializeToNode(value);
            Save();
        }
    }

    /// <summary>
    /// Loads only once; a missing file, or content that isn't a JSON object, starts an empty
    /// object.
    /// </summary>
    JsonObject Load() => values ??= file.Exists ? JsonNode.Parse(File.ReadAllText(file.FullName)) as JsonObject ?? [] : [];

    void Save()
    {
        file.Directory?.Create();
        File.WriteAllText(file.FullName, values!.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
    }
}
