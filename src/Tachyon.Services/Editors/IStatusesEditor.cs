namespace Tachyon.Services.Editors;

/// <summary>
/// Provides operations for editing formula statuses, including creating, deleting, and managing formulas and their patterns.
/// </summary>
public partial interface IStatusesEditor : global::System.IDisposable, global::Epiforge.Extensions.Components.IDisposalStatus, global::Epiforge.Extensions.Components.INotifyDisposalOverridden, global::Epiforge.Extensions.Components.INotifyDisposed, global::Epiforge.Extensions.Components.INotifyDisposing, global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging {
    /// <summary>
    /// Completes when statuses and patterns have been loaded.
    /// </summary>
    System.Threading.Tasks.Task Initialization { get; }
    /// <summary>
    /// True when any status has uncommitted changes.
    /// </summary>
    bool IsChanged { get; }
    /// <summary>
    /// Gets a value indicating whether all proposed changes have been committed to the data layer through the formula system.
    /// </summary>
    bool IsCommitted { get; }
    /// <summary>
    /// True when any status changed in storage after it was loaded.
    /// </summary>
    bool IsConflicted { get; }
    /// <summary>
    /// True only when every status is valid; check it before CommitAsync.
    /// </summary>
    bool IsValid { get; }
    /// <summary>
    /// Formula patterns available for creating or recognizing statuses.
    /// </summary>
    IReadOnlyList<global::Tachyon.Data.FormulaPattern> Patterns { get; }
    /// <summary>
    /// Live collection of the statuses being edited.
    /// </summary>
    System.Collections.ObjectModel.ReadOnlyObservableCollection<global::Tachyon.Services.Editors.IStatusesEditorStatus> Statuses { get; }
    /// <summary>
    /// Asynchronously commits the current submission to the target system.
    /// </summary>
    /// <remarks>The operation may fail if there are conflicts with existing data or if platform psecific validation fails. Carefully inspect <see cref="IStatusesEditorStatus.IsConflicted"/> and <see cref="IStatusesEditorStatus.IsValid"/> on status editors prior to commit.</remarks>
    /// <returns>A task that represents the asynchronous commit operation. The task result is <see langword="true"/> if all statuses in <see cref="Statuses"/> were successfully committed.</returns>
    System.Threading.Tasks.Task<bool> CommitAsync();
    /// <summary>
    /// Creates a new status with the specified name and formula.
    /// </summary>
    /// <param name="name">The name to assign to the newly created status.</param>
    /// <param name="formula">The formula node tree that defines the logic or structure of the created status.</param>
    global::Tachyon.Services.Editors.IStatusesEditorStatus CreateStatus(string name, global::Tachyon.Data.IFormulaNode formula);
    /// <summary>
    /// Creates a new status editor from the specified formula pattern application.
    /// </summary>
    /// <param name="application">The formula pattern application to use when creating the status. Contains the details required to initialize the new status.</param>
    global::Tachyon.Services.Editors.IStatusesEditorStatus CreateStatus(global::Tachyon.Services.Formulas.IFormulaPatternApplication application);
    /// <summary>
    /// Starts the process of applying the specified formula pattern and returns an object representing the application
    /// operation.
    /// </summary>
    /// <param name="pattern">The formula pattern to apply. Specifies the logic or structure to be used in the application.</param>
    global::Tachyon.Services.Formulas.IFormulaPatternApplication StartApplyingPattern(global::Tachyon.Data.FormulaPattern pattern);
    /// <summary>
    /// Initiates the drafting process for a pattern based on the specified status.
    /// </summary>
    /// <param name="status">The status object that determines the context or state for which the pattern drafting should begin.</param>
    global::Tachyon.Services.Formulas.IFormulaPatternDraft StartDraftingPattern(global::Tachyon.Services.Editors.IStatusesEditorStatus status);
}
