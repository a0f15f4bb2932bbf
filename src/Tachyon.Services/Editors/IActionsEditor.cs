namespace Tachyon.Services.Editors;

/// <summary>
/// Provides operations for editing actions, including creating, deleting, and managing actions and their patterns.
/// </summary>
public partial interface IActionsEditor : global::System.IDisposable, global::Epiforge.Extensions.Components.IDisposalStatus, global::Epiforge.Extensions.Components.INotifyDisposalOverridden, global::Epiforge.Extensions.Components.INotifyDisposed, global::Epiforge.Extensions.Components.INotifyDisposing, global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging {
    /// <summary>
    /// Live collection of the actions being edited; it raises change notifications as actions are
    /// created or removed.
    /// </summary>
    System.Collections.ObjectModel.ReadOnlyObservableCollection<global::Tachyon.Services.Editors.IActionsEditorAction> Actions { get; }
    /// <summary>
    /// Completes when the editor has loaded its actions; other members should be used only after it
    /// finishes.
    /// </summary>
    System.Threading.Tasks.Task Initialization { get; }
    /// <summary>
    /// True when any action in the editor carries a change that has not yet been committed.
    /// </summary>
    bool IsChanged { get; }
    /// <summary>
    /// Gets a value indicating whether all proposed changes have been committed to the data layer through the action system.
    /// </summary>
    bool IsCommitted { get; }
    /// <summary>
    /// True when stored data has changed under an edited action since it was loaded, so a commit
    /// may not apply cleanly.
    /// </summary>
    bool IsConflicted { get; }
    /// <summary>
    /// True only when every edited action passes validation; check it before calling CommitAsync.
    /// </summary>
    bool IsValid { get; }
    /// <summary>
    /// Commits pending action changes through the action system; the result reports whether the
    /// commit succeeded.
    /// </summary>
    System.Threading.Tasks.Task<bool> CommitAsync();
    /// <summary>
    /// Creates a new action editor entity with the specified name, scope, and target.
    /// </summary>
    /// <param name="name">The name to assign to the action.</param>
    /// <param name="scope">The entity scope to associate with the action.</param>
    /// <param name="target">The target entity for the action.</param>
    global::Tachyon.Services.Editors.IActionsEditorAction CreateAction(string name, global::Tachyon.Data.IEntityScope scope, global::Tachyon.Data.ActionTarget target);
    /// <summary>
    /// Creates a new action from the specified action pattern application.
    /// </summary>
    /// <param name="application">The action pattern application to use when creating the action.</param>
    global::Tachyon.Services.Editors.IActionsEditorAction CreateAction(global::Tachyon.Services.Actions.IActionPatternApplication application);
    /// <summary>
    /// Creates an editor formula for the specified entity scope.
    /// </summary>
    /// <param name="scope">The entity scope for which to create the target formula. Determines the context and permissions for the
    /// formula.</param>
    global::Tachyon.Services.Editors.IEditorFormula CreateTargetFormula(global::Tachyon.Data.IEntityScope scope);
    /// <summary>
    /// Retrieves the list of action patterns that match the specified entity scope and target category.
    /// </summary>
    /// <param name="scope">The entity scope used to filter the action patterns. Determines the contextual environment for pattern retrieval.</param>
    /// <param name="target">The category of the target entity for which to retrieve action patterns.</param>
    IReadOnlyList<global::Tachyon.Data.ActionPattern> GetPatterns(global::Tachyon.Data.IEntityScope scope, global::Tachyon.Data.ActionTarget target);
    /// <summary>
    /// Begins the process of applying the specified action pattern to the given entity scope and target.
    /// </summary>
    /// <param name="pattern">The action pattern to apply. Specifies the set of actions to execute on the target.</param>
    /// <param name="scope">The entity scope within which the action will be applied.</param>
    /// <param name="target">The target entity or entities on which to apply the action pattern.</param>
    global::Tachyon.Services.Actions.IActionPatternApplication StartApplyingPattern(global::Tachyon.Data.ActionPattern pattern, global::Tachyon.Data.IEntityScope scope, global::Tachyon.Data.ActionTarget target);
    /// <summary>
    /// Begins the process of drafting a pattern for the specified editing action.
    /// </summary>
    /// <param name="action">The editing action for which to start drafting the pattern. Must not be null.</param>
    global::Tachyon.Services.Actions.IActionPatternDraft StartDraftingPattern(global::Tachyon.Services.Editors.IActionsEditorAction action);
}
