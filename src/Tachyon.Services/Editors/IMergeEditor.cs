/*
 * Declares an editor over several time slice ids, one assignment id and one range, with state
 * flags, a commit taking an optional reason, and an optional entity editor for trait values.
 */
using Tachyon.Data;

namespace Tachyon.Services.Editors;

public interface IMergeEditor : global::System.IDisposable, global::Epiforge.Extensions.Components.IDisposalStatus, global::Epiforge.Extensions.Components.INotifyDisposalOverridden, global::Epiforge.Extensions.Components.INotifyDisposed, global::Epiforge.Extensions.Components.INotifyDisposing, global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging {
    bool AreTraitValuesChanged { get; }
    Guid AssignmentId { get; }
    Task Initialization { get; }
    bool IsCommitted { get; }
    bool IsConflicted { get; }
    bool IsTiming { get; }
    DateTimeOffsetRange Range { get; }
    Guid SurvivingTimeSliceId { get; }
    IReadOnlyList<Guid> TimeSliceIds { get; }
    /// <summary>
    /// Completes without a result, unlike the id-list commits of the other editors here.
    /// </summary>
    Task CommitAsync(string? reason = null);
    ValueTask<IEntityEditor?> StartEditingTraitValuesAsync();
}
