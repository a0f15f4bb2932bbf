/*
 * Finds a person's untracked work time: the stretches inside the work schedule's windows, over the
 * last Days local days up to now, that none of the person's time slices cover. These are published
 * through Gaps. The constructor starts InitializeAsync, which queries the person's time slices,
 * subscribes to the query and to core events, and starts a timer. Those sources, and changes to
 * Days, MinimumLength or Schedule, all call Refresh. Refresh recomputes the whole list each time
 * and resets Gaps only when the result differs from the last one. FillAsync writes gaps back as
 * time slices in one transaction, and StartFillingAsync hands gaps to a gap filler resolved from
 * the container.
 */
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
using Tachyon.Services.Folios.Editors;

namespace Tachyon.Services.Folios;

/// <summary>
/// A gap detector that follows a folio editor's client session, plus its gap filling.
/// </summary>
public class FolioGapDetector : SyncDisposable, IGapDetector {
    private static readonly BuiltInEntityScope assignmentScope = new(BuiltInType.Assignment);
    private const int defaultDays = 14;
    private static readonly TimeSpan defaultMinimumLength = TimeSpan.FromMinutes(1);
    private readonly IClientSession clientSession;
    /// <summary>
    /// Count of local calendar days in the horizon, today included.
    /// </summary>
    private int days;
    private readonly IDynamoCore dynamoCore;
    private readonly ObservableRangeCollection<DetectedGap> gaps;
    private readonly Lock gate = new();
    private DateTimeOffsetRange horizon;
    /// <summary>
    /// False until InitializeAsync has subscribed, and false again after Dispose. Refresh does
    /// nothing while it is false, so it never reads personTimeSlices before the query exists.
    /// </summary>
    private bool isFollowing;
    private bool isPersonDeleted;
    /// <summary>
    /// The last list published to Gaps, kept so an unchanged result causes no reset.
    /// </summary>
    private IReadOnlyList<DetectedGap> latestGaps;
    private readonly ILifetimeScope lifetimeScope;
    private TimeSpan minimumLength;
    private readonly Guid personId;
    private IDynamoPerson person;
    private ITimer refreshTimer;
    private static readonly TimeSpan refreshInterval = TimeSpan.FromSeconds(30);
    private WorkSchedule schedule;
    private readonly SynchronizationContext synchronizationContext;
    private readonly TimeProvider timeProvider;
    private static readonly BuiltInEntityScope timeSliceScope = new(BuiltInType.TimeSlice);
    /// <summary>
    /// Rebuilt from the query on every Refresh, keyed by time slice ID.
    /// </summary>
    private readonly Dictionary<Guid, IDynamoTimeSlice> timeSlices = [];
    private readonly TimeZoneInfo timeZone;
    /// <summary>
    /// Null until the query in InitializeAsync completes.
    /// </summary>
    private IDynamoEntityQuery? personTimeSlices;
    private static readonly BuiltInEntityScope workItemScope = new(BuiltInType.WorkItem);

    /// <summary>
    /// Each setter refreshes only when SetProperty reports a change.
    /// </summary>
    public int Days { get => days; set { if (SetProperty(ref days, value)) Refresh(); } }
    public ReadOnlyObservableCollection<DetectedGap> Gaps { get; }
    public DateTimeOffsetRange Horizon { get => horizon; private set => SetProperty(ref horizon, value); }
    public Task Initialization { get; }
    public TimeSpan MinimumLength { get => minimumLength; set { if (SetProperty(ref minimumLength, value)) Refresh(); } }
    public Guid PersonId { get; }
    public WorkSchedule Schedule { get => schedule; set { if (SetProperty(ref schedule, value)) Refresh(); } }

    /// <summary>
    /// Detects the gaps in a person's time against the work schedule, over the days up to now, and
    /// follows the person's time slices and the clock.
    /// </summary>
    public FolioGapDetector(GapDetectorOptions options, IDynamoCore dynamoCore, IClock clock, ILifetimeScope lifetimeScope, TimeProvider timeProvider)
    {
        this.dynamoCore = dynamoCore;
        this.lifetimeScope = lifetimeScope;
        this.timeProvider = timeProvider;
        timeZone = clock.TimeZone;
        // A PersonId is required: reading Value on a null options.PersonId throws
        // InvalidOperationException.
        PersonId = personId = options.PersonId!.Value;
        days = options.Days ?? defaultDays;
        minimumLength = options.MinimumLength ?? defaultMinimumLength;
        schedule = options.Schedule ?? WorkSchedule.Default;
        gaps = [];
        Gaps = new(gaps);
        latestGaps = [];
        person = dynamoCore.Read(() => dynamoCore.TryGetPerson(personId));
        // Exceptions from the query or the subscriptions surface through this task.
        Initialization = InitializeAsync();
    }

