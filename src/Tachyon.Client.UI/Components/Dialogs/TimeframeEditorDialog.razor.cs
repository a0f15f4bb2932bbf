using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Components.Pages;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Editors;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
/// A dialog for assigning subjects to the time slices of a timeframe editor and committing them.
/// </summary>
public partial class TimeframeEditorDialog : ReactiveComponentBase
{
    /// <summary>
    /// Searches ask for one more than this, so a full result set shows the caller that more matches
    /// exist.
    /// </summary>
    const int pickerLimit = 50;

    static readonly Tachyon.Data.IEntityScope workItemScope = new BuiltInEntityScope(BuiltInType.WorkItem);

    /// <summary>
    /// Holds (Subject, Range) pairs; only the ranges are compared against the editor's time slices
    /// when deciding whether anything changed.
    /// </summary>
    IReadOnlyList<(TimeframeSubject Subject, DateTimeOffsetRange Range)>? baseline;

    TimeframeSubject? brush;

    bool isCommitting;

    bool isCreatingWorkItem;

    bool isEditingDetails;

    ITimeframeEditor? openedEditor;

    MudAutocomplete<TimeframeSubject>? picker;

    ITimeframeEditorTimeSlice? selectedTimeSlice;

    /// <summary>
    /// The subject catalog for the current client session.
    /// </summary>
    TimeframeSubjectCatalog? subjects;

    /// <summary>
    /// Gets a value indicating whether committing the timeframe is allowed.
    /// </summary>
    bool CanCommit =>
        !isCommitting
        && openedEditor is { TimeSlices: var timeSlices }
        && (CanCommitUnchanged
            || baseline is null
            || !baseline.Select(entry => entry.Range).SequenceEqual(timeSlices.Select(timeSlice => timeSlice.Range)));

    /// <summary>
    /// <see langword="true" /> to allow committing when nothing has changed; otherwise, <see langword="false" />.
    /// </summary>
    [Parameter]
    public bool CanCommitUnchanged { get; set; } = true;

    /// <summary>
    /// The text to appear in the window frame.
    /// </summary>
    [Parameter]
    public string? Caption { get; set; }

    /// <summary>
    /// The current client session.
    /// </summary>
    [Parameter]
    public IClientSession? ClientSession { get; set; }

    /// <summary>
    /// The editor to commit.
    /// </summary>
    [Parameter]
    public ITimeframeEditor? Editor { get; set; }

    /// <summary>
    /// The blazor framework.
    /// </summary>
    [Inject] IBlazorFramework? BlazorFramework { get; set; }

    /// <summary>
    /// A cascading parameter holding a reference to the dialog.
    /// </summary>
    [CascadingParameter] IMudDialogInstance? MudDialog { get; set; }

    /// <summary>
    /// The dialog service.
    /// </summary>
    [Inject] IDialogService? DialogService { get; set; }

    /// <summary>
    /// Makes the clicked slice the selected one before the details dialog opens, so later subject
    /// changes apply to it.
    /// </summary>
    async Task HandleDetailsOnClickAsync(ITimeframeEditorTimeSlice timeSlice)
    {
        if (timeSlice != selectedTimeSlice)
            selectedTimeSlice = timeSlice;
        isEditingDetails = await DialogService!.ShowTimeSliceDetailsDialogAsync(BlazorFramework!, timeSlice);
    }

    /// <summary>
    /// The flag stays set while the dialog is open and is reset even if the dialog throws.
    /// </summary>
    async Task HandleNewWorkItemOnClickAsync()
    {
        isCreatingWorkItem = true;
        try
        {
            await DialogService!.ShowCreateEntityDialogAsync(BlazorFramework!, ClientSession!, workItemScope);
        }
        finally
        {
            isCreatingWorkItem = false;
        }
    }

    ReadOnlyObservableCollection<ITimeframeEditorTimeSlice>? watchedTimeSlices;

    /// <summary>
    /// The dialog renders again as the editor's time slices come, go or change.
    /// </summary>
    protected override void OnParametersSet() =>
        Watch(Editor?.TimeSlices, out watchedTimeSlices);

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            subjects?.Dispose();
        base.Dispose(disposing);
    }

    async Task HandleOkOnClickAsync()
    {
        isCommitting = true;
        try
        {
            // Falls back to the Editor parameter when the first render has not yet adopted it.
            var editor = openedEditor ?? Editor!;
            // The time slice IDs returned by the commit become the dialog's result.
            var timeSliceIds = await BlazorFramework!.ExecuteWithWaitCursorAsync(() => editor.CommitAsync(null));
            MudDialog?.Close(DialogResult.Ok(timeSliceIds));
        }
        finally
        {
            // Runs even when the commit throws, so the OK button becomes usable again.
            isCommitting = false;
        }
    }

    async Task HandlePickerValueChangedAsync(TimeframeSubject? subject)
    {
        // Nothing is sent unless an editor is open and a brush is set, and nothing is sent when
        // the picked subject's reference equals the brush's.
        if (openedEditor is not null && selectedTimeSlice is not null && subject is not null && !Equals(subject, TimeframeSubjectCatalog.Of(selectedTimeSlice)))
            await HandleSubjectChangedAsync(selectedTimeSlice, subject);
        brush = subject;
    }

    /// <summary>
    /// The time slice takes the new subject.
    /// </summary>
    Task HandleSubjectChangedAsync(ITimeframeEditorTimeSlice timeSlice, TimeframeSubject subject)
    {
        timeSlice.SetSubject(subject.Scope, subject.Id);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The first render loads the subject catalog and adopts the editor once, then renders again so
    /// the markup sees them.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        foreach (var timeSlice in Editor?.TimeSlices ?? Enumerable.Empty<ITimeframeEditorTimeSlice>())
            Watch(timeSlice, out _);
        if (firstRender)
        {
            if (Editor is not null && subjects is null)
                subjects = await TimeframeSubjectCatalog.CreateAsync(Editor);
            if (Editor is not null && openedEditor is null)
            {
                openedEditor = Editor;
                baseline = [.. Editor.TimeSlices.Select(timeSlice => (TimeframeSubjectCatalog.Of(timeSlice), timeSlice.Range))];
            }
            StateHasChanged();
        }
        // When the picker is closed and shows something other than the brush, the picker is
        // cleared and the brush dropped, so a stale brush cannot reach the next value change.
        if (openedEditor is not null && picker is { Open: false } && brush is not null && !Equals(brush, picker.Value))
        {
            await picker.ClearAsync();
            brush = null;
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Returns an empty sequence while the catalog is still loading.
    /// </summary>
    Task<IEnumerable<TimeframeSubject>> SearchSubjectsAsync(string text, CancellationToken cancellationToken)
        => Task.FromResult((IEnumerable<TimeframeSubject>?)subjects?.Search(text, pickerLimit + 1) ?? []);
}
