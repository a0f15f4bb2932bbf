using Tachyon.Data;

namespace Tachyon.Services.Editors;

/// <summary>
/// Provides functionality for identifying and filling gaps in a collection based on subject scope and identifier.
/// </summary>
/// <remarks>IGapFiller inherits from <see cref="ISubjectChoices"/>. This allows for display or user selection of entry subject to associate with any generated gaps.</remarks>
public interface IGapFiller : global::System.IDisposable, global::Epiforge.Extensions.Components.IDisposalStatus, global::Epiforge.Extensions.Components.INotifyDisposalOverridden, global::Epiforge.Extensions.Components.INotifyDisposed, global::Epiforge.Extensions.Components.INotifyDisposing, global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging, global::Tachyon.Services.Editors.ISubjectChoices {
    /// <summary>
    /// True when trait values for the gaps have been edited but not committed.
    /// </summary>
    bool AreTraitValuesChanged { get; }
    /// <summary>
    /// Gaps detected for the person, which the filler proposes to cover with time slices.
    /// </summary>
    IReadOnlyList<DetectedGap> Gaps { get; }
    /// <summary>
    /// Completes when gaps and subject choices have been loaded.
    /// </summary>
    Task Initialization { get; }
    /// <summary>
    /// Gets a value indicating whether all proposed time slices have been committed to the data layer.
    /// </summary>
    bool IsCommitted { get; }
    /// <summary>
    /// The person whose timeline is examined for gaps.
    /// </summary>
    Guid PersonId { get; }
    /// <summary>
    /// Subject chosen for the new time slices; null until SetSubject is called.
    /// </summary>
    Guid? SubjectId { get; }
    /// <summary>
    /// Scope of the chosen subject; set together with SubjectId.
    /// </summary>
    IEntityScope? SubjectScope { get; }
    /// <summary>
    /// Asynchronously commits all proposed time slices to the data layer.
    /// </summary>
    /// <param name="reason">The reason for committing the changes. Can be null if no specific reason is provided.</param>
    /// <returns>A task that represents the asynchronous commit operation. The task result contains a read-only list of GUIDs
    /// identifying the committed entities.</returns>
    Task<IReadOnlyList<Guid>> CommitAsync(string? reason = null);
    /// <summary>
    /// Sets the subject to be applied to calculated values.
    /// </summary>
    /// <param name="subjectScope">The scope or context in which the subject is defined. This parameter specifies the entity scope, such as
    /// assignment, work item, or gap, to which the subject belongs.</param>
    /// <param name="subjectId">The unique identifier of the subject to be set. The GUID must correspond to an existing subject within the
    /// specified scope.</param>
    void SetSubject(IEntityScope subjectScope, Guid subjectId);
    /// <summary>
    /// Asynchronously starts an editing session for trait values.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation. The task result contains the entity editor for modifying trait
    /// values, or null if editing cannot be started.</returns>
    ValueTask<IEntityEditor?> StartEditingTraitValuesAsync();
}
