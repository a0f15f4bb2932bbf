using System.Text.Json;

namespace Tachyon.Data;

/// <summary>
/// A structure fault the preset reader raised while deserializing one
/// element: the path below that element at which it arose, and what
/// could not be resolved. A fault wrapped by an enclosing element's read
/// gets the carrying property put in front of its path.
/// </summary>
internal sealed partial class PresetJsonException : JsonException
{
    /// <summary>
    /// Built as "." + property + deserializer path + nested relative path, so "$.a[0]" under
    /// property "x" becomes ".x.a[0]".
    /// </summary>
    private readonly string relativePath;

    private readonly IReadOnlyList<string> validInstead;

    /// <summary>What a reader could not resolve, what would have done;
    /// empty unless the defect was a vocabulary name spoken in the file.</summary>
    public IReadOnlyList<string> ValidInstead => this.validInstead;

    /// <summary>The path from that element, the carrying property
    /// first; empty where the element's property itself was missing.</summary>
    public string RelativePath => this.relativePath;

    /// <summary>Reads one property of an element, raising a fault located
    /// below that property when it is missing, null or malformed.</summary>
    public static T GetValue<T>(JsonElement element, string propertyName, JsonSerializerOptions options, string owner)
    {
        // An absent property and a JSON null give the same message with an empty path, since both
        // point at the owner itself.
        if (!element.TryGetProperty(propertyName, out JsonElement property))
        {
            throw new PresetJsonException(owner + " is missing " + propertyName, string.Empty, Array.Empty<string>());
        }

        T? value;
        try
        {
            value = JsonSerializer.Deserialize<T>(property, options);
        }
        catch (JsonException ex)
        {
            string path = ex.Path;
            // Only a path rooted at "$" is kept, minus the "$"; a null or unrooted path is dropped
            // rather than spliced in.
            string innerPath = path != null && path.Length > 0 && path[0] == '$' ? path.Substring(1) : string.Empty;
            // A nested preset fault already carries its own path and suggestions; prefixing keeps
            // them, outermost property first.
            if (ex is PresetJsonException presetException)
            {
                throw new PresetJsonException(presetException.Message, "." + propertyName + innerPath + presetException.RelativePath, presetException.ValidInstead);
            }

            // A plain JsonException loses its position text so the location lives only in the
            // path.
            throw new PresetJsonException(WithoutPosition(ex.Message), "." + propertyName + innerPath, Array.Empty<string>());
        }

        // Deserialize returns null for a JSON null literal, which counts as missing rather than
        // malformed.
        if (value is null)
        {
            throw new PresetJsonException(owner + " is missing " + propertyName, string.Empty, Array.Empty<string>());
        }

        return value;
    }
}
