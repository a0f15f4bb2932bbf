using MessagePack;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

/// <summary>
/// A reusable formula shape with typed holes that adapts to its subject at each site of use.
/// </summary>
[MessagePackObject]
public sealed record FormulaPattern
{
    /// <summary>Stable identifier.</summary>
    [Key(0)]
    public Guid Id { get; init; }

    /// <summary>
    /// Not marked required, so a deserialized pattern may arrive without a name.
    /// </summary>
    [Key(1)]
    public string Name { get; init; }

    [Key(2)]
    public string? Description { get; init; }

    /// <summary>Optional display template for the pattern.</summary>
    [Key(3)]
    public string? NameFormat { get; init; }

    /// <summary>The built-in types this pattern fits.</summary>
    [Key(4)]
    public IReadOnlyList<BuiltInType> Subjects { get; init; }

    /// <summary>The template tree with hole nodes.</summary>
    [Key(5)]
    public IFormulaNode Root { get; init; }

    /// <summary>
    /// Each hole's Id must match the guid used by its reference node inside Root.
    /// </summary>
    [Key(6)]
    public IReadOnlyList<FormulaPatternHole> Holes { get; init; }
}
