/*
 * One constant choice for a pattern hole: display text, optional name text and the formula
 * fragment it stands for.
 */
using MessagePack;

namespace Tachyon.Data;

/// <summary>A fillable constant option of a <see cref="FormulaPatternHole"/>.</summary>
[MessagePackObject]
public sealed record FormulaPatternOption
{
    [Key(0)]
    public Guid Id { get; init; }

    [Key(1)]
    public string Text { get; init; }

    [Key(2)]
    public string? NameText { get; init; }

    [Key(3)]
    public IFormulaNode Fragment { get; init; }

    /// <summary>
    /// Defaults to an empty list, so an option built without trait data types never holds null
    /// here.
    /// </summary>
    [Key(4)]
    public IReadOnlyList<DataType> TraitDataTypes { get; init; } = [];
}
