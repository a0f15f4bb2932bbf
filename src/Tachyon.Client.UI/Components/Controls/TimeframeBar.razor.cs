/*
 * Draws a timeframe bar through the script function timeframeBar.render after every render. It
 * passes the editor's slices with their roles and color indices, the editor's range, the
 * orientation, the selected slice's id and a .NET reference. The script calls back through the
 * JSInvokable methods to move, paint, recolor, remove or select slices. Each of these callbacks
 * runs through CompleteAsync, and selections flow out through SelectedTimeSliceChanged. Watching
 * Editor.TimeSlices makes added or removed slices draw again.
 */
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Tachyon.Data;
using Tachyon.Services.Editors;

namespace Tachyon.Client.Components.Controls;

public partial class TimeframeBar : ReactiveComponentBase
{
    bool isPreviewClearPending;
    static readonly IReadOnlyList<int> tickStepSeconds = [
        60,
        5 * 60,
        15 * 60,
        30 * 60,
        60 * 60,
        3 * 60 * 60,
        6 * 60 * 60,
        12 * 60 * 60,
        24 * 60 * 60,
        2 * 24 * 60 * 60,
        7 * 24 * 60 * 60
    ];
    const int maximumTickCount = 8;
    const double minimumTickSpacing = 12d;
    /// <summary>
    /// The reference is created on the first render and disposed with the component, and the script
    /// uses it to call the JSInvokable methods.
    /// </summary>
    DotNetObjectReference<TimeframeBar>? barReference;
    ElementReference element;

    [Parameter]
    public IReadOnlyList<(TimeframeSubject, DateTimeOffsetRange)>? Baseline { get; set; }

    [Parameter]
    public TimeframeSubject? Brush { get; set; }

    [Parameter]
    public ITimeframeEditor? Editor { get; set; }

    [Parameter]
    public TimeframeBarOrientation Orientation { get; set; }

    [Parameter]
    public ITimeframeEditorTimeSlice? SelectedTimeSlice { get; set; }

    [Parameter]
    public EventCallback<ITimeframeEditorTimeSlice?> SelectedTimeSliceChanged { get; set; }

    [Parameter]
    public string? Style { get; set; }

    [Parameter]
    public TimeframeSubjectCatalog Subjects { get; set; } = default!;

    [Inject]
    IJSRuntime JSRuntime { get; set; } = default!;

    async Task ChangeSelectionAsync(ITimeframeEditorTimeSlice? timeSlice)
    {
        // Clearing the selection counts as a preview clear only while isPreviewClearPending is
        // set, and the flag is reset after every selection.
        await SelectTimeSliceAsync(timeSlice, isPreviewClear: timeSlice is null && isPreviewClearPending);
        isPreviewClearPending = false;
    }

    /// <summary>
    /// NotifyDataChanged runs in the finally block, so the component is told to refresh after each
    /// callback, even when the edit throws.
    /// </summary>
    async Task CompleteAsync(Func<Task> action)
    {
        try
        {
            await action();
        }
        finally
        {
            NotifyDataChanged();
        }
    }

