using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios.Editors;

/// <summary>
/// One formula inside a column; the editor keeps baseline, current and runtime forms side by side
/// to detect changes and conflicts.
/// </summary>
public class FolioViewEditorFormula : PropertyChangeNotifier, IViewEditorFormula
{
    FormulaCheck? check;
    IFormulaNode? currentValue;
    readonly FolioViewEditor editor;
    bool isChanged;
    bool isConflicted;
    bool isValid;
    IFormulaNode? pendingValue;

    internal IFormulaNode? BaselineValue { get; private set; }

    internal IRuntimeFormulaNode? BaselineRuntimeValue { get; private set; }

    public FormulaCheck? Check
    {
        get => check;
        internal set => SetField(ref check, value);
    }

    readonly IViewEditorColumn column;

    public IViewEditorColumn Column => column;

    internal IRuntimeFormulaNode? CurrentRuntimeValue { get; private set; }

    public IFormulaNode? CurrentValue
    {
        get => currentValue;
        private set => SetField(ref currentValue, value);
    }

    public IViewEditor Editor => editor;

    public bool IsChanged
    {
        get => isChanged;
        internal set => SetField(ref isChanged, value);
    }

    public bool IsConflicted
    {
        get => isConflicted;
        internal set => SetField(ref isConflicted, value);
    }

    readonly bool isRequired;

    public bool IsRequired => isRequired;

    public bool IsValid
    {
        get => isValid;
        internal set => SetField(ref isValid, value);
    }

    readonly ViewEditorFormulaRole role;

    public ViewEditorFormulaRole Role => role;

    internal IRuntimeFormulaNode? RuntimeValue { get; private set; }

    public IFormulaNode? Value
    {
        // Reads the pending value, which may differ from CurrentValue while a change is still
        // being applied.
        get => pendingValue;
        // Setting forwards to the editor asynchronously; on failure the exception is observed and
        // formula status and changes are re-evaluated.
        set => editor.SetFormulaValueAsync(this, value).AsTask().ContinueWith(task =>
        {
            editor.TaskManager.ObserveException(task.Exception!);
            editor.ObserveFormulaStatus(editor.statusManager!);
            editor.ObserveChanges();
        }, TaskContinuationOptions.ExecuteSynchronously | TaskContinuationOptions.OnlyOnFaulted);
    }
}
