/*
 * Holds one formula's loaded value (the baseline), its value as stored now (current) and its
 * edited value (pending), together with the check and status flags that the owning editor
 * computes. Setting Value calls back into the editor, which recomputes all status.
 * InitializeBaseline must run before the editor's first status pass. SetCurrent records whether
 * the store has moved away from the baseline.
 */
using Autofac;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios.Editors;

/// <summary>
/// A formula value of a <see cref="FolioTimingFormulasEditor"/>.
/// </summary>
public partial class FolioTimingFormulasEditorValue : PropertyChangeNotifier, IEditorFormula
{
    /// <summary>
    /// Starts as a placeholder check whose node is null. It is replaced the first time a non-null
    /// value is checked.
    /// </summary>
    private FormulaCheck check;
    private IFormulaNode? currentValue;
    readonly FolioTimingFormulasEditor editor;
    private bool isChanged;
    private bool isConflicted;
    private bool isValid;
    /// <summary>
    /// Backs Value. An assignment that changes it triggers an editor update.
    /// </summary>
    private IFormulaNode? pendingValue;

    internal IFormulaNode? BaselineValue { get; private set; }

    internal IRuntimeFormulaNode? BaselineRuntimeValue { get; private set; }

    /// <inheritdoc/>
    public FormulaCheck Check { get => check; internal set => SetBackedProperty(ref check, in value); }

    internal IRuntimeFormulaNode? CurrentRuntimeValue { get; private set; }

    /// <inheritdoc/>
    public IFormulaNode? CurrentValue { get => currentValue; private set => SetBackedProperty(ref currentValue, in value); }

    /// <inheritdoc/>
    public bool IsChanged { get => isChanged; internal set => SetBackedProperty(ref isChanged, in value); }

    /// <inheritdoc/>
    public bool IsConflicted { get => isConflicted; internal set => SetBackedProperty(ref isConflicted, in value); }

    /// <inheritdoc/>
    public bool IsRequired { get; private set; }

    /// <inheritdoc/>
    public bool IsValid { get => isValid; internal set => SetBackedProperty(ref isValid, in value); }

    /// <summary>
    /// Runtime form of the loaded formula, set together with the baseline.
    /// </summary>
    internal IRuntimeFormulaNode? RuntimeValue { get; private set; }

    /// <inheritdoc/>
    public IFormulaNode? Value { get => pendingValue; set { if (SetBackedProperty(ref pendingValue, in value)) editor.Update(); } }

    internal FolioTimingFormulasEditorValue(FolioTimingFormulasEditor editor)
    {
        this.editor = editor;
        // Null-forgiving placeholder, so Check is never null before the first real check.
        check = new() { Node = null! };
    }

    /// <summary>
    /// Sets the value as loaded, which is also the value stored and the value edited.
    /// </summary>
    internal void InitializeBaseline(IFormulaNode? formula, IRuntimeFormulaNode? runtimeFormula, bool isRequired)
    {
        // All three values start equal, so the value is neither changed nor conflicted until it is
        // edited or refreshed.
        BaselineValue = CurrentValue = pendingValue = formula;
        BaselineRuntimeValue = CurrentRuntimeValue = RuntimeValue = runtimeFormula;
        // Required values count as invalid when empty.
        IsRequired = isRequired;
    }

    /// <summary>
    /// Takes the value as stored now; a value other than the one loaded is a conflict.
    /// </summary>
    internal void SetCurrent(IFormulaNode formula)
    {
        // Compared structurally with the baseline, so an equal formula that was built separately
        // in the store raises no conflict.
        CurrentValue = formula;
        IsConflicted = !FormulaNodeEqualityComparer.Instance.Equals(formula, BaselineValue);
    }

    /// <inheritdoc/>
    public void Reset() => Value = CurrentValue ?? BaselineValue;

    /// <inheritdoc/>
    public IFormulaBuilder StartBuilding() => editor.StartBuilding(Value, IsRequired);

    /// <inheritdoc/>
    public IFormulaText StartTyping(IFormulaTextNames names) => editor.StartTyping(names, IsRequired);
}
