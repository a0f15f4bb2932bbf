using Epiforge.Extensions.Components;
namespace Tachyon.Services.Formulas;

using Tachyon.Data;

/// <summary>
/// A mutable question about a subexpression of the starting formula that becomes a parameter of the proposed pattern.
/// </summary>
public sealed class FormulaPatternDraftQuestion : PropertyChangeNotifier, IFormulaPatternDraftQuestion
{
    readonly FormulaPatternDraft draft;
    bool isAsked;
    string label;
    string question;

    /// <summary>
    /// The scalar data type of the parameter the question becomes.
    /// </summary>
    public DataType DataType { get; }

    /// <summary>
    /// Identifies the hole in the pattern that this question fills.
    /// </summary>
    internal Guid HoleId { get; }

    /// <summary>
    /// <c>true</c> when the analyst cannot unask the question.
    /// </summary>
    public bool IsAlwaysAsked { get; }

    /// <summary>
    /// <c>true</c> to ask the analyst for this parameter's value when checking formulas that match the pattern.
    /// </summary>
    public bool IsAsked { get; set; }

    /// <summary>
    /// How the parameter is applied and interpreted.
    /// </summary>
    public FormulaPatternHoleKind Kind { get; }

    /// <summary>
    /// Set only when the question's original refers into a list trait.
    /// </summary>
    internal Guid? ListTraitId { get; }

    /// <summary>
    /// An optional label for the analyst.
    /// </summary>
    public string? Label { get; set; }

    /// <summary>
    /// The constant or reference the parameter originated from.
    /// </summary>
    public IFormulaNode Original { get; }

    /// <summary>
    /// The name the parameter gets in the proposed pattern.
    /// </summary>
    internal string ParameterName { get; }

    /// <summary>
    /// An optional question posed to the analyst when checking formulas that match the pattern.
    /// </summary>
    public string? Question { get; set; }

    internal FormulaPatternDraftQuestion(FormulaPatternDraft draft, IFormulaNode original, FormulaPatternHoleKind kind, DataType dataType, string? parameterName)
    {
        this.draft = draft;
        Original = original;
        Kind = kind;
        DataType = dataType;
        HoleId = Guid.NewGuid();
        IsAlwaysAsked = kind is FormulaPatternHoleKind.Parameter;
        IsAsked = kind is FormulaPatternHoleKind.Parameter or FormulaPatternHoleKind.Trait;
        ParameterName = parameterName ?? string.Empty;
        label = question = string.Empty;
    }

    /// <summary>
    /// The hole the question becomes; a value's original is its default.
    /// </summary>
    internal FormulaPatternHole ToHole() => new()
    {
        Id = HoleId,
        Kind = Kind,
        Question = Question ?? Label,
        DataType = DataType,
        Options = [],
        DefaultValue = Kind is FormulaPatternHoleKind.Value ? Original : null,
        ParameterName = Kind is FormulaPatternHoleKind.Parameter ? ParameterName : null,
        TraitDataTypes = Kind is FormulaPatternHoleKind.Trait ? [DataType] : [],
        TraitReach = FormulaPatternTraitReach.Any,
        ListTraitId = ListTraitId
    };
}
