namespace Tachyon.Services.Editors;

/// <summary>
/// Defines an individual status being edited.
/// </summary>
public partial interface IStatusesEditorStatus : global::System.IDisposable, global::Epiforge.Extensions.Components.IDisposalStatus, global::Epiforge.Extensions.Components.INotifyDisposalOverridden, global::Epiforge.Extensions.Components.INotifyDisposed, global::Epiforge.Extensions.Components.INotifyDisposing, global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging {
    /// <summary>
    /// Alerting default as stored; null when nothing is stored yet, such as for a newly created
    /// status.
    /// </summary>
    bool? CurrentIsAlertingByDefault { get; }
    /// <summary>
    /// Name as stored, for comparison with the edited Name.
    /// </summary>
    string CurrentName { get; }
    /// <summary>
    /// <see cref="IStatusesEditor"/> for this status.
    /// </summary>
    global::Tachyon.Services.Editors.IStatusesEditor Editor { get; }
    /// <summary>
    /// Formula that defines the status.
    /// </summary>
    global::Tachyon.Services.Editors.IEditorFormula Formula { get; }
    /// <summary>
    /// Identifier of the status.
    /// </summary>
    System.Guid Id { get; }
    /// <summary>
    /// Editable alerting default, compared against CurrentIsAlertingByDefault.
    /// </summary>
    bool IsAlertingByDefault { get; set; }
    /// <summary>
    /// True when any editable part differs from storage.
    /// </summary>
    bool IsChanged { get; }
    /// <summary>
    /// True when the stored status changed since loading.
    /// </summary>
    bool IsConflicted { get; }
    /// <summary>
    /// True for a status created in this session and not yet stored.
    /// </summary>
    bool IsCreated { get; }
    /// <summary>
    /// True once Delete has been called within the editor.
    /// </summary>
    bool IsDeleted { get; }
    /// <summary>
    /// True when the stored status was removed elsewhere during editing.
    /// </summary>
    bool IsDeletedElsewhere { get; }
    /// <summary>
    /// Combined validity of the name and both formulas.
    /// </summary>
    bool IsValid { get; }
    /// <summary>
    /// Editable name; differs from CurrentName until commit or reset.
    /// </summary>
    string Name { get; set; }
    /// <summary>
    /// Formula governing when the status is visible.
    /// </summary>
    global::Tachyon.Services.Editors.IEditorFormula Visibility { get; }
    /// <summary>
    /// Replaces all editable properties of this status with the contents of a formula pattern application.
    /// </summary>
    /// <param name="application">The formula pattern application whose recognized form is to be applied.</param>
    void Apply(global::Tachyon.Services.Formulas.IFormulaPatternApplication application);
    /// <summary>
    /// Deletes the status.
    /// </summary>
    void Delete();
    /// <summary>
    /// Creates an <see cref="IFormulaPatternApplication"/> from the current contents of this <see cref="IStatusesEditorStatus"/>.
    /// </summary>
    /// <remarks>The <see cref="IFormulaPatternApplication"/> manages the checking context internally. The method invokes the associated <see cref="IFormulaPatterns"/> service when <see cref="Formula"/>, <see cref="IsAlertingByDefault"/>, and <see cref="Visibility"/> properties have been set.</remarks>
    global::Tachyon.Services.Formulas.IFormulaPatternApplication Recognize();
    /// <summary>
    /// Resets the status to its most recently committed (or as-loaded) state.
    /// </summary>
    void Reset();
}
