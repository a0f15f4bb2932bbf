namespace Tachyon.Services.Editors;

/// <summary>
/// Defines a formula being edited.
/// </summary>
public partial interface IEditorFormula : global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging {
    /// <summary>
    /// Gets the most recent check result for this formula.
    /// </summary>
    global::Tachyon.Services.Formulas.FormulaCheck Check { get; }
    /// <summary>
    /// Gets the formula node that is currently stored in the data layer.
    /// </summary>
    global::Tachyon.Data.IFormulaNode CurrentValue { get; }
    /// <summary>
    /// True when Value differs from CurrentValue.
    /// </summary>
    bool IsChanged { get; }
    /// <summary>
    /// True when the stored formula changed after it was loaded, so the edited Value may overwrite
    /// someone else's change.
    /// </summary>
    bool IsConflicted { get; }
    /// <summary>
    /// When true, an empty formula makes the editor formula invalid.
    /// </summary>
    bool IsRequired { get; }
    /// <summary>
    /// Reflects the most recent Check result together with the required rule.
    /// </summary>
    bool IsValid { get; }
    /// <summary>
    /// Gets or sets the formula node of this <see cref="IEditorFormula"/>.
    /// </summary>
    global::Tachyon.Data.IFormulaNode Value { get; set; }
    /// <summary>
    /// Resets the formula to its most recently committed (or as-loaded) state.
    /// </summary>
    void Reset();
    /// <summary>
    /// Starts building a formula using visible components.
    /// </summary>
    /// <remarks>A <see cref="IFormulaBuilder"/> allows for a formula to be constructed visually.</remarks>
    global::Tachyon.Services.Formulas.IFormulaBuilder StartBuilding();
    /// <summary>
    /// Starts typing a formula in plain text (a <see cref="IFormulaText"/>) instead of using visible components (a <see cref="IFormulaBuilder"/>).
    /// </summary>
    /// <param name="names">Object that specifies how names are derived from identifier tokens in the target formula.</param>
    /// <remarks>The <see cref="IFormulaText"/> instance manages the parsing context internally. The method provides the global environment, local variable definitions, and identifier binding strategy to the attached <see cref="Services.Formulas.IFormulas"/> service.</remarks>
    global::Tachyon.Services.Formulas.IFormulaText StartTyping(global::Tachyon.Services.Formulas.IFormulaTextNames names);
}
