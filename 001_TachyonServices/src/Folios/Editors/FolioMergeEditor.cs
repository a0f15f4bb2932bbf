using Autofac;
using Epiforge.Extensions.Components;
using Microsoft.Extensions.Logging;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;

namespace Tachyon.Services.Folios.Editors;

/// <summary>Folio-backed <see cref="IMergeEditor"/> for time slices of one assignment.</summary>
public partial class FolioMergeEditor : SyncDisposable, IMergeEditor
{
    /// <summary>
    /// Set once for the type; it is shared by every merge editor.
    /// </summary>
    static readonly string paragraphBreak;

    static readonly BuiltInEntityScope timeSliceScope;

    bool areTraitValuesChanged;

    Guid assignmentId;

    /// <summary>
    /// Keyed by time slice id; each range is a baseline for judging whether a slice was moved
    /// elsewhere.
    /// </summary>
    Dictionary<Guid, DateTimeOffsetRange> baselineRanges;

    Guid? baselineTimedSliceId;

    readonly IClientSession clientSession;

    readonly IDynamoCore dynamoCore;

    /// <summary>
    /// Guards the commit flags and the conflict state, which may change from outside notifications
    /// while a commit runs.
    /// </summary>
    readonly Lock gate = new();

    bool isCommitted;

    bool isCommitting;

    bool isConflicted;

    /// <summary>
    /// Tracks whether subscriptions are active so they are neither added twice nor left in place
    /// after disposal.
    /// </summary>
    bool isSubscribed;

    bool isTiming;

    readonly ILifetimeScope lifetimeScope;

    IReadOnlyDictionary<Guid, object?>? pendingTraitValues;

    IDynamoPerson? person;

    IReadOnlyDictionary<Guid, object?>? proposedTraitValues;

    DateTimeOffsetRange range;

    Guid survivingTimeSliceId;

    /// <summary>
    /// Trait values of the surviving slice, kept apart from the proposed and pending maps; all
    /// three are keyed by trait Guid.
    /// </summary>
    IReadOnlyDictionary<Guid, object?>? survivorTraitValues;

    /// <summary>
    /// Injected rather than read from the system clock, so a test can control the current time.
    /// </summary>
    readonly TimeProvider timeProvider;

    /// <summary>
    /// Raised by outside changes, separately from local edits in areTraitValuesChanged.
    /// </summary>
    bool traitValuesChangedElsewhere;

    /// <inheritdoc />
    public bool AreTraitValuesChanged { get; private set; }

    /// <inheritdoc />
    public Guid AssignmentId { get; private set; }

    /// <inheritdoc />
    public Task Initialization { get; }

    /// <inheritdoc />
    public bool IsCommitted { get; private set; }

    /// <inheritdoc />
    public bool IsConflicted { get; private set; }

    /// <inheritdoc />
    public bool IsTiming { get; private set; }

    /// <inheritdoc />
    public DateTimeOffsetRange Range { get; private set; }

    /// <inheritdoc />
    public Guid SurvivingTimeSliceId { get; private set; }

    /// <inheritdoc />
    public IReadOnlyList<Guid> TimeSliceIds { get; }
}
