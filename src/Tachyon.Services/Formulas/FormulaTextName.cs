namespace Tachyon.Services.Formulas;

/// <summary>
/// A name of a view parameter bound to an entity or list trait.
/// </summary>
public sealed record FormulaTextName
{
    /// <summary>
    /// The view parameter the name refers to as a scalar.
    /// </summary>
    public Guid Id { get; init; }

    /// <summary>
    /// The name.
    /// </summary>
    public string Name { get; init; }

    /// <summary>
    /// For a list trait, its identifier.
    /// </summary>
    public Guid? ListTraitId { get; init; }
}