    async Task InitializeAsync()
    {
        personTimeSlices = await dynamoCore.QueryEntitiesAsync(timeSliceScope, timeSlice => ((IDynamoTimeSlice)timeSlice).Assignment.Person.Id == personId).ConfigureAwait(false);
        personTimeSlices.CollectionChanged += HandleTimeSlicesChanged;
        dynamoCore.TimeSliceRangeChanged += HandleTimeSlicesChanged;
        dynamoCore.TimingSlicesTick += HandleTimeSlicesChanged;
        dynamoCore.EntityDeleted += HandleEntityDeleted;
        // Following starts only after every subscription is in place, so the timer and the Refresh
        // below see the query.
        isFollowing = true;
        // The timer first fires one interval from now and then every 30 seconds. The direct
        // Refresh below covers the initial state, and the timer keeps today's gap growing as time
        // passes.
        refreshTimer = timeProvider.CreateTimer(_ => Refresh(), null, refreshInterval, refreshInterval);
        Refresh();
    }

    void HandleTimeSlicesChanged(object? sender, EventArgs e) => Refresh();

    void HandleEntityDeleted(object? sender, DynamoCoreEntityEventArgs e)
    {
        // Only deletion of this person matters. After it, Refresh reads no slices and walks no
        // days, so an empty list is published.
        if (e.Entity.Id != personId)
            return;
        isPersonDeleted = true;
        Refresh();
    }

    /// <summary>
    /// Finds the spans of the schedule's windows over the horizon (from the start of the first day
    /// to now) that no time slice of the person covers, at least the minimum length long.
    /// </summary>
    void Refresh()
    {
        if (IsDisposed || !isFollowing)
            return;
        var now = timeProvider.GetUtcNow();
        var localNow = TimeZoneInfo.ConvertTime(now, timeZone);
        // Example: with Days 14, firstDay is 13 days before today's local date. With Days 1 it is
        // today.
        var firstDay = localNow.Date.AddDays(1 - days);
        // Gives a wall-clock time in the zone the UTC offset in force at that moment, so windows
        // follow daylight-saving changes.
        DateTimeOffset local(DateTime dateTime) => new(dateTime, timeZone.GetUtcOffset(dateTime));
        var found = new List<DetectedGap>();
        List<(Guid Id, DateTimeOffsetRange Range)> ranges;
        using (gate.EnterScope())
        {
            timeSlices.Clear();
            if (!isPersonDeleted)
                dynamoCore.Read(() =>
                {
                    foreach (var timeSlice in personTimeSlices!.OfType<IDynamoTimeSlice>())
                        timeSlices[timeSlice.Id] = timeSlice;
                });
            // Sorting by start lets each window be swept from left to right with a single cursor.
            ranges = [.. timeSlices.Values.Select(timeSlice => (timeSlice.Id, timeSlice.Range)).OrderBy(slice => slice.Range.Start)];
            // Walks each local day from firstDay through today and each schedule window of that
            // weekday. A weekday with no windows yields nothing.
            for (var day = firstDay; day <= localNow.Date && !isPersonDeleted; day = day.AddDays(1))
                foreach (var window in schedule.Windows.GetValueOrDefault(day.DayOfWeek) ?? [])
                {
                    // The window is cut off at now, so today's window only counts time already
                    // past. A window that starts after now yields no gap because its cursor begins
                    // beyond windowEnd.
                    var windowEnd = local(day + window.End) < now ? local(day + window.End) : now;
                    var cursor = local(day + window.Start);
                    // Sweep example: for a window from 9:00 to 17:00, with slices from 8:30 to
                    // 10:00 and from 11:00 to 12:00, the cursor moves to 10:00. A gap from 10:00
                    // to 11:00 is added, and the cursor moves to 12:00. After the loop, a gap from
                    // 12:00 to 17:00 (or to now) is added.
                    foreach (var (_, range) in ranges.Where(slice => slice.Range.End > cursor && slice.Range.Start < windowEnd))
                    {
                        if (range.Start > cursor)
                            found.Add(Gap(cursor, range.Start));
                        // A slice that ends before the cursor, such as one nested inside an
                        // earlier slice, does not move the cursor back.
                        if (range.End > cursor)
                            cursor = range.End;
                    }
                    if (cursor < windowEnd)
                        found.Add(Gap(cursor, windowEnd));
                }
            // Short gaps are dropped after the sweep. With the default of one minute, a 30-second
            // gap is not reported.
            found.RemoveAll(gap => gap.Range.Length < minimumLength);
            // An element-by-element match with the last published list leaves Gaps untouched, and
            // found is nulled so no reset follows.
            if (found.SequenceEqual(latestGaps))
                found = null;
            else
                latestGaps = found;
        }
        // Horizon runs from the start of firstDay in local time to now, and is updated on every
        // refresh.
        Horizon = new(local(firstDay), now);
        if (found is not null)
            gaps.Reset(found);

        // PreviousTimeSliceId is the last slice, in start order, that ends at or before the gap.
        // NextTimeSliceId is the first slice that starts at or after the gap's end. Each is null
        // when there is none.
        DetectedGap Gap(DateTimeOffset start, DateTimeOffset end) => new()
        {
            Range = new(start, end),
            PreviousTimeSliceId = ranges.Where(slice => slice.Range.End <= start).Select(slice => (Guid?)slice.Id).LastOrDefault(),
            NextTimeSliceId = ranges.Where(slice => slice.Range.Start >= end).Select(slice => (Guid?)slice.Id).FirstOrDefault()
        };
    }

