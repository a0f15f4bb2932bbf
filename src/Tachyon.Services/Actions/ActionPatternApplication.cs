/*
 * Keeps the answers given to an action pattern's holes and a filled-in copy of the pattern's
 * predicate and writes. Each answer calls Update after it changes. Update puts the answers into
 * the pattern's trees, checks the results with the formula checker, and publishes Predicate,
 * Writes, IsComplete, IsValid and Name with change notifications. TryAnswer sets IsRecognizing so
 * that the per-answer Update calls return early, then runs one Update after all bindings are
 * applied.
 */
using System.Collections.Immutable;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Actions;

public sealed class ActionPatternApplication : PropertyChangeNotifier, IActionPatternApplication
{
    readonly IReadOnlyList<ActionPatternAnswer> answers;
    readonly IFormulaCheckingContext context;
    readonly IFormulaChecker formulaChecker;
    bool isComplete;
    bool isValid;
    string? name;
    IFormulaNode? predicate;
    readonly BuiltInType? targetType;
    IReadOnlyList<ActionWrite> writes;

    public IReadOnlyList<IActionPatternAnswer> Answers => answers;

    internal IFormulaCheckingContext Context => context;

    internal IFormulaChecker FormulaChecker => formulaChecker;

    public bool IsComplete
    {
        get => isComplete;
        private set => SetBackedProperty(ref isComplete, value);
    }

    internal bool IsRecognizing { get; set; }

    public bool IsValid
    {
        get => isValid;
        private set => SetBackedProperty(ref isValid, value);
    }

    public string? Name
    {
        get => name;
        private set => SetBackedProperty(ref name, value);
    }

    public ActionPattern Pattern { get; }

    public IFormulaNode? Predicate
    {
        get => predicate;
        private set => SetBackedProperty(ref predicate, value);
    }

    public ITraitSubject TargetSubject { get; }

    public IReadOnlyList<ActionWrite> Writes
    {
        get => writes;
        private set => SetBackedProperty(ref writes, value);
    }

    internal ActionPatternApplication(ActionPattern pattern, ITraitSubject targetSubject, IFormulaCheckingContext context, IFormulaChecker formulaChecker)
    {
        Pattern = pattern;
        TargetSubject = targetSubject;
        // Only a built-in subject yields a type here; any other subject leaves this null.
        targetType = targetSubject is BuiltInTraitSubject { BuiltInType: var builtInType } ? builtInType : null;
        this.context = context;
        this.formulaChecker = formulaChecker;
        writes = [];
        // There is one answer per pattern hole, in hole order, and each gets this application so
        // it can call Update.
        answers = [.. pattern.Holes.Select(hole => new ActionPatternAnswer(this, hole))];
        // This runs at once so the published properties show the unanswered state (defaults or
        // placeholders) before any answer is given.
        Update();
    }

    /// <summary>
    /// Answers the questions from what recognizing an action bound to the holes; false when some
    /// binding does not answer its question.
    /// </summary>
    internal bool TryAnswer(IReadOnlyDictionary<Guid, object> bindings)
    {
        // SetTrait and SetValue each call Update; the flag makes those calls return early so the
        // state is rebuilt once, below.
        IsRecognizing = true;
        try
        {
            foreach (var answer in answers)
            {
                // A hole with no binding stays unanswered, so Update falls back to that hole's
                // default.
                if (!bindings.TryGetValue(answer.Hole.Id, out var bound))
                    continue;
                // These checks repeat those in SetTrait and SetValue, so an unfitting binding
                // returns false here instead of letting the setter throw.
                if (answer.Hole.Kind is FormulaPatternHoleKind.Trait && bound is FormulaGuidNode { BuiltInType: BuiltInType.Trait, Guid: var traitId } && answer.CanSetTrait(traitId))
                    answer.SetTrait(traitId);
                else if (answer.Hole.Kind is FormulaPatternHoleKind.Value && bound is IFormulaNode value && ActionRules.CanWrite(answer.Hole.DataType, formulaChecker.Check(value, context)))
                    answer.SetValue(value);
                else
                    return false;
            }
        }
        finally
        {
            // This runs on a false return and on a throw as well; a false return skips the Update
            // below.
            IsRecognizing = false;
        }
        Update();
        return true;
    }

    /// <summary>
    /// Puts the answers in the holes of the predicate and the writes (a write to a trait hole writes
    /// the trait answered), and checks them: the predicate must hold or not, and each value must be
    /// one its trait can take.
    /// </summary>
    internal void Update()
    {
        if (IsRecognizing)
            return;
        // Hole ids key the lookup, and ToDictionary throws if two holes share an id.
        var answersByHoleId = answers.ToDictionary(answer => answer.Hole.Id);
        var isFilled = true;
        IFormulaNode Fill(IFormulaNode node)
        {
            switch (node)
            {
                // A guid node with no built-in type whose guid is a hole id stands for that hole:
                // the answer or hole default replaces it, or else a placeholder goes in and the
                // result counts as incomplete.
                case FormulaGuidNode { BuiltInType: null, Guid: var holeId } when answersByHoleId.TryGetValue(holeId, out var answer):
                    if (answer.Fill is { } fill)
                        return fill;
                    isFilled = false;
                    return FormulaBuilder.Placeholder;
                case FormulaFunctionCallNode call:
                    // Calls and quoted formulas are rebuilt with filled children, so the pattern's
                    // own tree is left as it was.
                    return new FormulaFunctionCallNode(call.FormulaFunction, [.. call.Parameters.Select(Fill)]);
                case FormulaFormulaNode quote:
                    return new FormulaFormulaNode(Fill(quote.Value));
                default:
                    return node;
            }
        }
        // A write's target trait is swapped for the answered trait when it names a hole; a trait
        // hole has no default here, so an unanswered one gives Guid.Empty and marks the result
        // incomplete.
        Guid FillTrait(Guid traitId)
        {
            if (!answersByHoleId.TryGetValue(traitId, out var answer))
                return traitId;
            if (answer.TraitId is { } answered)
                return answered;
            isFilled = false;
            return Guid.Empty;
        }
        var filledPredicate = Pattern.Predicate is { } patternPredicate ? Fill(patternPredicate) : null;
        var filledWrites = Pattern.Writes.Select(write => new ActionWrite
        {
            TraitId = FillTrait(write.TraitId),
            Value = Fill(write.Value)
        }).ToList();
        // The predicate is valid when there is none, or when it checks valid and gives bool or no
        // known result type.
        var isPredicateValid = filledPredicate is null || formulaChecker.Check(filledPredicate, context) is { IsValid: true, ResultType: var predicateType } && (predicateType is null || predicateType == typeof(bool));
        // A write is valid only when the context knows its trait's data type and the checked value
        // can be written to it; no writes at all counts as valid.
        var areWritesValid = filledWrites.All(write => context.GetTraitDataType(write.TraitId) is { } dataType && ActionRules.CanWrite(dataType, formulaChecker.Check(write.Value, context)));
        Predicate = filledPredicate;
        Writes = filledWrites;
        IsComplete = isFilled;
        // Placeholders make isFilled false, so an incomplete application is never valid, whatever
        // the checks found.
        IsValid = isFilled && isPredicateValid && areWritesValid;
        Name = Pattern.Name;
    }
}
