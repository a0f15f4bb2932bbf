/*
 * Holds the action patterns on offer: the built-in set plus any the workspace supplies, recombined
 * whenever the workspace list is assigned. It makes applications for a chosen pattern and drafts
 * for new ones. It also recognizes a given predicate and writes by matching them against each
 * pattern in turn. Volatile fields let readers take the current list without locking.
 */
using System.Collections.Immutable;
using Tachyon.Data;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Actions;

public sealed partial class ActionPatterns : IActionPatterns
{
    readonly IReadOnlyList<ActionPattern> factoryPatterns;
    readonly IFormulaChecker formulaChecker;
    volatile IReadOnlyList<ActionPattern> patterns;
    readonly Lock workspacePatternsGate = new();
    volatile IReadOnlyList<ActionPattern>? workspacePatterns;

    public IReadOnlyList<ActionPattern> Patterns => patterns;

    public IReadOnlyList<ActionPattern>? WorkspacePatterns
    {
        get => workspacePatterns;
        set
        {
            // The lock keeps two assignments from interleaving their field write and rebuild.
            lock (workspacePatternsGate)
            {
                workspacePatterns = value;
                RebuildUnlocked();
            }
        }
    }

    /// <summary>
    /// Offers the built-in patterns, to which the workspace's are added.
    /// </summary>
    public ActionPatterns(IFormulaChecker formulaChecker)
    {
        this.formulaChecker = formulaChecker;
        factoryPatterns = FactoryActionPatterns.Patterns;
        patterns = factoryPatterns;
    }

    /// <inheritdoc/>
    public IReadOnlyList<ActionPattern> GetPatterns(BuiltInType subject) => [.. patterns.Where(pattern => pattern.Subjects.Contains(subject))];

    /// <inheritdoc/>
    public IActionPatternApplication StartApplying(ActionPattern pattern, ITraitSubject targetSubject, IFormulaCheckingContext context) =>
        new ActionPatternApplication(pattern, targetSubject, context, formulaChecker);

    /// <summary>
    /// Drafts a pattern from the predicate and the writes, asking their traits and constants as
    /// questions.
    /// </summary>
    public IActionPatternDraft StartDrafting(IFormulaNode predicate, IReadOnlyList<ActionWrite> writes, string name, BuiltInType subject, IFormulaCheckingContext context) =>
        new ActionPatternDraft(new FormulaPatternDraft(ActionRules.Join(predicate, writes, new HashSet<Guid>()), name, subject, context, new Dictionary<Guid, string>()));

    /// <inheritdoc/>
    public IActionPatternApplication TryRecognize(IFormulaNode predicate, IReadOnlyList<ActionWrite> writes, ITraitSubject targetSubject, IFormulaCheckingContext context)
    {
        var action = ActionRules.Join(predicate, writes, new HashSet<Guid>());
        // A built-in subject narrows the search to patterns for that type; any other subject
        // searches every pattern.
        foreach (var pattern in targetSubject is BuiltInTraitSubject { BuiltInType: var builtInType } ? GetPatterns(builtInType) : patterns)
        {
            var holes = pattern.Holes.ToDictionary(hole => hole.Id);
            var bindings = new Dictionary<Guid, object>();
            // The pattern is joined the same way as the action so the two trees line up, and the
            // match fills bindings by hole id.
            if (!FormulaPatterns.TryMatch(ActionRules.Join(pattern.Predicate, pattern.Writes, holes.Keys.ToHashSet()), action, holes, bindings))
                continue;
            var application = new ActionPatternApplication(pattern, targetSubject, context, formulaChecker);
            // The first pattern that matches, accepts its bindings and comes out valid is
            // returned, so built-in patterns are tried ahead of workspace ones.
            if (application.TryAnswer(bindings) && application.IsValid)
                return application;
        }
        return null!;
    }

    /// <summary>
    /// Combines the built-in patterns with the workspace's; the caller holds the gate.
    /// </summary>
    void RebuildUnlocked() => patterns = [.. factoryPatterns, .. workspacePatterns ?? []];
}
