using Tachyon.Data;

namespace Tachyon.Services.Formulas;

/// <summary>
///   Provides a contract for rendering formulas as text, tolerantly parsing text, and answering an editor’s
///   text-facing questions.
/// </summary>
public interface IFormulaText
{
    /// <summary>
    ///   Gets the completions at the position of the text.
    /// </summary>
    IReadOnlyList<FormulaTextCompletion> Complete(string text, int position);

    /// <summary>
    ///   Formats a formula as text.
    /// </summary>
    string Format(IFormulaNode formula);

    /// <summary>
    ///   Gets the signature for the call at the position of the text, or <see langword="null" /> when there is none.
    /// </summary>
    FormulaTextSignature? GetSignature(string text, int position);

    /// <summary>
    ///   Parses text as a formula, tolerating its mistakes and reporting them as diagnostics.
    /// </summary>
    FormulaTextParse Parse(string text);
}
