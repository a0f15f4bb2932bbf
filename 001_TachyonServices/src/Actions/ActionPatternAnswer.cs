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
