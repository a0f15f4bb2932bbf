using Epiforge.Extensions.Components;
namespace Tachyon.Services.Formulas;

using System.Collections.Immutable;
using System.Linq.Expressions;
using Tachyon.Data;

/// <summary>
/// A mutable, in-progress application of a <see cref="FormulaPattern"/> to construct a <see cref="FormulaCheck"/>.
/// </summary>
public sealed class FormulaPatternApplication : PropertyChangeNotifier, IFormulaPatternApplication
{
    /// <summary>
    /// Lookup tables from each built-in type to the types above and below it; they are static and
    /// shared by every application.
    /// </summary>
    internal static readonly IReadOnlyDictionary<BuiltInType, IReadOnlyList<BuiltInType>> TypesAbove;
    internal static readonly IReadOnlyDictionary<BuiltInType, IReadOnlyList<BuiltInType>> TypesBelow;

    readonly IReadOnlyList<FormulaPatternAnswer> answers;

    FormulaCheck check;
    readonly IFormulaCheckingContext context;
    IReadOnlyList<ViewParameterDefinition> createdParameters;
    IFormulaNode? formula;
    readonly IFormulaChecker formulaChecker;
    bool isComplete;
    bool isValid;
    string? name;
    readonly IReadOnlyDictionary<Guid, DataType> parameters;

    /// <summary>
    /// Set while the application's properties are being recomputed.
    /// </summary>
    bool isUpdating;

    /// <summary>
    /// A checking context that pairs a base context with this application's parameter data types,
    /// so a formula can be checked against parameters the pattern creates.
    /// </summary>
    sealed class CheckingContext : IFormulaCheckingContext
    {
        IFormulaCheckingContext baseContext;
        IReadOnlyDictionary<Guid, DataType> parameters;

        public CheckingContext(IFormulaCheckingContext baseContext, IReadOnlyDictionary<Guid, DataType> parameters)
        {
            this.baseContext = baseContext;
            this.parameters = parameters;
        }

        public DataType? GetParameterDataType(Guid parameterId) => parameters.TryGetValue(parameterId, out var dataType) ? dataType : baseContext.GetParameterDataType(parameterId);

        public DataType? GetTraitDataType(Guid traitId) => baseContext.GetTraitDataType(traitId);

        public ITraitSubject? GetTraitSubject(Guid traitId) => baseContext.GetTraitSubject(traitId);
    }

    /// <summary>
    /// The answers given by the analyst, in the pattern's question order.
    /// </summary>
    public IReadOnlyList<IFormulaPatternAnswer> Answers { get; }

    /// <summary>
    /// <c>true</c> when answering the pattern can create named view parameters.
    /// </summary>
    public bool CanCreateParameters { get; }

    /// <summary>
    /// The check being constructed as the application is answered.
    /// </summary>
    public FormulaCheck Check { get; private set; }

    internal IFormulaCheckingContext Context { get; }

    /// <summary>
    /// The view parameters created by answering this pattern.
    /// </summary>
    public IReadOnlyList<ViewParameterDefinition> CreatedParameters { get; private set; }

    /// <summary>
    /// The formula that answering the pattern produces, <c>null</c> until it is complete.
    /// </summary>
    public IFormulaNode? Formula { get; private set; }

    internal IFormulaChecker FormulaChecker { get; }

    /// <summary>
    /// <c>true</c> when every required question has been answered.
    /// </summary>
    public bool IsComplete { get; private set; }

    /// <summary>
    /// <c>true</c> when answering the pattern has produced a valid formula.
    /// </summary>
    public bool IsValid { get; private set; }

    /// <summary>
    /// The name of the check produced by answering the pattern.
    /// </summary>
    public string? Name { get; private set; }

    /// <summary>
    /// Set while the application is being driven by recognition of an existing formula rather than
    /// by the analyst answering questions.
    /// </summary>
    internal bool IsRecognizing { get; set; }

    internal IReadOnlyDictionary<Guid, DataType> Parameters { get; }

    /// <summary>
    /// The pattern being applied.
    /// </summary>
    public FormulaPattern Pattern { get; }

    /// <summary>
    /// The subject entity type used by subject interpretations, if any.
    /// </summary>
    public BuiltInType? Subject { get; }

    static FormulaPatternApplication()
    {
        TypesAbove = new Dictionary<BuiltInType, IReadOnlyList<BuiltInType>>
        {
            [BuiltInType.Person] = [],
            [BuiltInType.WorkItem] = [],
            [BuiltInType.Assignment] = [BuiltInType.Person, BuiltInType.WorkItem],
            [BuiltInType.TimeSlice] = [BuiltInType.Assignment, BuiltInType.Person, BuiltInType.WorkItem],
            [BuiltInType.Trait] = [],
            [BuiltInType.ListValue] = [BuiltInType.Trait]
        };
        TypesBelow = Enum.GetValues<BuiltInType>().ToDictionary(type => type, type => (IReadOnlyList<BuiltInType>)[.. TypesAbove.Where(pair => pair.Value.Contains(type)).Select(pair => pair.Key)]);
    }

    internal FormulaPatternApplication(FormulaPattern pattern, IFormulaCheckingContext context, IReadOnlyDictionary<Guid, DataType> parameters, IFormulaChecker formulaChecker, bool canCreateParameters, BuiltInType? subject)
    {
        Pattern = pattern;
        Subject = subject;
        CanCreateParameters = canCreateParameters;
        Parameters = this.parameters = parameters;
        Context = this.context = new CheckingContext(context, createdParameterDataTypes);
        FormulaChecker = this.formulaChecker = formulaChecker;
        CreatedParameters = createdParameters = [];
        Check = check = new() { Node = pattern.Root };
        Answers = answers = [.. pattern.Holes.Select(hole => new FormulaPatternAnswer(this, hole))];
        Update();
    }

