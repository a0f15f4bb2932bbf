/*
 * Turns a concrete formula into a proposed reusable pattern. The constructor walks the formula
 * tree once and makes a question for each parameter reference, decimal-literal call, trait
 * reference, entity reference and plain literal it meets, keyed by the node instance itself. The
 * caller then edits Name, Subjects, Description and the questions, while a PropertyChanged handler
 * keeps IsComplete in step with Name and Subjects. Build rewrites the formula, swapping each asked
 * question's original node for a hole node, and packages the holes with the name, description and
 * subjects as a new FormulaPattern with a fresh Id.
 */
using Epiforge.Extensions.Components;
namespace Tachyon.Services.Formulas;

using System.Collections.Immutable;
using System.Linq.Expressions;
using Tachyon.Data;

/// <summary>
/// Proposes a parameterized <see cref="FormulaPattern"/> from a formula.
/// </summary>
public sealed class FormulaPatternDraft : PropertyChangeNotifier, IFormulaPatternDraft
{
    /// <summary>
    /// Gives the data type of the Value question asked for an entity reference; Collect indexes it
    /// directly, so an entity type not listed here throws KeyNotFoundException.
    /// </summary>
    static readonly IReadOnlyDictionary<BuiltInType, DataType> entityDataTypes;
    /// <summary>
    /// Keyed by the CLR type that Collect picks for each literal node kind, so every type that
    /// switch can produce must have an entry.
    /// </summary>
    static readonly IReadOnlyDictionary<Type, DataType> literalDataTypes;

    readonly IFormulaCheckingContext context;
    string? description;
    readonly IFormulaNode formula;
    bool isComplete;
    string name;
    readonly BuiltInType subject;
    /// <summary>
    /// Starts as a one-element list holding the seed subject, so a fresh draft is complete as soon
    /// as its name is non-blank.
    /// </summary>
    IReadOnlyList<BuiltInType> subjects;

    /// <summary>
    /// An optional description of what the pattern matches.
    /// </summary>
    public string? Description
    {
        get => description;
        // Setting through SetValue lets the constructor's PropertyChanged handler see the change.
        set => SetValue(ref description, value);
    }

    /// <summary>
    /// <c>true</c> when the analyst has finished defining the pattern.
    /// </summary>
    public bool IsComplete
    {
        get => isComplete;
        // Only the constructor's PropertyChanged handler assigns this after construction.
        private set => SetValue(ref isComplete, value);
    }

    /// <summary>
    /// The name of the proposed pattern.
    /// </summary>
    public string Name
    {
        get => name;
        // A change raised here makes the constructor's handler recompute IsComplete.
        set => SetValue(ref name, value);
    }

    /// <summary>
    /// The parameters extracted from the formula, in the order the questions are asked.
    /// </summary>
    public IReadOnlyList<IFormulaPatternDraftQuestion> Questions { get; }

    /// <summary>
    /// The home built-in types the recognized formula may apply to.
    /// </summary>
    public IReadOnlyList<BuiltInType> Subjects
    {
        get => subjects;
        // A change raised here also recomputes IsComplete, and an empty list makes the draft
        // incomplete.
        set => SetValue(ref subjects, value);
    }

    static FormulaPatternDraft()
    {
        entityDataTypes = new Dictionary<BuiltInType, DataType>
        {
            [BuiltInType.Person] = DataType.Person,
            [BuiltInType.WorkItem] = DataType.WorkItem,
            [BuiltInType.Assignment] = DataType.Assignment,
            [BuiltInType.TimeSlice] = DataType.TimeSlice,
            [BuiltInType.Trait] = DataType.Trait,
            [BuiltInType.ListValue] = DataType.ListValue
        };
        literalDataTypes = new Dictionary<Type, DataType>
        {
            [typeof(bool)] = DataType.Boolean,
            [typeof(long)] = DataType.Integer,
            [typeof(double)] = DataType.Float,
            [typeof(decimal)] = DataType.Decimal,
            [typeof(string)] = DataType.SingleLineText,
            [typeof(DateTimeOffset)] = DataType.DateTime,
            [typeof(TimeSpan)] = DataType.TimeSpan,
            [typeof(DateTimeOffsetRange)] = DataType.DateTimeRange,
            [typeof(Guid)] = DataType.Id
        };
    }

