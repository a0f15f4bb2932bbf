/*
 * Declares one editable time slice of an ITimeframeEditor, whose range and subject change through
 * setter methods rather than property setters, with flags for change, conflict, creation and
 * deletion elsewhere.
 */
using Tachyon.Data;

namespace Tachyon.Services.Editors;

/// <summary>
/// Represents an editable time slice within a timeframe, providing properties and methods to manage its state, timing, and associated subject.
/// </summary>
public interface ITimeframeEditorTimeSlice : global::System.IDisposable, global::Epiforge.Extensions.Components.IDisposalStatus, global::Epiforge.Extensions.Components.INotifyDisposalOverridden, global::Epiforge.Extensions.Components.INotifyDisposed, global::Epiforge.Extensions.Components.INotifyDisposing, global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging {
    bool AreTraitValuesChanged { get; }
    Guid? CurrentAssignmentId { get; }
    /// <summary>
    /// Nullable, unlike Range, so code reading it must handle null.
    /// </summary>
    DateTimeOffsetRange? CurrentRange { get; }
    ITimeframeEditor Editor { get; }
    Guid Id { get; }
    bool IsChanged { get; }
    bool IsConflicted { get; }
    bool IsCreated { get; }
    bool IsDeletedElsewhere { get; }
    DateTimeOffsetRange Range { get; }
    Guid SubjectId { get; }
    IEntityScope SubjectScope { get; }
    void Remove();
    /// <summary>
    /// SetStart and SetEnd each move one endpoint; SetRange replaces both in one call.
    /// </summary>
    void SetEnd(DateTimeOffset end);
    void SetRange(DateTimeOffsetRange range);
    void SetStart(DateTimeOffset start);
    void SetSubject(IEntityScope subjectScope, Guid subjectId);
    /// <summary>
    /// The result may be null, so callers must check it.
    /// </summary>
    ValueTask<IEntityEditor?> StartEditingTraitValuesAsync();
}
