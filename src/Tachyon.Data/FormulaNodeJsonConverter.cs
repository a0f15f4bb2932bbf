/*
 * JSON converter for formula nodes; its GetValue helper hands property reads to
 * PresetJsonException.GetValue with the context text "a formula node".
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

public partial class FormulaNodeJsonConverter : JsonConverter<IFormulaNode>
{
    static T? GetValue<T>(JsonElement element, string propertyName, JsonSerializerOptions options) =>
        PresetJsonException.GetValue<T>(element, propertyName, options, "a formula node");
}
