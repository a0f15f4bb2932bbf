namespace Tachyon.Services.Editors;

/// <summary>
/// Defines an individual action being edited.
/// </summary>
public partial interface IActionsEditorAction : global::System.IDisposable, global::Epiforge.Extensions.Components.IDisposalStatus, global::Epiforge.Extensions.Components.INotifyDisposalOverridden, global::Epiforge.Extensions.Components.INotifyDisposed, global::Epiforge.Extensions.Components.INotifyDisposing, global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging {
    /// <summary>
    /// Name as currently stored in the data layer, for comparison with the edited Name.
    /// </summary>
    string CurrentName { get; }
    /// <summary>
    /// <see cref="IActionsEditor"/> for this action.
    /// </summary>
    global::Tachyon.Services.Editors.IActionsEditor Editor { get; }
    /// <summary>
    /// Identifier of the action, stable for the lifetime of this editor entry.
    /// </summary>
    System.Guid Id { get; }
    /// <summary>
    /// True when any editable part of this action differs from its stored state.
    /// </summary>
    bool IsChanged { get; }
    /// <summary>
    /// True when the stored action has changed since it was loaded into the editor.
    /// </summary>
    bool IsConflicted { get; }
    /// <summary>
    /// True for an action created in this editor session and not yet stored.
    /// </summary>
    bool IsCreated { get; }
    /// <summary>
    /// True once Delete has been called on this action within the editor.
    /// </summary>
    bool IsDeleted { get; }
    /// <summary>
    /// True when the stored action was removed outside this editor while it was being edited.
    /// </summary>
    bool IsDeletedElsewhere { get; }
    /// <summary>
    /// Combined validity of the action's name, formulas and writes.
    /// </summary>
    bool IsValid { get; }
    /// <summary>
    /// Editable name; differs from CurrentName until the change is committed or reset.
    /// </summary>
    string Name { get; set; }
    /// <inheritdoc cref="global::Tachyon.Data.Action.Predicate"/>
    global::Tachyon.Services.Editors.IEditorFormula Predicate { get; }
    /// <summary>
    /// Entity scope the action applies to, fixed when the action is created.
    /// </summary>
    global::Tachyon.Data.IEntityScope Scope { get; }
    /// <summary>
    /// Formula selecting the targets of the action within its scope.
    /// </summary>
    global::Tachyon.Services.Editors.IEditorFormula TargetFormula { get; }
    /// <summary>
    /// Kind of target; it governs whether TargetSubject is set.
    /// </summary>
    global::Tachyon.Data.ActionTargetKind TargetKind { get; }
    /// <summary>
    /// When <see cref="TargetKind"/> is <see cref="ActionTargetKind.TraitValue"/>, <see cref="ActionTargetKind.TemporalTraitValue"/>, or <see cref="ActionTargetKind.ListValueTraitValue"/>, the subject whose trait/value is being targeted. Otherwise <see langword="null"/>.
    /// </summary>
    global::Tachyon.Data.ITraitSubject TargetSubject { get; }
    /// <summary>
    /// Collection of trait values (<see cref="IActionsEditorWrite"/>) known to this action.
    /// </summary>
    System.Collections.ObjectModel.ReadOnlyObservableCollection<global::Tachyon.Services.Editors.IActionsEditorWrite> Writes { get; }
    /// <summary>
    /// Replaces all editable properties of this action with the contents of an action pattern application.
    /// </summary>
    /// <param name="application">The action pattern application whose recognized form is to be applied.</param>
    void Apply(global::Tachyon.Services.Actions.IActionPatternApplication application);
    /// <summary>
    /// Tells whether a write for the given trait may be added, so CreateWrite is not called for a
    /// trait that cannot take one.
    /// </summary>
    bool CanCreateWrite(System.Guid traitId);
    /// <summary>
    /// Creates a new action write (<see cref="IActionsEditorWrite"/>) for the specified trait.
    /// </summary>
    /// <param name="traitId">The unique identifier of the trait for which to create the action write.</param>
    /// <param name="value">The formula node representing the value of the action write.</param>
    /// <returns>An <see cref="IActionsEditorWrite"/> instance representing the newly created action write for the specified trait.</returns>
    global::Tachyon.Services.Editors.IActionsEditorWrite CreateWrite(System.Guid traitId, global::Tachyon.Data.IFormulaNode value);
    /// <summary>
    /// Deletes the action.
    /// </summary>
    void Delete();
    /// <summary>
    /// Creates an <see cref="IActionPatternApplication"/> from the current contents of this <see cref="IActionsEditorAction"/>.
    /// </summary>
    /// <remarks>The <see cref="IActionPatternApplication"/> manages the interpretation context internally. The method provides the current values of <see cref="Predicate"/>, <see cref="Scope"/>, <see cref="TargetKind"/>, <see cref="TargetSubject"/>, and <see cref="Writes"/> to the associated <see cref="IActionPatterns"/> service.</remarks>
    global::Tachyon.Services.Actions.IActionPatternApplication Recognize();
    /// <summary>
    /// Resets the action to its most recently committed (or as-loaded) state.
    /// </summary>
    void Reset();
}
