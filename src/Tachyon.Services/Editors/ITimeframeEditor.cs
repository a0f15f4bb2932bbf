/*
 * Declares an editor over one person's time slices within a range, adding slices by subject and
 * range, tracking change, conflict and validity, and committing or resetting them.
 */
using System.Collections.ObjectModel;
using Tachyon.Data;

namespace Tachyon.Services.Editors;

public interface ITimeframeEditor : global::System.IDisposable, global::Epiforge.Extensions.Components.IDisposalStatus, global::Epiforge.Extensions.Components.INotifyDisposalOverridden, global::Epiforge.Extensions.Components.INotifyDisposed, global::Epiforge.Extensions.Components.INotifyDisposing, global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging, global::Tachyon.Services.Editors.ISubjectChoices {
    Task Initialization { get; }
    bool IsChanged { get; }
    bool IsCommitted { get; }
    bool IsConflicted { get; }
    bool IsTiming { get; }
    bool IsValid { get; }
    Guid PersonId { get; }
    DateTimeOffsetRange Range { get; }
    ReadOnlyObservableCollection<ITimeframeEditorTimeSlice> TimeSlices { get; }
    /// <summary>
    /// Takes the same scope-and-id subject pair as a slice's SetSubject, and returns the added
    /// slice for further edits.
    /// </summary>
    ITimeframeEditorTimeSlice AddTimeSlice(IEntityScope subjectScope, Guid subjectId, DateTimeOffsetRange range);
    Task<IReadOnlyList<Guid>> CommitAsync(string? reason = null);
    void Reset();
}
