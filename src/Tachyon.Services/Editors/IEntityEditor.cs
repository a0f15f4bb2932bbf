using System.Collections.ObjectModel;
using Tachyon.Data;
using Tachyon.Services.Views;

namespace Tachyon.Services.Editors;

/// <summary>
/// Defines an entity editor that facilitates the modification of intrinsic and trait field values within a specified scope.
/// </summary>
/// <remarks>This editor supports both creating new entities and modifying existing ones, providing mechanisms to manage their lifecycle. For guidance on creating the correct editor, use an <see cref="IEntityEditorFactory"/>.</remarks>
public interface IEntityEditor : global::System.IDisposable, global::Epiforge.Extensions.Components.IDisposalStatus, global::Epiforge.Extensions.Components.INotifyDisposalOverridden, global::Epiforge.Extensions.Components.INotifyDisposed, global::Epiforge.Extensions.Components.INotifyDisposing, global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging {
    /// <summary>
    /// Identifiers of the entities being edited; in Modifying mode several entities can share one
    /// editor.
    /// </summary>
    IReadOnlyList<Guid> EntityIds { get; }
    /// <summary>
    /// Completes when fields have been loaded; field collections are not complete before it
    /// finishes.
    /// </summary>
    Task Initialization { get; }
    /// <summary>
    /// Fields bound to intrinsic values, as opposed to trait values.
    /// </summary>
    ReadOnlyObservableCollection<IEntityEditorField> IntrinsicFields { get; }
    /// <summary>
    /// True when any field holds an uncommitted change.
    /// </summary>
    bool IsChanged { get; }
    /// <summary>
    /// Gets a value indicating whether all proposed changes have been committed to the data layer through the action system.
    /// </summary>
    bool IsCommitted { get; }
    /// <summary>
    /// True when any field's stored value changed since loading, which can block or override a
    /// commit.
    /// </summary>
    bool IsConflicted { get; }
    /// <summary>
    /// True only when no field reports an invalidity.
    /// </summary>
    bool IsValid { get; }
    /// <summary>
    /// Creating or Modifying; decides whether CommitAsync returns new entity identifiers.
    /// </summary>
    EntityEditorMode Mode { get; }
    /// <summary>
    /// Entity scope the edited entities belong to.
    /// </summary>
    IEntityScope Scope { get; }
    /// <summary>
    /// View entry for the scope, for display.
    /// </summary>
    IViewEntry ScopeEntry { get; }
    /// <summary>
    /// Fields bound to trait values for the scope.
    /// </summary>
    ReadOnlyObservableCollection<IEntityEditorField> TraitFields { get; }
    /// <summary>
    /// Asynchronously commits the current form state and returns the identifiers of any newly created entities.
    /// </summary>
    /// <param name="reason">An optional explanation or description of the submission, typically used for logging or auditing purposes.</param>
    /// <returns>A task that represents the asynchronous operation. The result contains a read-only list of identifiers for
    /// the newly created entities.</returns>
    Task<IReadOnlyList<Guid>> CommitAsync(string? reason = null);
    /// <summary>
    /// Asynchronously starts an editing session for a new choice that is applicable to the specified editor field.
    /// </summary>
    /// <param name="field">The editor field for which a new choice editing session will be started. Cannot be null.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the created editor instance, or
    /// null if editing could not be started.</returns>
    ValueTask<IEntityEditor?> StartCreatingChoiceAsync(IEntityEditorField field);
    /// <summary>
    /// Asynchronously initiates the creation process for a new trait value and returns the corresponding entity editor.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation. The task result contains the entity editor for the newly created trait, or null if creation is not possible.</returns>
    ValueTask<IEntityEditor?> StartCreatingTraitAsync();
}