    /// <summary>
    /// Start and end arrive as Unix milliseconds and become DateTimeOffset values at offset zero.
    /// </summary>
    [JSInvokable]
    public async Task MoveAsync(Guid id, long start, long end) =>
        await CompleteAsync(async () => await MoveTimeSliceAsync(id, Baseline, DateTimeOffset.FromUnixTimeMilliseconds(start), DateTimeOffset.FromUnixTimeMilliseconds(end)));

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // The reference is made once and reused, so later renders hand the script the same handle.
        if (firstRender)
            barReference = DotNetObjectReference.Create(this);
        // A slice's role is "created" before "changed", and "stored" otherwise. Subjects.Version
        // goes along as colorVersion, so the script can tell when the subject indexes were
        // rebuilt.
        if (Editor is not null)
            await JSRuntime.InvokeVoidAsync(
                "timeframeBar.render",
                element,
                Baseline,
                Editor.TimeSlices.Select(timeSlice => new
                {
                    id = timeSlice.Id,
                    role = timeSlice.IsCreated ? "created" : timeSlice.IsChanged ? "changed" : "stored",
                    colorIndex = Subjects.ColorIndex(TimeframeSubjectCatalog.Of(timeSlice)),
                    colorVersion = Subjects.Version,
                    start = timeSlice.Range.Start.ToUnixTimeMilliseconds(),
                    end = timeSlice.Range.End.ToUnixTimeMilliseconds()
                }),
                barReference,
                Editor.Range.Length.TotalMilliseconds,
                TimeframeSubjectCatalog.Colors,
                new { start = Editor.Range.Start.ToUnixTimeMilliseconds(), end = Editor.Range.End.ToUnixTimeMilliseconds() },
                Orientation.ToString().ToLowerInvariant(),
                SelectedTimeSlice?.Id);
    }

    /// <summary>
    /// Returns null when there is no editor or no slice has the id, so callbacks for unknown ids
    /// change nothing.
    /// </summary>
    ITimeframeEditorTimeSlice? Find(Guid id) =>
        Editor?.TimeSlices.FirstOrDefault(timeSlice => timeSlice.Id == id);

    /// <summary>
    /// Selects a time slice (or none) for the dialog to act on.
    /// </summary>
    async Task SelectTimeSliceAsync(ITimeframeEditorTimeSlice? timeSlice, bool isPreviewClear)
    {
        // Choosing the slice already selected does nothing unless it is a preview clear, which
        // raises SelectedTimeSliceChanged even for null to null.
        if (timeSlice == SelectedTimeSlice && !isPreviewClear)
            return;
        SelectedTimeSlice = timeSlice;
        await SelectedTimeSliceChanged.InvokeAsync(timeSlice);
    }

    /// <summary>
    /// A time slice dragged to a new start or end.
    /// </summary>
    Task MoveTimeSliceAsync(Guid id, IReadOnlyList<(TimeframeSubject, DateTimeOffsetRange)>? baseline, DateTimeOffset start, DateTimeOffset end)
    {
        // The range is set only when start comes before end; a drag that collapses or reverses the
        // slice is ignored.
        if (Find(id) is { } timeSlice && start < end)
            timeSlice.SetRange(new DateTimeOffsetRange(start, end));
        return Task.CompletedTask;
    }

    /// <summary>
    /// A stretch painted with the brush becomes a time slice of the brush's subject.
    /// </summary>
    async Task PaintTimeframeAsync(TimeframeSubject? brush, IReadOnlyList<(TimeframeSubject, DateTimeOffsetRange)>? baseline, DateTimeOffset start, DateTimeOffset end)
    {
        // With no editor, no brush, or a stretch where start is not before end, nothing is added.
        // Otherwise the new slice becomes the selection.
        if (Editor is null || brush is null || start >= end)
            return;
        await SelectTimeSliceAsync(Editor.AddTimeSlice(brush.Scope, brush.Id, new DateTimeOffsetRange(start, end)), isPreviewClear: false);
    }

    /// <summary>
    /// A time slice recolored with the brush takes the brush's subject.
    /// </summary>
    Task ChangeTimeframeAsync(ITimeframeEditorTimeSlice timeSlice, TimeframeSubject? subject)
    {
        if (subject is not null)
            timeSlice.SetSubject(subject.Scope, subject.Id);
        return Task.CompletedTask;
    }

    async Task RemoveTimeSliceAsync(Guid id, IReadOnlyList<(TimeframeSubject, DateTimeOffsetRange)>? baseline)
    {
        if (Find(id) is { } timeSlice)
        {
            // The selection is cleared before the slice is removed, so the parent is never left
            // holding a removed slice.
            if (timeSlice == SelectedTimeSlice)
                await SelectTimeSliceAsync(null, isPreviewClear: false);
            timeSlice.Remove();
        }
    }

    ReadOnlyObservableCollection<ITimeframeEditorTimeSlice>? watchedTimeSlices;

    /// <summary>
    /// The bar is drawn again as time slices come and go.
    /// </summary>
    protected override void OnParametersSet() =>
        Watch(Editor?.TimeSlices, out watchedTimeSlices);

    protected override void Dispose(bool disposing)
    {
        // The reference is released only on an explicit dispose, before the base class disposes.
        if (disposing)
            barReference?.Dispose();
        base.Dispose(disposing);
    }

    [JSInvokable]
    public async Task PaintAsync(long start, long end) =>
        await CompleteAsync(async () => await PaintTimeframeAsync(Brush, Baseline, DateTimeOffset.FromUnixTimeMilliseconds(start), DateTimeOffset.FromUnixTimeMilliseconds(end)));

    [JSInvokable]
    public async Task RecolorAsync(Guid id) =>
        await CompleteAsync(async () =>
        {
            // An unknown id, or a null Brush passed on to ChangeTimeframeAsync, leaves the slice
            // unchanged.
            if (Find(id) is ITimeframeEditorTimeSlice timeSlice)
                await ChangeTimeframeAsync(timeSlice, Brush);
        });

    [JSInvokable]
    public async Task RemoveAsync(Guid id) =>
        await CompleteAsync(async () => await RemoveTimeSliceAsync(id, Baseline));

    /// <summary>
    /// A null id clears the selection, and so does an id that matches no slice, because Find then
    /// returns null.
    /// </summary>
    [JSInvokable]
    public async Task SelectAsync(Guid? id) =>
        await CompleteAsync(() => ChangeSelectionAsync(id is Guid selectedId ? Find(selectedId) : null));
}
