using System.Text.Json;

namespace Tachyon.Data;

/// <summary>Reads a formula node from its JSON shape, dispatching on its Type discriminator.</summary>
public partial class FormulaNodeJsonConverter
{
    /// <summary>
    /// Buffers the whole node to read Type first, wherever it sits in the object, then deserializes
    /// the same element as the matching node type.
    /// </summary>
    public override IFormulaNode? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var document = JsonDocument.ParseValue(ref reader);
        var element = document.RootElement;

        return GetValue<FormulaNodeType>(element, nameof(IFormulaNode.Type), options) switch
        {
            FormulaNodeType.FunctionCall => element.Deserialize<FormulaFunctionCallNode>(options),
            FormulaNodeType.Boolean => element.Deserialize<FormulaBooleanNode>(options),
            FormulaNodeType.DateTime => element.Deserialize<FormulaDateTimeNode>(options),
            FormulaNodeType.DateTimeRange => element.Deserialize<FormulaDateTimeRangeNode>(options),
            FormulaNodeType.Decimal => element.Deserialize<FormulaDecimalNode>(options),
            FormulaNodeType.Double => element.Deserialize<FormulaDoubleNode>(options),
            FormulaNodeType.EntityScope => element.Deserialize<FormulaEntityScopeNode>(options),
            FormulaNodeType.Guid => element.Deserialize<FormulaGuidNode>(options),
            FormulaNodeType.IntrinsicValue => element.Deserialize<FormulaIntrinsicValueNode>(options),
            FormulaNodeType.Long => element.Deserialize<FormulaLongNode>(options),
            FormulaNodeType.String => element.Deserialize<FormulaStringNode>(options),
            FormulaNodeType.Subject => element.Deserialize<FormulaSubjectNode>(options),
            FormulaNodeType.TimeSpan => element.Deserialize<FormulaTimeSpanNode>(options),
            FormulaNodeType.Formula => element.Deserialize<FormulaFormulaNode>(options),
            var type => throw new JsonException($"Unknown formula node type '{type}'.")
        };
    }

    /// <summary>
    /// Serializes by runtime type so the concrete node's properties, including Type, are written.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, IFormulaNode value, JsonSerializerOptions options) =>
        JsonSerializer.Serialize(writer, value, value.GetType(), options);
}
