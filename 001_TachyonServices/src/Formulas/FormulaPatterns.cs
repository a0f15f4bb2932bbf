namespace Tachyon.Services.Formulas;

using System.Runtime.CompilerServices;
using DependencyInjection;
using Tachyon.Data;

/// <summary>
/// Provides access to the formula patterns currently available for use in formulas.
/// </summary>
public sealed class FormulaPatterns : IFormulaPatterns
{
    readonly IFormulaChecker formulaChecker;
    readonly IReadOnlyList<FormulaPattern> offeredPatterns;
    /// <summary>
    /// Written as a whole list rather than modified in place; being volatile, readers on other
    /// threads see the newest list without taking the lock.
    /// </summary>
    volatile IReadOnlyList<FormulaPattern> patterns;
    /// <summary>
    /// Serializes writers of the workspace patterns so concurrent updates cannot overwrite each
    /// other.
    /// </summary>
    readonly Lock workspacePatternsGate;
    volatile IReadOnlyList<FormulaPattern> workspacePatterns;

    /// <summary>
    /// The formula patterns available.
    /// </summary>
    public IReadOnlyList<FormulaPattern> Patterns { get; }

    /// <summary>
    /// The workspace's formula patterns.
    /// </summary>
    public IReadOnlyList<FormulaPattern> WorkspacePatterns { get; set; }
}
