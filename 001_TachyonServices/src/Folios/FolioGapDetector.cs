using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;

namespace Tachyon.Services.Folios;

/// <summary>
/// A gap detector that follows a folio editor's client session, plus its gap filling.
/// </summary>
public class FolioGapDetector : SyncDisposable, IGapDetector {
    /// <summary>
    /// The built-in scopes are created once and shared, so instances compare against the same scope
    /// objects.
    /// </summary>
    private static readonly BuiltInEntityScope assignmentScope = new(BuiltInEntityScopeKind.Assignment);
    /// <summary>
    /// Fourteen days is the span of the horizon used for gap search when none is set.
    /// </summary>
    private const int defaultDays = 14;
    /// <summary>
    /// Gaps shorter than one minute are not reported unless MinimumLength is changed.
    /// </summary>
    private static readonly TimeSpan defaultMinimumLength = TimeSpan.FromMinutes(1);
    private readonly IClientSession clientSession;
    private int days;
    private readonly IDynamoCore dynamoCore;
    private readonly ObservableRangeCollection<DetectedGap> gaps;
    /// <summary>
    /// Guards the cached gaps, time slices and horizon, which the refresh timer and client session
    /// updates can change on different threads.
    /// </summary>
    private readonly Lock gate = new();
    private DateTimeOffsetRange horizon;
    private bool isFollowing;
    private bool isPersonDeleted;
    private IReadOnlyList<DetectedGap> latestGaps;
    private readonly ILifetimeScope lifetimeScope;
    private TimeSpan minimumLength;
    private readonly Guid personId;
    private IDynamoPerson person;
    private ITimer refreshTimer;
    /// <summary>
    /// The horizon moves with the clock, so gaps are recomputed every 30 seconds even when no data
    /// changes.
    /// </summary>
    private static readonly TimeSpan refreshInterval = TimeSpan.FromSeconds(30);
    private WorkSchedule schedule;
    private readonly SynchronizationContext synchronizationContext;
    private readonly TimeProvider timeProvider;
    private static readonly BuiltInEntityScope timeSliceScope = new(BuiltInEntityScopeKind.TimeSlice);
    /// <summary>
    /// Keyed by time slice ID, so a slice that is updated replaces its earlier entry rather than
    /// being counted twice.
    /// </summary>
    private readonly Dictionary<Guid, IDynamoTimeSlice> timeSlices = [];
    private readonly TimeZoneInfo timeZone;
    private static readonly BuiltInEntityScope workItemScope = new(BuiltInEntityScopeKind.WorkItem);

    public int Days { get; set; }
    public ReadOnlyObservableCollection<DetectedGap> Gaps { get; }
    public DateTimeOffsetRange Horizon { get; private set; }
    public Task Initialization { get; }
    public TimeSpan MinimumLength { get; set; }
    public Guid PersonId { get; }
    public WorkSchedule Schedule { get; set; }
}
