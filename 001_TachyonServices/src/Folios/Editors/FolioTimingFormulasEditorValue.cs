using Epiforge.Extensions.Components;

namespace Tachyon.Services.Folios.Editors;

/// <summary>
/// A formula value of a <see cref="FolioTimingFormulasEditor"/>.
/// </summary>
public partial class FolioTimingFormulasEditorValue : PropertyChangeNotifier, IEditorFormula
{
    private FormulaCheck check;
    private IFormulaNode? currentValue;
    readonly FolioTimingFormulasEditor editor;
    private bool isChanged;
    private bool isConflicted;
    private bool isValid;
    /// <summary>
    /// The value being edited; CurrentValue tracks the folio and is set only by the editor.
    /// </summary>
    private IFormulaNode? pendingValue;

    /// <summary>
    /// The load-time value, compared with CurrentValue to detect edits made elsewhere after
    /// loading.
    /// </summary>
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
    public bool IsRequired { get; }

    /// <inheritdoc/>
    public bool IsValid { get => isValid; internal set => SetBackedProperty(ref isValid, in value); }

    /// <summary>
    /// The runtime form of the pending value, which may be absent while that value is invalid.
    /// </summary>
    internal IRuntimeFormulaNode? RuntimeValue { get; private set; }

    /// <inheritdoc/>
    public IFormulaNode? Value { get => pendingValue; set => SetBackedProperty(ref pendingValue, in value); }
}
