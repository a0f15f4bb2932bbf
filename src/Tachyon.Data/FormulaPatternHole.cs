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
        [DataType.Id] = FormulaFunction.GuidParameter,
        [DataType.SingleLineText] = FormulaFunction.StringParameter
    };

    /// <summary>Stable identifier, doubling as the placeholder node's guid value.</summary>
    [Key(0)]
    public Guid Id { get; init; }

    /// <summary>
    /// What the user fills the hole with: a choice, a trait, a value or a parameter.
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
    public IFormulaNode Reference => new FormulaGuidNode(null, Id);
}
