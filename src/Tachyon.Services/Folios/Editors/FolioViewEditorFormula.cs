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
            editor.ObserveFormulaStatus(editor.statusGate!);
            editor.ObserveChanges();
        }, TaskContinuationOptions.ExecuteSynchronously | TaskContinuationOptions.OnlyOnFaulted);
    }

    /// <summary>
    /// A column's display formula: bound to the view's, or to be created.
    /// </summary>
    internal FolioViewEditorFormula(FolioViewEditor editor, IFormulaNode display, bool isBound)
    {
        this.editor = editor;
        role = ViewEditorFormulaRole.Display;
        isRequired = true;
        pendingValue = display;
        if (isBound)
            BaselineValue = currentValue = display;
    }

    /// <summary>
    /// The view's predicate or visibility.
    /// </summary>
    internal FolioViewEditorFormula(FolioViewEditor editor, ViewEditorFormulaRole role)
    {
        this.editor = editor;
        this.role = role;
        isRequired = role is ViewEditorFormulaRole.Predicate;
    }

    /// <summary>
    /// Sets the value as loaded, which is also the value stored and the value edited.
    /// </summary>
    internal void InitializeBaseline(IFormulaNode value, IRuntimeFormulaNode? runtimeValue)
    {
        BaselineValue = CurrentValue = pendingValue = value;
        BaselineRuntimeValue = CurrentRuntimeValue = RuntimeValue = runtimeValue;
    }

    internal void SetPendingValue(IFormulaNode? value) => SetField(ref pendingValue, value, nameof(Value));

    /// <summary>
    /// Takes the value as stored now; a value other than the one loaded is a conflict.
    /// </summary>
    internal void SetCurrent(IFormulaNode? value)
    {
        CurrentValue = value;
        IsConflicted = !FormulaNodeEqualityComparer.Instance.Equals(value, BaselineValue);
    }

    /// <summary>
    /// Checks the value, and works out whether it is changed and valid.
    /// </summary>
    internal void Update(IFormulaCheckingContext context)
    {
        Check = pendingValue is null ? null : editor.CheckFormula(pendingValue, context);
        // A stored view with no predicate (a built-in view) shows every entry, and may stay so.
        IsValid = pendingValue is null ? !isRequired || role is ViewEditorFormulaRole.Predicate && editor.Mode is ViewEditorMode.Modifying && BaselineValue is null : Check!.IsValid;
        IsChanged = !FormulaNodeEqualityComparer.Instance.Equals(pendingValue, BaselineValue);
    }

    public void Apply(IFormulaPatternApplication application) => Value = application.Formula;

    public IFormulaPatternApplication? Recognize() => editor.Recognize(pendingValue);

    public void Reset() => Value = CurrentValue ?? BaselineValue;

    /// <summary>
    /// The predicate and the visibility are true or false; a column may show any value.
    /// </summary>
    Type? ResultType => role is ViewEditorFormulaRole.Display ? null : typeof(bool);

    public IFormulaBuilder StartBuilding() => editor.StartBuilding(pendingValue, isRequired, ResultType);

    public IFormulaText StartTyping(IFormulaTextNames names) => editor.StartTyping(names, isRequired, ResultType);
}
