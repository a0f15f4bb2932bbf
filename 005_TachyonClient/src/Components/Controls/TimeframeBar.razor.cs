using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Linq.Expressions;
using Tachyon.Data;
using Tachyon.Services.Editors;

namespace Tachyon.Client.Components.Controls;

public partial class TimeframeBar : ReactiveComponentBase
{
    /// <summary>
    /// Set elsewhere when a clear of the selection should count as a preview clear;
    /// ChangeSelectionAsync consumes it once and always resets it.
    /// </summary>
    bool isPreviewClearPending;
    /// <summary>
    /// Candidate tick intervals in seconds, ascending from one minute to one week.
    /// </summary>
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

    /// <summary>
    /// Only a null selection can be a preview clear, and the pending flag is dropped after any
    /// selection change, so it never carries over to a later one.
    /// </summary>
    async Task ChangeSelectionAsync(ITimeframeEditorTimeSlice? timeSlice)
    {
        await SelectTimeSliceAsync(timeSlice, isPreviewClear: timeSlice is null && isPreviewClearPending);
        isPreviewClearPending = false;
    }

    /// <summary>
    /// Runs a change coming from script and notifies data changed even when the action throws, so
    /// observers still see any partial edit.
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
    /// Script passes the start and end as Unix milliseconds, for example 0 becomes
    /// 1970-01-01T00:00:00Z.
    /// </summary>
    [JSInvokable]
    public async Task MoveAsync(Guid id, long start, long end) =>
        await CompleteAsync(async () => await MoveTimeSliceAsync(id, Baseline, DateTimeOffset.FromUnixTimeMilliseconds(start), DateTimeOffset.FromUnixTimeMilliseconds(end)));

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // The object reference is created once on first render and reused, so script keeps calling
        // back into this same instance.
        if (firstRender)
            barReference = DotNetObjectReference.Create(this);
        // The bar is pushed to script after every render, with slice bounds in Unix milliseconds
        // and the catalog version so the colors can be refreshed.
        if (Editor is not null)
            await JSRuntime.InvokeVoidAsync(
                "timeframeBar.render",
                element,
                Baseline,
                Editor.TimeSlices.Select(timeSlice => new
                {
                    id = timeSlice.Id,
                    role = timeSlice.Role.ToStyleName(),
                    colorIndex = Subjects.ColorIndex(timeSlice.Subject),
                    colorVersion = Subjects.Version,
                    start = timeSlice.RelativeTimeframe.StartsAt.ToUnixTimeMilliseconds(),
                    end = timeSlice.RelativeTimeframe.EndsAt.ToUnixTimeMilliseconds()
                }),
                barReference,
                Editor.Timeframe.Length(),
                Editor.Timeframe.Overlay,
                Editor.Timeframe.Scale,
                Editor.Timeframe.CalendarPattern,
                SelectedTimeSlice?.Id);
    }

    [JSInvokable]
    public async Task PaintAsync(long start, long end) =>
        await CompleteAsync(async () => await PaintTimeframeAsync(Brush, Baseline, DateTimeOffset.FromUnixTimeMilliseconds(start), DateTimeOffset.FromUnixTimeMilliseconds(end)));

    /// <summary>
    /// An unknown id does nothing, but data changed is still notified.
    /// </summary>
    [JSInvokable]
    public async Task RecolorAsync(Guid id) =>
        await CompleteAsync(async () =>
        {
            if (Find(id) is ITimeframeEditorTimeSlice timeSlice)
                await ChangeTimeframeAsync(timeSlice, Subjects.BindEntry(timeSlice, timeSlice.Subject));
        });

    [JSInvokable]
    public async Task RemoveAsync(Guid id) =>
        await CompleteAsync(async () => await RemoveTimeSliceAsync(id, Baseline));

    /// <summary>
    /// A null id clears the selection, which can count as a preview clear.
    /// </summary>
    [JSInvokable]
    public async Task SelectAsync(Guid? id) =>
        await CompleteAsync(() => ChangeSelectionAsync(id is Guid selectedId ? Find(selectedId) : null));
}