    /// <inheritdoc/>
    public async Task<IReadOnlyList<Guid>> FillAsync(IReadOnlyList<DetectedGap> gaps, IEntityScope subjectScope, Guid subjectId, string? reason = null, IReadOnlyDictionary<Guid, ITraitValue>? traitValues = null)
    {
        var changeSets = new List<IDynamoChangeSet>();
        // For the assignment scope, subjectId is itself the assignment. Otherwise the person's
        // first existing assignment to the subject is used, and Guid.Empty means there is none.
        var assignmentId = subjectScope.Equals(assignmentScope) ? subjectId : dynamoCore.GetAssignmentIds(personId, subjectId).FirstOrDefault();
        if (assignmentId == Guid.Empty)
        {
            // With no assignment, one is created in the same transaction, ahead of the time slices
            // that refer to it.
            assignmentId = Guid.NewGuid();
            changeSets.Add(new CreateAssignments([new Assignment(assignmentId, subjectId, personId, new Dictionary<Guid, ITraitValue>())], []));
        }
        // IDs are generated up front so they can be returned, in the same order as gaps.
        var timeSliceIds = gaps.Select(_ => Guid.NewGuid()).ToList();
        // Each gap becomes a time slice over exactly its range, and all of them share the same
        // trait values.
        changeSets.Add(new CreateTimeSlices([.. gaps.Select((gap, index) => new TimeSlice(timeSliceIds[index], assignmentId, gap.Range, traitValues ?? new Dictionary<Guid, ITraitValue>()))]));
        // Everything is applied as one transaction credited to the person, with an empty reason
        // when none is given.
        await dynamoCore.ApplyTransactionAsync(new DynamoTransaction(changeSets, reason ?? string.Empty, personId)).ConfigureAwait(false);
        return timeSliceIds;
    }

    /// <inheritdoc/>
    public async ValueTask<IGapFiller> StartFillingAsync(IReadOnlyList<DetectedGap> gaps)
    {
        // The filler is built from a factory resolved out of the lifetime scope, and is returned
        // only after its own initialization has finished.
        var filler = lifetimeScope.Resolve<Func<GapFillerOptions, IGapFiller>>()(new() { GapDetector = this, Gaps = gaps });
        await filler.Initialization.ConfigureAwait(false);
        return filler;
    }

    protected override bool Dispose(bool disposing)
    {
        if (disposing)
        {
            // Following stops first, so a timer tick or event that arrives during teardown makes
            // Refresh return early.
            isFollowing = false;
            refreshTimer?.Dispose();
            dynamoCore.TimeSliceRangeChanged -= HandleTimeSlicesChanged;
            dynamoCore.TimingSlicesTick -= HandleTimeSlicesChanged;
            dynamoCore.EntityDeleted -= HandleEntityDeleted;
            if (personTimeSlices is not null)
            {
                personTimeSlices.CollectionChanged -= HandleTimeSlicesChanged;
                // The query is disposed only if InitializeAsync got far enough to create it.
                personTimeSlices.Dispose();
            }
        }
        return true;
    }
}
