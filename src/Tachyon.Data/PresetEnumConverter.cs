/*
 * Reads and writes any enum through System.Text.Json by its member name, both as a value and as a
 * dictionary key. The factory accepts only enum types and builds a generic converter closed over
 * each one. Reading refuses non-string tokens, names that start with a digit or sign, and names
 * that match no declared member, throwing PresetJsonException with the nearest member names as
 * suggestions.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

/// <summary>Writes an enum as its name and reads the name back, either as a field or as a map key.</summary>
internal sealed class PresetEnumConverter : JsonConverterFactory
{
    public override bool CanConvert(Type typeToConvert)
    {
        return typeToConvert.IsEnum;
    }

    public override JsonConverter? CreateConverter(Type typeToConvert, JsonSerializerOptions options)
    {
        // MakeGenericType closes Converter over the requested type, which meets its struct, Enum
        // constraint because CanConvert admits only enums.
        return (JsonConverter?)Activator.CreateInstance(typeof(Converter<>).MakeGenericType(typeToConvert));
    }

    private sealed class Converter<TEnum> : JsonConverter<TEnum> where TEnum : struct, Enum
    {
        /// <summary>
        /// Member names are read once per enum type and kept for the suggestions passed to
        /// Nearest.Names.
        /// </summary>
        private static readonly string[] names = Enum.GetNames<TEnum>();

        private static TEnum Parse(string? name)
        {
            // Text starting with a digit, '-' or '+' is refused here because Enum.TryParse would
            // accept numeric text such as "3" or "-1"; IsDefined then rejects any parsed value
            // that matches no declared member.
            if (name != null && name.Length > 0 && !char.IsAsciiDigit(name[0]))
            {
                switch (name[0])
                {
                    case '-':
                    case '+':
                        break;
                    default:
                        if (Enum.TryParse(name, ignoreCase: true, out TEnum value) && Enum.IsDefined(value))
                        {
                            return value;
                        }

                        break;
                }
            }

            throw new PresetJsonException($"there is no {typeof(TEnum).Name} named \"{name}\"", string.Empty, Nearest.Names(name ?? string.Empty, names));
        }

        public override TEnum Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.String)
            {
                throw new PresetJsonException($"a {typeof(TEnum).Name} must be written as a name", string.Empty, Nearest.Names(string.Empty, names));
            }

            return Parse(reader.GetString());
        }

        public override TEnum ReadAsPropertyName(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            // A dictionary key arrives as a property name, which is always text, so the
            // string-token check in Read is not repeated here.
            return Parse(reader.GetString());
        }

        public override void Write(Utf8JsonWriter writer, TEnum value, JsonSerializerOptions options)
        {
            ArgumentNullException.ThrowIfNull(writer);
            writer.WriteStringValue(value.ToString());
        }

        public override void WriteAsPropertyName(Utf8JsonWriter writer, TEnum value, JsonSerializerOptions options)
        {
            ArgumentNullException.ThrowIfNull(writer);
            writer.WritePropertyName(value.ToString());
        }
    }
}
