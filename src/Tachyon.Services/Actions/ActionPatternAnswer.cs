using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Actions;

/// <summary>
/// One answer within an action pattern application. Every setter goes through SetBackedProperty, so
/// listeners see each change.
/// </summary>
public sealed class ActionPatternAnswer : PropertyChangeNotifier, IActionPatternAnswer
{
    readonly ActionPatternApplication application;
    readonly FormulaPatternHole hole;

    internal ActionPatternAnswer(ActionPatternApplication application, FormulaPatternHole hole)
    {
        this.application = application;
        this.hole = hole;
        DataType = hole.DataType;
        ListTraitId = hole.ListTraitId;
    }

    /// <summary>
    /// The hole the answer fills.
    /// </summary>
    internal FormulaPatternHole Hole => hole;

    /// <summary>
    /// What the answer puts in its hole: the answer, or else the hole's default.
    /// </summary>
    internal IFormulaNode? Fill => IsAnswered ? Value : hole.DefaultValue;

    /// <summary>
    /// A trait fits when the context knows it, it is of one of the hole's data types (if the hole
    /// names any), and (where the context knows) it is about the target subject.
    /// </summary>
    public bool CanSetTrait(Guid traitId) =>
        hole.Kind is FormulaPatternHoleKind.Trait
        && application.Context.GetTraitDataType(traitId) is { } dataType
        && (hole.TraitDataTypes is not { Count: > 0 } traitDataTypes || traitDataTypes.Contains(dataType))
        && (application.Context.GetTraitSubject(traitId) is not { } subject || application.TargetSubject is null || subject.Equals(application.TargetSubject));

    public void Clear() => Answer(null, null, null);

    public void SetTrait(Guid traitId, string? traitName = null)
    {
        if (!CanSetTrait(traitId))
            throw new ArgumentException("The trait does not fit the question.", nameof(traitId));
        Answer(new FormulaGuidNode(BuiltInType.Trait, traitId), traitId, traitName);
    }

    /// <summary>
    /// Sets the value, which must be one a trait of the answer's data type can take.
    /// </summary>
    public void SetValue(IFormulaNode value)
    {
        if (hole.Kind is not FormulaPatternHoleKind.Value || !ActionRules.CanWrite(hole.DataType, application.FormulaChecker.Check(value, application.Context)))
            throw new ArgumentException($"The value does not give {hole.DataType}.", nameof(value));
        Answer(value, null, null);
    }

    void Answer(IFormulaNode? fill, Guid? traitId, string? traitName)
    {
        Value = fill;
        TraitId = traitId;
        TraitName = traitName;
        IsAnswered = fill is not null;
        application.Update();
    }

    public IActionPatternApplication Application => application;

    public DataType? DataType
    {
        get;
        // Set from inside the assembly only; outside callers can read the expected type but not
        // change it.
        internal set => SetBackedProperty(ref field, value);
    }

    public bool IsAnswered
    {
        get;
        // Private setters keep IsAnswered, TraitId, TraitName and Value under this class's
        // control, so they stay consistent with each other.
        private set => SetBackedProperty(ref field, value);
    }

    public Guid? ListTraitId
    {
        get;
        internal set => SetBackedProperty(ref field, value);
    }

    public Guid? TraitId
    {
        get;
        private set => SetBackedProperty(ref field, value);
    }

    public string? TraitName
    {
        get;
        private set => SetBackedProperty(ref field, value);
    }

    public IFormulaNode? Value
    {
        get;
        private set => SetBackedProperty(ref field, value);
    }
}
