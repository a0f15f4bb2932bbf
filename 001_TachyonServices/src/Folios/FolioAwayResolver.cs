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
    IClientSession clientSession,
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

    readonly IClientSession clientSession = clientSession;
    readonly IDynamoCore dynamoCore = dynamoCore;
    readonly ILifetimeScope lifetimeScope = lifetimeScope;
    readonly AwayResolverOptions options = options;
    readonly TimeProvider timeProvider = timeProvider;

    /// <summary>
    ///     The current away.
    /// </summary>
    PersonAway CurrentAway =>
        dynamoCore.Query<PersonAway>()
            .Where(away =>
                away.PersonId == options.PersonId &&
                (options.Returned is null
                    ? away.Returned is null
                    : away.Returned == options.Returned))
            .Single();

    /// <summary>
    /// Subjects outside the work item scope pass through unchanged. A work item passes only if the
    /// person has an assignment on it; otherwise default is returned, whose null scope tells the
    /// caller to skip it. SingleOrDefault throws if the person has two assignments on one item.
    /// </summary>
    async Task<(IEntityScope subjectScope, Guid subjectId)> ResolveSubjectAsync(IEntityScope subjectScope, Guid subjectId)
    {
        if (subjectScope != workItemScope)
            return (subjectScope, subjectId);
        var workItemId = subjectId;
        var personAssignments =
            await (await dynamoCore.QueryAsync<IDynamoAssignment>().ConfigureAwait(false))
                .Where(assignment => assignment.ItemId == workItemId)
                .ToListAsync()
                .ConfigureAwait(false);
        var personAssignment = personAssignments.SingleOrDefault(assignment => assignment.PersonId == options.PersonId);
        if (personAssignment is null)
            return default;
        return (subjectScope, workItemId);
    }

    /// <summary>
    ///     Asynchronously resolves <see cref="TimeframeRetroactivity"/> matches for reassigned work.
    /// </summary>
    /// <param name="resolution">
    ///     The <see cref="AwayResolution"/>.
    /// </param>
    /// <param name="reason">
    ///     The optional reason for the resolutions.
    /// </param>
    public async Task ResolveAsync(AwayResolution resolution, string? reason = null)
    {
        var subjectsByScope = new Dictionary<IEntityScope, HashSet<Guid>>();
        var now = timeProvider.GetUtcNow();
        // An ongoing away is treated as ending now, so the window below never reaches past the
        // present for it.
        var end = CurrentAway.Returned ?? now;
        foreach (var timeframeRetroactivity in await (await dynamoCore.QueryAsync<TimeframeRetroactivity>().ConfigureAwait(false)).ToListAsync().ConfigureAwait(false))
        {
            var timeframe = await timeframeRetroactivity.Timeframe.GetAsync().ConfigureAwait(false);
            // Keeps timeframes that are running now, start after now but by the away's end, or
            // ended by the away's end. For example, with end ten days back, a timeframe ending
            // five days back is skipped unless it is still running.
            if (!((timeframe.TimeStarted <= now && (timeframe.TimeEnded is null || timeframe.TimeEnded >= now))
                || (timeframe.TimeStarted > now && timeframe.TimeStarted <= end)
                || (timeframe.TimeEnded is not null
                    && timeframe.TimeEnded <= end
                )
            ))
                continue;
            var (subjectScope, subjectId) = await ResolveSubjectAsync(timeframe.SubjectScope, timeframe.SubjectId).ConfigureAwait(false);
            if (subjectScope is null)
                continue;
            // Grouping by scope lets one editor handle all subjects of a scope, and the HashSet
            // drops duplicates.
            if (!subjectsByScope.TryGetValue(subjectScope, out var subjects))
                subjectsByScope.Add(subjectScope, subjects = []);
            subjects.Add(subjectId);
        }
        // With nothing to resolve, no version transaction is opened.
        if (subjectsByScope.Count == 0)
            return;
        var versionTransaction = await clientSession.OpenVersionTransactionAsync(reason ?? "reassigned work resolution").ConfigureAwait(false);
        foreach (var (subjectScope, subjectIds) in subjectsByScope)
        {
            // Each editor gets its own child scope with the shared transaction registered, so all
            // edits land in one version and the transaction is saved only after every editor has
            // saved.
            using var lifetimeScope = this.lifetimeScope.BeginLifetimeScope(builder => builder.RegisterInstance(versionTransaction));
            await using var editor =
                lifetimeScope.Resolve<FolioTimeframeEditor>(
                    TypedParameter.From(subjectScope),
                    TypedParameter.From(subjectIds.ToHashSet()),
                    TypedParameter.From(resolution)
                );
            await editor.SaveAsync().ConfigureAwait(false);
        }
        await versionTransaction.SaveAsync().ConfigureAwait(false);
    }

    /// <summary>
    ///     Asynchronously starts an <see cref="ITimeframeEditor"/> with default timeframes for editing the away's <see cref="TimeframeRetroactivity"/>s.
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
        // The tuple is (ongoing, not yet past). An away that is over but returned earlier yields
        // Latest with ended timeframes; an ongoing away yields historic defaults. The (true,
        // false) arm cannot match, because an ongoing away always counts as not yet past.
        var (defaultTimeframes, timeframesEnded) = (away.Returned is null, away.Returned is null || away.Returned > now)
            switch
        {
            (true, true) => (DefaultTimeframes.LatestHistoric, true),
            (false, true) => (DefaultTimeframes.ExcludingMinTime | DefaultTimeframes.LatestHistoric, true),
            (true, false) => (DefaultTimeframes.Latest | DefaultTimeframes.Upcoming, false),
            (false, false) => (DefaultTimeframes.Latest, true)
        };
        ITimeframeEditor editor =
            lifetimeScope.Resolve<FolioTimeframeEditor>(
                TypedParameter.From<ITimeframeProperty>(new TimeframePropertyFromRetroactivity(nameof(TimeframeRetroactivity.Timeframe))),
                TypedParameter.From(defaultTimeframes),
                TypedParameter.From(timeframesEnded)
            );
        // Only retroactivities tied to this away are loaded as edit targets.
        await editor.BeginEditingTargetsAsync((await dynamoCore.QueryAsync<TimeframeRetroactivity>().ConfigureAwait(false))
            .Where(retroactivity => retroactivity.AwayId == away.Id)).ConfigureAwait(false);
        return editor;
    }
}
