using System.Collections.Immutable;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Actions;

/// <summary>
/// Holds the state of applying one pattern to one target subject: the answers, the checked
/// predicate, and the writes that result.
/// </summary>
public sealed class ActionPatternApplication : PropertyChangeNotifier, IActionPatternApplication
{
    readonly IReadOnlyList<ActionPatternAnswer> answers;
    readonly IFormulaCheckingContext context;
    readonly IFormulaChecker formulaChecker;
    bool isComplete;
    /// <summary>
    /// IsComplete and IsValid are separate flags; a fully answered application can still fail
    /// checking.
    /// </summary>
    bool isValid;
    string? name;
    IFormulaNode? predicate;
    readonly BuiltInType? targetType;
    /// <summary>
    /// The constructor is expected to set this, since the field is not nullable.
    /// </summary>
    IReadOnlyList<ActionWrite> writes;

    public IReadOnlyList<IActionPatternAnswer> Answers => answers;

    internal IFormulaCheckingContext Context => context;

    internal IFormulaChecker FormulaChecker => formulaChecker;

    public bool IsComplete
    {
        get => isComplete;
        private set => SetBackedProperty(ref isComplete, value);
    }

    /// <summary>
    /// A plain property with no change notification, so UI bindings never see it change.
    /// </summary>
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
}
