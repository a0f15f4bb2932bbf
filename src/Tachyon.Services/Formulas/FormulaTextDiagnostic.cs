namespace Tachyon.Services.Formulas;

/// <summary>
/// A diagnostic found while checking a formula written in text.
/// </summary>
public sealed record FormulaTextDiagnostic
{
    /// <summary>
    /// What the diagnostic reports.
    /// </summary>
    public FormulaTextDiagnosticKind Kind { get; init; }

    /// <summary>
    /// The offset of the text at fault.
    /// </summary>
    public int Start { get; init; }

    /// <summary>
    /// The length of the text at fault, zero at the end of the text.
    /// </summary>
    public int Length { get; init; }
}
