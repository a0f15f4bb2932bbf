/*
 * Runs two tests against the workspace's Monday slices. The first edits a three-hour timeframe,
 * shortening the first slice and adding a slice for the other work item in the freed half hour,
 * then commits. The second records an idle away for the person and resolves it by assigning the
 * away time to the other work item.
 */
using Autofac;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Folios;
using Tachyon.Services.Folios.Editors;

namespace Tachyon.Tests.Editors;

/// <summary>
/// The timeframe editor and the away resolver, opened from the workspace scope as registered.
/// </summary>
public class TimeframeEditorTests
{
    static readonly DateTimeOffset monday = EditorWorkspace.Monday;

    [Fact]
    public async Task MovesASliceEndAndAddsASlice()
    {
        await using var workspace = await EditorWorkspace.CreateAsync();
        // The three-hour range covers both of the workspace's slices, hence the count of two.
        using var editor = workspace.Scope.Resolve<Func<TimeframeEditorOptions, ITimeframeEditor>>()(new() { PersonId = workspace.PersonId, Range = new(monday, monday.AddHours(3)) });
        await editor.Initialization;
        Assert.Equal(2, editor.TimeSlices.Count);

        editor.TimeSlices.Single(timeSlice => timeSlice.Id == workspace.FirstSliceId).SetEnd(monday.AddHours(1.5));
        // The new slice starts where the shortened first slice now ends, so the two touch without
        // overlapping, and IsValid is expected to accept that.
        var added = editor.AddTimeSlice(new BuiltInEntityScope(BuiltInType.WorkItem), workspace.OtherWorkItemId, new(monday.AddHours(1.5), monday.AddHours(2)));
        Assert.True(editor.IsValid);
        var ids = await editor.CommitAsync("edit");

        Assert.Equal(new DateTimeOffsetRange(monday, monday.AddHours(1.5)), workspace.Core.TryGetTimeSlice(workspace.FirstSliceId).Range);
        var created = workspace.Core.TryGetTimeSlice(added.Id);
        Assert.Equal(added.Range, created.Range);
        Assert.Equal(workspace.OtherWorkItemId, created.Assignment.WorkItem.Id);
        Assert.Contains(added.Id, ids);
    }

    [Fact]
    public async Task ResolvesAnAwayOntoAWorkItem()
    {
        await using var workspace = await EditorWorkspace.CreateAsync();
        var away = new PersonAway { Reason = AwayReason.Idle, Left = monday.AddHours(2.5) };
        // The away, left at 2.5 hours past Monday, is put on the person by a transaction before
        // the resolver is opened.
        await workspace.Core.ApplyTransactionAsync(new([new UpdatePersonAway(workspace.PersonId, null!, away)], "away", workspace.PersonId));
        var resolver = workspace.Scope.Resolve<Func<AwayResolverOptions, FolioAwayResolver>>()(new() { PersonId = workspace.PersonId, Returned = monday.AddHours(4) });

        await resolver.ResolveAsync(new() { Outcome = AwayOutcome.Assign, SubjectScope = new BuiltInEntityScope(BuiltInType.WorkItem), SubjectId = workspace.OtherWorkItemId });

        var person = workspace.Core.TryGetPerson(workspace.PersonId);
        Assert.Null(person.Away);
        // The second slice is expected to end where the person left, and the span from leaving to
        // returning, 2.5 to 4 hours, is expected as a new slice on the other work item.
        Assert.Equal(new DateTimeOffsetRange(monday.AddHours(2), monday.AddHours(2.5)), workspace.Core.TryGetTimeSlice(workspace.SecondSliceId).Range);
        using var slices = workspace.Core.QueryEntities(new BuiltInEntityScope(BuiltInType.TimeSlice));
        var assigned = Assert.Single(slices.OfType<IDynamoTimeSlice>(), timeSlice => timeSlice.Assignment.WorkItem.Id == workspace.OtherWorkItemId);
        Assert.Equal(new DateTimeOffsetRange(monday.AddHours(2.5), monday.AddHours(4)), assigned.Range);
    }
}
