using Tachyon.Data;

namespace Tachyon.Services.Formulas;

/// <summary>
///   Gives access to built-in formula patterns and workspace formula patterns.
/// </summary>
public interface IFormulaPatterns
{
    /// <summary>
    ///   Gets all patterns.
    /// </summary>
    IReadOnlyList<FormulaPattern> Patterns { get; }

    /// <summary>
    ///   Gets or sets the workspace formula patterns.
    /// </summary>
    IReadOnlyList<FormulaPattern> WorkspacePatterns { get; set; }

    /// <summary>
    ///   Gets the patterns that apply to the specified built-in type.
    /// </summary>
    IReadOnlyList<FormulaPattern> GetPatterns(BuiltInType subject);

    /// <summary>
    ///   Begins applying a pattern.
    /// </summary>
    IFormulaPatternApplication StartApplying(FormulaPattern pattern, IFormulaCheckingContext context, IReadOnlyDictionary<Guid, DataType> parameters, bool canCreateParameters = true, BuiltInType? subject = null);

    /// <summary>
    ///   Begins drafting a pattern from a formula, asking its holes as questions.
    /// </summary>
    IFormulaPatternDraft StartDrafting(IFormulaNode formula, string name, BuiltInType subject, IFormulaCheckingContext context, IReadOnlyDictionary<Guid, string> parameterNames);

    /// <summary>
    ///   Recognizes the formula against the patterns that apply to the specified built-in type, or returns
    ///   <see langword="null" /> when none applies.
    /// </summary>
    IFormulaPatternApplication? TryRecognize(IFormulaNode formula, BuiltInType subject, IFormulaCheckingContext context, IReadOnlyDictionary<Guid, DataType> parameters, bool canCreateParameters = true);
}
