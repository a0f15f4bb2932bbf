namespace Tachyon.Services.Formulas;

using Tachyon.Data;

/// <summary>
/// The options for parsing and editing a formula written in text.
/// </summary>
public class FormulaTextOptions
{
    /// <summary>
    /// The checking context the text should check against.
    /// </summary>
    public required IFormulaCheckingContext Context { get; init; }

    /// <summary>
    /// <c>true</c> when the formula must be valid to be accepted.
    /// </summary>
    public bool IsRequired { get; init; }

    /// <summary>
    /// The names parameters and lists are bound to.
    /// </summary>
    public required IFormulaTextNames Names { get; init; }

    /// <summary>
    /// The data types of the view parameters, by identifier.
    /// </summary>
    public required IReadOnlyDictionary<Guid, DataType> Parameters { get; init; }

    /// <summary>
    /// The type of formula required at the root, if any.
    /// </summary>
    public Type? RootType { get; init; }
}