    /// <summary>
    /// Seeds the draft from a formula: each constant, entity, trait and parameter in it becomes a
    /// question (a parameter's always asked, a trait's asked unless unasked).
    /// </summary>
    internal FormulaPatternDraft(IFormulaNode formula, string name, BuiltInType subject, IFormulaCheckingContext context, IReadOnlyDictionary<Guid, string> parameterNames)
    {
        this.formula = formula;
        this.name = name;
        this.subject = subject;
        this.context = context;
        subjects = [subject];
        var questions = new List<FormulaPatternDraftQuestion>();
        // Deduplicates by reference, not by value: one node instance reached twice yields one
        // question, but two separate nodes with equal values yield two.
        void Ask(IFormulaNode original, FormulaPatternHoleKind kind, DataType dataType, string? parameterName = null)
        {
            if (!questions.Any(question => ReferenceEquals(question.Original, original)))
                questions.Add(new(this, original, kind, dataType, parameterName));
        }
        void Collect(IFormulaNode node)
        {
            switch (node)
            {
                // A single-argument call to one of the parameter functions, whose Guid argument
                // has no entity type, is a parameter reference; it becomes an always-asked
                // Parameter question with DataType.None when the context doesn't know the
                // parameter, and its argument is not visited.
                case FormulaFunctionCallNode { FormulaFunction: var parameterFunction, Parameters: [FormulaGuidNode { BuiltInType: null, Guid: var parameterId }] } when FormulaPatternHole.ParameterFunctions.Values.Contains(parameterFunction):
                    Ask(node, FormulaPatternHoleKind.Parameter, context.GetParameterDataType(parameterId) ?? DataType.None, parameterNames.GetValueOrDefault(parameterId));
                    break;
                // A decimal-literal call becomes one Value question as a whole, so its arguments
                // never turn into questions of their own.
                case FormulaFunctionCallNode { FormulaFunction: FormulaFunction.DecimalLiteral }:
                    Ask(node, FormulaPatternHoleKind.Value, DataType.Decimal);
                    break;
                // Any other call contributes nothing itself; only what its arguments hold can
                // become questions, in left-to-right order.
                case FormulaFunctionCallNode call:
                    foreach (var argument in call.Parameters)
                        Collect(argument);
                    break;
                case FormulaFormulaNode quote:
                    Collect(quote.Value);
                    break;
                // This case has to come before the general entity case, otherwise a trait
                // reference would become a Value question of DataType.Trait.
                case FormulaGuidNode { BuiltInType: BuiltInType.Trait, Guid: var traitId }:
                    Ask(node, FormulaPatternHoleKind.Trait, context.GetTraitDataType(traitId) ?? DataType.None);
                    break;
                case FormulaGuidNode { BuiltInType: { } entityType }:
                    Ask(node, FormulaPatternHoleKind.Value, entityDataTypes[entityType]);
                    break;
                // Typed Guid nodes were taken above, so a FormulaGuidNode reaching here has no
                // entity type and is treated as a raw identifier literal.
                case FormulaBooleanNode or FormulaLongNode or FormulaDoubleNode or FormulaDecimalNode or FormulaStringNode or FormulaDateTimeNode or FormulaTimeSpanNode or FormulaDateTimeRangeNode or FormulaGuidNode:
                    // For example a FormulaLongNode picks typeof(long), which literalDataTypes
                    // turns into DataType.Integer.
                    var valueType = node switch
                    {
                        FormulaBooleanNode => typeof(bool),
                        FormulaLongNode => typeof(long),
                        FormulaDoubleNode => typeof(double),
                        FormulaDecimalNode => typeof(decimal),
                        FormulaStringNode => typeof(string),
                        FormulaDateTimeNode => typeof(DateTimeOffset),
                        FormulaTimeSpanNode => typeof(TimeSpan),
                        FormulaDateTimeRangeNode => typeof(DateTimeOffsetRange),
                        _ => typeof(Guid)
                    };
                    Ask(node, FormulaPatternHoleKind.Value, literalDataTypes[valueType]);
                    break;
            }
        }
        // Questions end up in depth-first, left-to-right order of first occurrence.
        Collect(formula);
        Questions = questions;
        // Set directly rather than through the property, and before the handler is attached, so
        // construction raises no change notification.
        isComplete = !string.IsNullOrWhiteSpace(name);
        PropertyChanged += (_, e) =>
        {
            // For example, a Name of only spaces gives false even when Subjects is non-empty.
            if (e.PropertyName is nameof(Name) or nameof(Subjects))
                IsComplete = !string.IsNullOrWhiteSpace(Name) && Subjects is { Count: > 0 };
        };
    }

    /// <summary>
    /// Builds the pattern: the formula with a hole in place of each asked question.
    /// </summary>
    public FormulaPattern? Build()
    {
        // An incomplete draft yields null rather than a partial pattern.
        if (!IsComplete)
            return null;
        // Parameter questions are always included, even if IsAsked was cleared, because
        // IsAlwaysAsked is checked too.
        var asked = Questions.OfType<FormulaPatternDraftQuestion>().Where(question => question.IsAsked || question.IsAlwaysAsked).ToList();
        // The reference check runs before descending, so an asked node is replaced whole, by a
        // Guid node with no entity type, the shape that pattern matching and application read as a
        // hole.
        IFormulaNode Hollow(IFormulaNode node) => asked.FirstOrDefault(question => ReferenceEquals(question.Original, node)) is { } question
            ? new FormulaGuidNode(null, question.HoleId)
            : node switch
            {
                FormulaFunctionCallNode call => new FormulaFunctionCallNode(call.FormulaFunction, [.. call.Parameters.Select(Hollow)]),
                FormulaFormulaNode quote => new FormulaFormulaNode(Hollow(quote.Value)),
                _ => node
            };
        // Each call mints a new Id, so building the same draft twice yields two distinct patterns;
        // hole order follows question order.
        return new()
        {
            Id = Guid.NewGuid(),
            Name = name,
            Description = description,
            Subjects = subjects,
            Root = Hollow(formula),
            Holes = [.. asked.Select(question => question.ToHole())]
        };
    }
}
