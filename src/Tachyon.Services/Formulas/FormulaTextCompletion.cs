namespace Tachyon.Services.Formulas;

using System.Collections.Immutable;
using System.Linq.Expressions;
using Tachyon.Data;

/// <summary>
/// A completion offered while writing a formula in text.
/// </summary>
public sealed record FormulaTextCompletion
{
    /// <summary>
    /// What kind of choice the completion is.
    /// </summary>
    public FormulaBuilderChoiceKind Kind { get; init; }

    /// <summary>
    /// The name shown to the analyst.
    /// </summary>
    public string Label { get; init; }

    /// <summary>
    /// The text inserted when the completion is chosen.
    /// </summary>
    public string InsertText { get; init; }

    /// <summary>
    /// The offset of the text the completion replaces.
    /// </summary>
    public int Start { get; init; }

    /// <summary>
    /// The length of the text the completion replaces.
    /// </summary>
    public int Length { get; init; }

    /// <summary>
    /// For an entity chip, the entity type.
    /// </summary>
    public BuiltInType? EntityType { get; init; }

    /// <summary>
    /// A description of the completion, if any.
    /// </summary>
    public string? Description { get; init; }

    /// <summary>
    /// For a list reference, the list trait the reference is rooted at.
    /// </summary>
    public Guid? ListTraitId { get; init; }
}
