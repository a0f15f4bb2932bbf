/*
 * Holds the patterns on offer, the built-in factory patterns followed by the workspace's, and
 * starts applying, drafting or recognizing them. Patterns is a whole list that is rebuilt each
 * time WorkspacePatterns is set and published through a volatile field, so readers take it without
 * locking. TryRecognize matches a formula structurally against each pattern for the subject with
 * TryMatch, answers a new FormulaPatternApplication from the resulting bindings, and returns the
 * first application that ends up valid.
 */
namespace Tachyon.Services.Formulas;

using System.Runtime.CompilerServices;
using Tachyon.Data;

/// <summary>
/// Provides access to the formula patterns currently available for use in formulas.
/// </summary>
public sealed class FormulaPatterns : IFormulaPatterns
{
    readonly IFormulaChecker formulaChecker;
    readonly IReadOnlyList<FormulaPattern> offeredPatterns;
    /// <summary>
    /// Replaced as a whole list rather than changed in place, so a reader sees either the old
    /// combined list or the new one.
    /// </summary>
    volatile IReadOnlyList<FormulaPattern> patterns;
    /// <summary>
    /// Serializes setters so that each write of workspacePatterns is paired with the combined list
    /// built from that same value.
    /// </summary>
    readonly Lock workspacePatternsGate;
    volatile IReadOnlyList<FormulaPattern> workspacePatterns;

    /// <summary>
    /// The formula patterns available.
    /// </summary>
    public IReadOnlyList<FormulaPattern> Patterns => patterns;

    /// <summary>
    /// The workspace's formula patterns.
    /// </summary>
    public IReadOnlyList<FormulaPattern> WorkspacePatterns
    {
        get => workspacePatterns;
        set
        {
            lock (workspacePatternsGate)
            {
                workspacePatterns = value;
                // Built-ins come first, so TryRecognize tries them before any workspace pattern.
                patterns = [.. offeredPatterns, .. value];
            }
        }
    }

    /// <summary>
    /// Offers the built-in patterns, to which the workspace's are added.
    /// </summary>
    public FormulaPatterns(IFormulaChecker formulaChecker)
    {
        this.formulaChecker = formulaChecker;
        offeredPatterns = FactoryFormulaPatterns.Patterns;
        patterns = offeredPatterns;
        workspacePatterns = [];
        workspacePatternsGate = new();
    }

    /// <inheritdoc/>
    public IReadOnlyList<FormulaPattern> GetPatterns(BuiltInType subject) => [.. patterns.Where(pattern => pattern.Subjects.Contains(subject))];

    /// <inheritdoc/>
    public IFormulaPatternApplication StartApplying(FormulaPattern pattern, IFormulaCheckingContext context, IReadOnlyDictionary<Guid, DataType> parameters, bool canCreateParameters = true, BuiltInType? subject = null) =>
        new FormulaPatternApplication(pattern, context, parameters, formulaChecker, canCreateParameters, subject);

    /// <inheritdoc/>
    public IFormulaPatternDraft StartDrafting(IFormulaNode formula, string name, BuiltInType subject, IFormulaCheckingContext context, IReadOnlyDictionary<Guid, string> parameterNames) =>
        new FormulaPatternDraft(formula, name, subject, context, parameterNames);

    /// <inheritdoc/>
    public IFormulaPatternApplication? TryRecognize(IFormulaNode formula, BuiltInType subject, IFormulaCheckingContext context, IReadOnlyDictionary<Guid, DataType> parameters, bool canCreateParameters = true)
    {
        // Patterns are tried in list order and the first one that yields a valid application wins.
        foreach (var pattern in GetPatterns(subject))
        {
            // A new dictionary per pattern keeps partial bindings from a failed match out of the
            // next attempt.
            var bindings = new Dictionary<Guid, object>();
            // ToDictionary throws if a pattern has two holes with the same Id.
            if (!TryMatch(pattern.Root, formula, pattern.Holes.ToDictionary(hole => hole.Id), bindings))
                continue;
            var application = new FormulaPatternApplication(pattern, context, parameters, formulaChecker, canCreateParameters, subject);
            // A structural match alone isn't enough: every binding must answer its question and
            // the filled formula must check as valid.
            if (application.TryAnswer(bindings) && application.IsValid)
                return application;
        }
        return null;
    }

    /// <summary>
    /// Matches a formula against a pattern's tree: a hole binds what stands in its place (the same
    /// thing wherever it appears), a choice binds the first option whose fragment matches, and
    /// everything else must be the same.
    /// </summary>
    internal static bool TryMatch(IFormulaNode pattern, IFormulaNode formula, IReadOnlyDictionary<Guid, FormulaPatternHole> holes, Dictionary<Guid, object> bindings)
    {
        // Only a Guid node with no entity type whose id names one of the pattern's holes counts as
        // a hole; any other Guid node is compared like a literal below.
        if (pattern is FormulaGuidNode { BuiltInType: null, Guid: var holeId } && holes.TryGetValue(holeId, out var hole))
        {
            if (hole.Kind is FormulaPatternHoleKind.Choice)
            {
                foreach (var option in hole.Options)
                {
                    // Each option is tried on a copy that binds the option itself under the hole's
                    // id, so bindings from a failed option are dropped and only the first matching
                    // option's bindings are copied back.
                    var tried = new Dictionary<Guid, object>(bindings) { [holeId] = option };
                    if (!TryMatch(option.Fragment, formula, holes, tried))
                        continue;
                    foreach (var (id, bound) in tried)
                        bindings[id] = bound;
                    return true;
                }
                return false;
            }
            // A hole that appears again must meet a formula equal to what it bound the first time;
            // for example, if x is bound to 3, a second x only matches another 3.
            if (bindings.TryGetValue(holeId, out var earlier))
                return earlier is IFormulaNode node && FormulaNodeEqualityComparer.Instance.Equals(node, formula);
            bindings[holeId] = formula;
            return true;
        }
        // Calls match when the function, argument count and every argument pair match; bindings
        // from earlier arguments stay when a later one fails, but callers discard the dictionary
        // whenever the result is false.
        return (pattern, formula) switch
        {
            (FormulaFunctionCallNode patternCall, FormulaFunctionCallNode call) => patternCall.FormulaFunction == call.FormulaFunction && patternCall.Parameters.Count == call.Parameters.Count
                && patternCall.Parameters.Zip(call.Parameters).All(pair => TryMatch(pair.First, pair.Second, holes, bindings)),
            (FormulaFormulaNode patternQuote, FormulaFormulaNode quote) => TryMatch(patternQuote.Value, quote.Value, holes, bindings),
            _ => FormulaNodeEqualityComparer.Instance.Equals(pattern, formula)
        };
    }
}
