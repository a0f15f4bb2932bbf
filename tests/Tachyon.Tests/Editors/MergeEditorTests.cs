/*
 * Checks that merging the workspace's two time slices keeps the earlier slice, stretches it from
 * Monday to three hours later, deletes the other slice and marks the editor committed.
 */
using Autofac;
using Tachyon.Data;
using Tachyon.Services.Editors;
using Tachyon.Services.Folios.Editors;

namespace Tachyon.Tests.Editors;

/// <summary>
/// The merge editor, opened from the workspace scope as registered, with its options.
/// </summary>
public class MergeEditorTests
{
    [Fact]
    public async Task MergesTwoSlicesIntoTheEarlierOne()
    {
        await using var workspace = await EditorWorkspace.CreateAsync();
        // The ids are given later-first, so the first slice surviving shows that list order does
        // not choose the survivor.
        using var editor = workspace.Scope.Resolve<Func<MergeEditorOptions, IMergeEditor>>()(new() { TimeSliceIds = [workspace.SecondSliceId, workspace.FirstSliceId] });
        await editor.Initialization;
        Assert.Equal(workspace.FirstSliceId, editor.SurvivingTimeSliceId);
        Assert.Equal(workspace.AssignmentId, editor.AssignmentId);

        await editor.CommitAsync("merge");

        Assert.Equal(new DateTimeOffsetRange(EditorWorkspace.Monday, EditorWorkspace.Monday.AddHours(3)), workspace.Core.TryGetTimeSlice(workspace.FirstSliceId).Range);
        Assert.Null(workspace.Core.TryGetTimeSlice(workspace.SecondSliceId));
        Assert.True(editor.IsCommitted);
    }
}
