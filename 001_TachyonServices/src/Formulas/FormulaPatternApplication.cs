using Epiforge.Extensions.Components;
namespace Tachyon.Services.Formulas;

using System.Collections.Immutable;
using System.Linq.Expressions;
using Optimizely;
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
}
