using Epiforge.Extensions.Blazor;
using Humanizer;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

public class ViewPerspectiveParameterControl : ReactiveComponentBase
{
    readonly EntryValueBinderCache entryValueBinders = new();

    bool areParametersSet;
    int inputKey;
    IViewPerspectivePager? pager;
    IViewParameter? parameterizedParameter;
    IViewPerspective? parameterizedPerspective;
    DateTimeOffset? pendingRangeEnd;
    DateTimeOffset? pendingRangeStart;
    string? pendingTimeSpanText;
    DateTimeTextField? rangeEndField;
    DateTimeTextField? rangeStartField;

    bool? BooleanValue { get; set; }

    [Parameter] public IClientSession? ClientSession { get; set; }

    IViewEntryValue CurrentValue => pager!.CurrentEntry![parameterizedParameter!.Column]!;

    DateTimeOffset? DateTimeValue { get; set; }

    decimal? DecimalValue { get; set; }

    double? FloatValue { get; set; }

    Guid? IdValue { get; set; }

    [Inject] IDialogService DialogService { get; set; } = default!;

    long? IntegerValue { get; set; }

    [Parameter] public IViewParameter? Parameter { get; set; }

    [Parameter] public IViewPerspective? Perspective { get; set; }

    DateTimeOffset? RangeEndValue { get; set; }

    DateTimeOffset? RangeStartValue { get; set; }

    string? TextValue { get; set; }

    string? TimeSpanText { get; set; }

    /// <summary>
    /// A new parameter or perspective adopts the stored value, or else a provisional one from the
    /// current entry. An unchanged pair resynchronizes from the pager instead.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        pager = await ClientSession!.GetViewPerspectivePagerAsync(Perspective!);

        if (!ReferenceEquals(Parameter, parameterizedParameter) || !ReferenceEquals(Perspective, parameterizedPerspective))
        {
            parameterizedParameter = Parameter!;
            parameterizedPerspective = Perspective!;

            if (pager.PerspectiveParameters?.TryGetValue(parameterizedParameter, out var currentValue) ?? false)
            {
                // Resolving at the current UTC time yields the effective value, which can differ
                // from the stored one for relative values.
                var effectiveValue = currentValue?.Resolve(DateTimeOffset.UtcNow);
                // Work-item reference values are not written back, since that would replace the
                // reference.
                if (!((effectiveValue as Data.IWorkItemIdEntryValue)?.IsReference ?? false))
                    await SetValueAsync(currentValue);
                else
                {
                    // Bumping inputKey makes the input re-render with fresh state while the
                    // reference stays as stored.
                    inputKey++;
                    await InvokeAsync(StateHasChanged);
                }
            }
            else
            {
                var provisionalValue = ClientSession.MakeViewExpressionBindingProvisionalValue(CurrentValue);
                if (!((provisionalValue as Data.IWorkItemIdEntryValue)?.IsReference ?? false))
                    await SetValueAsync(provisionalValue);
            }
        }
        else if (pager.PerspectiveParameters is not null)
        {
            // An existing stored value wins, otherwise the entry's provisional value is used, so
            // the control follows changes made elsewhere.
            var synchronizedValue = pager.PerspectiveParameters.TryGetValue(parameterizedParameter!, out var parameterValue) ? parameterValue : ClientSession.MakeViewExpressionBindingProvisionalValue(CurrentValue);
            await SetValueAsync(synchronizedValue);
        }
    }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        var previousClientSession = ClientSession;
        var previousParameter = Parameter;
        var previousPerspective = Perspective;

        parameters.SetParameterProperties(this);

        if (areParametersSet && ReferenceEquals(ClientSession, previousClientSession) && ReferenceEquals(Parameter, previousParameter) && ReferenceEquals(Perspective, previousPerspective))
            return Task.CompletedTask;

        areParametersSet = true;

        return base.SetParametersAsync(parameters);
    }

    /// <summary>
    /// Writes the value to the pager, then mirrors it into the typed fields the markup binds to.
    /// Only the field matching the value's type is non-null.
    /// </summary>
    async Task SetValueAsync(IViewEntryValue? value)
    {
        pendingRangeEnd = (value as DateTimeRangeEntryValue)?.Until;
        pendingRangeStart = (value as DateTimeRangeEntryValue)?.Since;
        // Only durations from 15 seconds to 24 hours keep preformatted text; others are formatted
        // again below.
        pendingTimeSpanText = ((value as TimeSpanEntryValue) is { Duration: var duration } && duration >= TimeSpan.FromSeconds(15) && duration <= TimeSpan.FromHours(24)) ? Tachyon.Utility.DurationFormatter.Format(duration) : null;
        // Read before the set, because setting the parameter may change the pager's mode.
        var persist = pager!.CurrentMode == PerspectiveNavigationMode.ViewingCurrentlyParameterized;
        // A null value uses the column's work-item kind. A provisional value uses its related
        // kind, falling back to the column's. Other values are converted directly. The result is
        // saved only if the set succeeds and the pager was viewing the currently parameterized
        // perspective.
        if (await pager.TrySetParameterForPerspectiveAsync(value switch { null => ClientSession!.MakeCanonicalViewParameterValue(parameterizedParameter!, parameterizedParameter!.Column.WorkItemKind), Data.IProvisionalValue provisionalValue => ClientSession!.MakeCanonicalViewParameterValue(parameterizedParameter!, provisionalValue.ProvisionallyRelatedTo ?? parameterizedParameter!.Column.WorkItemKind), _ => ClientSession!.MakeCanonicalViewParameterValue(parameterizedParameter!, value) }, null, originalPerspective: Perspective) && persist)
        {
            pager.ClearViewExpressionBindings();
            await pager.SaveAsync();
        }

        BooleanValue = value switch { BooleanEntryValue booleanValue => booleanValue.Value, _ => null };
        DateTimeValue = value switch { DateTimeEntryValue dateTimeValue => dateTimeValue.Value, _ => null };
        DecimalValue = value switch { DecimalEntryValue decimalValue => decimalValue.Value, IntegerEntryValue integerValue => integerValue.Value, _ => null };
        // Non-finite floats such as NaN or infinity become null, so the numeric field is shown
        // empty.
        FloatValue = value switch { FloatEntryValue floatValue => floatValue.Value is double unwrapped ? (double.IsFinite(unwrapped) ? unwrapped : null) : null, IntegerEntryValue integerValue => integerValue.Value, _ => null };
        IdValue = value switch { IdEntryValue idValue => idValue.Id, _ => null };
        IntegerValue = value switch { IntegerEntryValue integerValue => integerValue.Value, _ => null };
        RangeEndValue = pendingRangeEnd ?? (value as DateTimeRangeEntryValue)?.Until;
        RangeStartValue = pendingRangeStart ?? (value as DateTimeRangeEntryValue)?.Since;
        // The pending fields are cleared so a later call cannot reuse stale values.
        pendingRangeEnd = pendingRangeStart = null;
        TimeSpanText = pendingTimeSpanText ?? ((value as TimeSpanEntryValue)?.Duration is TimeSpan currentDuration ? Tachyon.Utility.DurationFormatter.Format(currentDuration) : null);
        pendingTimeSpanText = null;
        TextValue = value switch { TextEntryValue textValue => textValue.Value, _ => null };
    }
}
