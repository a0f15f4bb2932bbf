using Autofac;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Folios.Editors;

namespace Tachyon.Services.Folios;

/// <summary>
///     Resolves reassignments of work not completed while the worker was away.
/// </summary>
public class FolioAwayResolver(
    IDynamoCore dynamoCore,
    ILifetimeScope lifetimeScope,
    AwayResolverOptions options,
    TimeProvider timeProvider
)
{
    /// <summary>
    /// These scopes are compared by reference to decide whether a subject needs the person's
    /// assignment check.
    /// </summary>
    static readonly BuiltInEntityScope assignmentScope;
    static readonly BuiltInEntityScope workItemScope;

    readonly IDynamoCore dynamoCore = dynamoCore;
    readonly ILifetimeScope lifetimeScope = lifetimeScope;
    readonly AwayResolverOptions options = options;
    readonly TimeProvider timeProvider = timeProvider;

    /// <summary>
    ///     The current away.
    /// </summary>
    PersonAway CurrentAway =>
        dynamoCore.Read(() => dynamoCore.TryGetPerson(options.PersonId).Away);

    /// <summary>
    ///     Asynchronously resolves the away in one transaction: keeps the time timed while away, or
    ///     cuts the away out of the person's time slices and drops it, or gives it to a subject.
    /// </summary>
    /// <param name="resolution">
    ///     The <see cref="AwayResolution"/>.
    /// </param>
    /// <param name="reason">
    ///     The optional reason for the resolutions.
    /// </param>
    public async Task ResolveAsync(AwayResolution resolution, string? reason = null)
    {
        var away = CurrentAway;
        var now = timeProvider.GetUtcNow();
        // An ongoing away is treated as ending now, so the window below never reaches past the
        // present for it.
        var end = options.Returned ?? now;
        var period = new DateTimeOffsetRange(away.Left, end);
        using var editor = lifetimeScope.Resolve<FolioTimeframeEditor>(TypedParameter.From(new TimeframeEditorOptions { PersonId = options.PersonId, Away = away, Range = period }));
        await editor.Initialization.ConfigureAwait(false);
        var timedSliceId = dynamoCore.Read(() => dynamoCore.TryGetPerson(options.PersonId).TimedSlice?.Id);
        editor.StopsTiming = timedSliceId is not null && !resolution.KeepTiming;
        if (resolution.Outcome is not AwayOutcome.Keep)
        {
            foreach (var timeSlice in editor.TimeSlices.OfType<FolioTimeframeEditorTimeSlice>().ToList())
            {
                var range = timeSlice.Range;
                if (range.Start < period.Start && range.End > period.End)
                {
                    var rest = (FolioTimeframeEditorTimeSlice)editor.AddTimeSlice(timeSlice.SubjectScope, timeSlice.SubjectId, new(period.End, range.End));
                    if (timeSlice.Id == timedSliceId && resolution.KeepTiming)
                        editor.ResumesTimingOn = rest;
                    timeSlice.SetEnd(period.Start);
                }
                else if (range.Start < period.Start)
                    timeSlice.SetEnd(period.Start);
                else if (range.End > period.End)
                    timeSlice.SetStart(period.End);
                else
                    timeSlice.Remove();
            }
            if (resolution.Outcome is AwayOutcome.Assign)
                editor.AddTimeSlice(resolution.SubjectScope!, resolution.SubjectId, period);
        }
        await editor.CommitAsync(reason ?? "away resolution").ConfigureAwait(false);
    }

    /// <summary>
    ///     Asynchronously starts an <see cref="ITimeframeEditor"/> for editing the away's time, which
    ///     resolves the away when committed.
    /// </summary>
    /// <returns>
    ///     The <see cref="ITimeframeEditor"/>.
    /// </returns>
    public Task<ITimeframeEditor> StartEditingAsync()
    {
        return StartEditingAsync(CurrentAway);
    }

    async Task<ITimeframeEditor> StartEditingAsync(PersonAway away)
    {
        var now = timeProvider.GetUtcNow();
        // Timing ends with the editor once the person has returned; an ongoing away (or one
        // returning later) leaves it running.
        var hasReturned = options.Returned is { } returned && returned <= now;
        var editor = lifetimeScope.Resolve<FolioTimeframeEditor>(TypedParameter.From(new TimeframeEditorOptions { PersonId = options.PersonId, Away = away, Range = new(away.Left, options.Returned ?? now) }));
        await editor.Initialization.ConfigureAwait(false);
        editor.StopsTiming = hasReturned && dynamoCore.Read(() => dynamoCore.TryGetPerson(options.PersonId).TimedSlice) is not null;
        return editor;
    }
}
