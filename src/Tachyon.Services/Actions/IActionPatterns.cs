namespace Tachyon.Services.Actions;

/// <summary>
/// Represents a catalog of predefined action patterns and provides methods to apply, draft, or recognize patterns based
/// on a formula predicate and a set of resulting actions.
/// </summary>
public interface IActionPatterns {
    /// <summary>
    /// Gets the collection of built-in <see cref = "Tachyon.Data.ActionPattern" /> instances available in the application.
    /// </summary>
    IReadOnlyList<Tachyon.Data.ActionPattern> Patterns { get; }
    /// <summary>
    /// Workspace-level patterns held alongside the built-in Patterns, so callers can see both
    /// catalogs separately.
    /// </summary>
    IReadOnlyList<Tachyon.Data.ActionPattern> WorkspacePatterns { get; set; }
    /// <summary>
    /// Narrows the available patterns to those whose subject matches the given built-in type.
    /// </summary>
    IReadOnlyList<Tachyon.Data.ActionPattern> GetPatterns(Tachyon.Data.BuiltInType subject);
    /// <summary>
    /// Starts the application of the specified <see cref = "Tachyon.Data.ActionPattern" /> to a target subject within the provided
    /// formula checking context.
    /// </summary>
    /// <param name = "pattern">The action pattern to be applied to the target subject.</param>
    /// <param name = "targetSubject">The parsed subject to which the action pattern will be applied.</param>
    /// <param name = "context">The formula checking context containing environment and variable definitions needed for the application.</param>
    /// <returns>An action pattern application that represents the ongoing application process.</returns>
    IActionPatternApplication StartApplying(Tachyon.Data.ActionPattern pattern, Tachyon.Data.ITraitSubject targetSubject, Tachyon.Services.Formulas.IFormulaCheckingContext context);
    /// <summary>
    /// Initiates the drafting process for an action pattern using the specified predicate and context.
    /// </summary>
    /// <param name = "predicate">The formula node used to define the action draft.</param>
    /// <param name = "writes">The writes collection to apply to the resulting draft.</param>
    /// <param name = "name">The name to apply to the resulting draft when creating actions via the action system.</param>
    /// <param name = "subject">The subject type to apply to the resulting draft when creating actions via the action system.</param>
    /// <param name = "context">The context for action pattern checking and formula validation, providing environment and variable information.</param>
    /// <returns>An action pattern application state containing the evolving draft and edit status.</returns>
    IActionPatternDraft StartDrafting(Tachyon.Data.IFormulaNode predicate, IReadOnlyList<Tachyon.Data.ActionWrite> writes, string name, Tachyon.Data.BuiltInType subject, Tachyon.Services.Formulas.IFormulaCheckingContext context);
    /// <summary>
    /// Attempts to recognize an action pattern application based on the specified predicate, environment, target
    /// subject, and variable definitions.
    /// </summary>
    /// <param name = "predicate">The formula node to analyze for action pattern recognition.</param>
    /// <param name = "writes">The writes to compare and potentially associate with a recognized action pattern.</param>
    /// <param name = "targetSubject">The target subject associated with the action pattern, if applicable.</param>
    /// <param name = "context">The context in which formula checking occurs, providing environment and variable information.</param>
    /// <returns>An action pattern application if recognition is successful; otherwise, null.</returns>
    IActionPatternApplication TryRecognize(Tachyon.Data.IFormulaNode predicate, IReadOnlyList<Tachyon.Data.ActionWrite> writes, Tachyon.Data.ITraitSubject targetSubject, Tachyon.Services.Formulas.IFormulaCheckingContext context);
}