    /// <summary>
    /// The data types of the parameters the answers create, which the formula is checked with.
    /// </summary>
    readonly Dictionary<Guid, DataType> createdParameterDataTypes = [];

    /// <summary>
    /// Whether a trait is about a type the reach allows from the subject (any type, when there is no
    /// subject or the context does not know what the trait is about).
    /// </summary>
    internal bool IsWithinReach(Guid traitId, FormulaPatternTraitReach reach)
    {
        if (reach is FormulaPatternTraitReach.Any || Subject is not { } subject || context.GetTraitSubject(traitId) is not { } traitSubject)
            return true;
        var type = traitSubject is BuiltInTraitSubject { BuiltInType: var builtInType } ? builtInType : BuiltInType.ListValue;
        return reach switch
        {
            FormulaPatternTraitReach.ThisOrAbove => type == subject || TypesAbove[subject].Contains(type),
            FormulaPatternTraitReach.ThisOrBelow => type == subject || TypesBelow[subject].Contains(type),
            _ => TypesBelow[subject].Contains(type)
        };
    }

    /// <summary>
    /// Answers the questions from what recognizing a formula bound to the holes; false when some
    /// binding does not answer its question.
    /// </summary>
    internal bool TryAnswer(IReadOnlyDictionary<Guid, object> bindings)
    {
        IsRecognizing = true;
        try
        {
            foreach (var answer in answers)
            {
                if (!bindings.TryGetValue(answer.Hole.Id, out var bound))
                    continue;
                switch (answer.Hole.Kind, bound)
                {
                    case (FormulaPatternHoleKind.Choice, FormulaPatternOption option):
                        answer.Choose(option);
                        break;
                    case (FormulaPatternHoleKind.Trait, FormulaGuidNode { BuiltInType: BuiltInType.Trait or null, Guid: var traitId }) when answer.CanSetTrait(traitId):
                        answer.SetTrait(traitId);
                        break;
                    case (FormulaPatternHoleKind.Parameter, FormulaFunctionCallNode { Parameters: [FormulaGuidNode { Guid: var parameterId }] }) when parameters.GetValueOrDefault(parameterId) == answer.Hole.DataType:
                        answer.UseParameter(parameterId);
                        break;
                    case (FormulaPatternHoleKind.Value, IFormulaNode value):
                        try
                        {
                            answer.SetValue(value);
                        }
                        catch (ArgumentException)
                        {
                            return false;
                        }
                        break;
                    default:
                        return false;
                }
            }
        }
        finally
        {
            IsRecognizing = false;
        }
        Update();
        return true;
    }

    /// <summary>
    /// Puts the answers in the pattern's holes (recursively, as a chosen option may hold further
    /// holes, whose questions become relevant), and checks what comes of it.
    /// </summary>
    internal void Update()
    {
        if (isUpdating || IsRecognizing)
            return;
        isUpdating = true;
        try
        {
            var answersByHoleId = answers.ToDictionary(answer => answer.Hole.Id);
            var relevant = new HashSet<Guid>();
            var isFilled = true;
            IFormulaNode Fill(IFormulaNode node)
            {
                switch (node)
                {
                    case FormulaGuidNode { BuiltInType: null, Guid: var holeId } when answersByHoleId.TryGetValue(holeId, out var answer):
                        relevant.Add(holeId);
                        if (answer.Fill is { } fill)
                            return Fill(fill);
                        isFilled = false;
                        return FormulaBuilder.Placeholder;
                    case FormulaFunctionCallNode call:
                        return new FormulaFunctionCallNode(call.FormulaFunction, [.. call.Parameters.Select(Fill)]);
                    case FormulaFormulaNode quote:
                        return new FormulaFormulaNode(Fill(quote.Value));
                    default:
                        return node;
                }
            }
            var filled = Fill(Pattern.Root);
            foreach (var answer in answers)
                answer.IsRelevant = relevant.Contains(answer.Hole.Id);
            createdParameterDataTypes.Clear();
            foreach (var answer in answers.Where(answer => answer is { IsRelevant: true, IsParameterCreated: true }))
                createdParameterDataTypes[answer.ParameterId!.Value] = answer.Hole.DataType;
            CreatedParameters = createdParameters = [.. answers.Where(answer => answer is { IsRelevant: true, IsParameterCreated: true }).Select(answer => new ViewParameterDefinition(answer.ParameterId!.Value, answer.ParameterName!, answer.Hole.DataType, answer.ListTraitId))];
            Check = check = formulaChecker.Check(filled, context);
            Formula = formula = isFilled ? filled : null;
            IsComplete = isComplete = isFilled;
            IsValid = isValid = isFilled && check.IsValid;
            Name = name = Pattern.NameFormat is { } nameFormat ? string.Format(System.Globalization.CultureInfo.CurrentCulture, nameFormat, [.. answers.Select(answer => answer.Text)]) : Pattern.Name;
        }
        finally
        {
            isUpdating = false;
        }
        foreach (var propertyName in (string[])[nameof(Check), nameof(CreatedParameters), nameof(Formula), nameof(IsComplete), nameof(IsValid), nameof(Name)])
            OnPropertyChanged(propertyName);
    }
}
