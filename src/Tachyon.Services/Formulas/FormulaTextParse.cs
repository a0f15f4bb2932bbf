namespace Tachyon.Services.Formulas;

using Tachyon.Data;

/// <summary>
/// The result of parsing and checking a formula written in text.
/// </summary>
public sealed record FormulaTextParse
{
    /// <summary>
    /// The formula the text represents, <c>null</c> if it is malformed or incomplete.
    /// </summary>
    public IFormulaNode? Formula { get; init; }

    /// <summary>
    /// The check of the formula, if it could be checked.
    /// </summary>
    public FormulaCheck? Check { get; init; }

    /// <summary>
    /// The diagnostics found, sorted by where they appear in the text.
    /// </summary>
    public IReadOnlyList<FormulaTextDiagnostic> Diagnostics { get; init; }

    /// <summary>
    /// <c>true</c> when the formula parsed and checked without diagnostics.
    /// </summary>
    public bool IsValid { get; init; }
}
