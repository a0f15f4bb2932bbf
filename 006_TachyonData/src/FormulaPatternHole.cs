using MessagePack;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

/// <summary>
/// A user-fillable slot in a <see cref="FormulaPattern"/>.
/// </summary>
[MessagePackObject]
public sealed record FormulaPatternHole
{
    /// <summary>
    /// Only DateTime, Guid and String have parameter functions; lookups for any other type fail.
    /// </summary>
    public static readonly IReadOnlyDictionary<DataType, FormulaFunction> ParameterFunctions = new Dictionary<DataType, FormulaFunction>
    {
        [DataType.DateTime] = FormulaFunction.DateTimeParameter,
        [DataType.Guid] = FormulaFunction.GuidParameter,
        [DataType.String] = FormulaFunction.StringParameter
    };

    /// <summary>Stable identifier, doubling as the placeholder node's guid value.</summary>
    [Key(0)]
    public Guid Id { get; init; }

    /// <summary>
    /// Kind drives the reference node chosen for Formula and Guid holes.
    /// </summary>
    [Key(1)]
    public FormulaPatternHoleKind Kind { get; init; }

    /// <summary>Short prompt shown to the user for this hole.</summary>
    [Key(2)]
    public string? Question { get; init; }

    /// <summary>Value type produced when filled, and required of any fill.</summary>
    [Key(3)]
    public DataType DataType { get; init; }

    /// <summary>Permitted constant selections.</summary>
    [Key(4)]
    public IReadOnlyList<FormulaPatternOption> Options { get; init; }

    /// <summary>Fill used when the user selects none.</summary>
    [Key(5)]
    public IFormulaNode? DefaultValue { get; init; }

    /// <summary>Name of the enclosing parameter function, for function-typed holes only.</summary>
    [Key(6)]
    public string? ParameterName { get; init; }

    /// <summary>
    /// Holds no default, unlike the option's list, so it may be null after construction.
    /// </summary>
    [Key(7)]
    public IReadOnlyList<DataType> TraitDataTypes { get; init; }

    /// <summary>
    /// Used together with TraitDataTypes when traits for this hole are resolved.
    /// </summary>
    [Key(8)]
    public FormulaPatternTraitReach TraitReach { get; init; }

    /// <summary>
    /// When the hole is a free Guid for an attribute. The hole will be inferred to the same type as the list trait.
    /// </summary>
    [Key(9)]
    public Guid? ListTraitId { get; init; }

    /// <summary>
    /// The hole's placeholder node, which the editor substitutes with the admitted fill.
    /// Not serialized separately, since it duplicates <see cref="Id"/>.
    /// </summary>
    [IgnoreMember]
    [JsonIgnore]
    public IFormulaNode Reference => DataType switch
    {
        DataType.Boolean => new FormulaBooleanPatternReferenceNode(Id),
        DataType.DateTime => new FormulaDateTimePatternReferenceNode(Id),
        DataType.Decimal => new FormulaDecimalPatternReferenceNode(Id),
        DataType.Double => new FormulaDoublePatternReferenceNode(Id),
        DataType.EntityScope => new FormulaEntityScopePatternReferenceNode(Id),
        DataType.Formula => Kind == FormulaPatternHoleKind.ParameterFunction
            ? new FormulaFormulaParameterPatternReferenceNode(ParameterName!, Id)
            : new FormulaFormulaPatternReferenceNode(Id),
        DataType.Guid when Kind == FormulaPatternHoleKind.AttributeValue && ListTraitId is null => 
            new FormulaAttributeValuePatternReferenceNode(Id),
        DataType.Guid when ListTraitId is not null =>
            new FormulaAttributeRelativeToListTraitPatternReferenceNode(ListTraitId.Value, Id),
        DataType.Guid => new FormulaGuidPatternReferenceNode(Id),
        DataType.Integer => new FormulaIntegerPatternReferenceNode(Id),
        DataType.IntegerRange => new FormulaIntegerRangePatternReferenceNode(Id),
        DataType.String => new FormulaStringPatternReferenceNode(Id),
        DataType.Subject => new FormulaSubjectPatternReferenceNode(Id),
        DataType.TimeSpan => new FormulaTimeSpanPatternReferenceNode(Id),
        _ => throw new InvalidOperationException("Unknown data type.")
    };
}
