/*
 * Edits one view parameter's value within a perspective through typed input properties.
 * SetParametersAsync lets an update through only on the first update or when the client session,
 * parameter or perspective reference changed. For a new parameter or perspective,
 * OnParametersSetAsync disposes any earlier pager, opens a selection pager when ChoiceScope yields
 * a scope, and bumps inputKey. On every pass it then copies the perspective's current value into
 * the typed properties with Show. Edits go through SetValueAsync, which stores the value on the
 * perspective before Show mirrors it.
 */
using Epiforge.Extensions.Blazor;
using Humanizer;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

public partial class ViewPerspectiveParameterControl : ReactiveComponentBase
{
    readonly EntryValueBinderCache entryValueBinders = new();

    bool areParametersSet;
    int inputKey;
    IViewPerspectivePager? pager;
    IViewParameter? parameterizedParameter;
    IViewPerspective? parameterizedPerspective;
    /// <summary>
    /// Staging for the range fields: Show fills both from a range value, copies them into the range
    /// properties and clears them, so they are null between calls.
    /// </summary>
    DateTimeOffset? pendingRangeEnd;
    DateTimeOffset? pendingRangeStart;
    string? pendingTimeSpanText;
    MudDatePicker? rangeEndField;
    MudDatePicker? rangeStartField;

    bool? BooleanValue { get; set; }

    [Parameter] public IClientSession? ClientSession { get; set; }

    IViewEntryValue CurrentValue => parameterizedPerspective?.ParameterValues.TryGetValue(parameterizedParameter!.Id, out var value) == true ? value : ViewEntryNullValue.Instance;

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
    /// A new parameter or perspective adopts the stored value; an entity parameter opens a pager
    /// on its entities to choose from. An unchanged pair resynchronizes from the perspective.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        if (!ReferenceEquals(Parameter, parameterizedParameter) || !ReferenceEquals(Perspective, parameterizedPerspective))
        {
            parameterizedParameter = Parameter!;
            parameterizedPerspective = Perspective!;
            // The previous pager is released before any replacement opens. Resetting to null
            // leaves no pager at all when the new parameter has no choice scope.
            pager?.Dispose();
            pager = null;
            // Only a parameter with a choice scope gets a pager; the session opens it for that
            // scope, and Watch hands it back through pager.
            if (ChoiceScope is { } scope)
                Watch(await ClientSession!.OpenViewPerspectivePagerForSelectionAsync(scope), out pager);
            // Bumping inputKey makes the input re-render with fresh state.
            inputKey++;
        }
        // Runs even when neither reference changed, so a value changed on the perspective since
        // the last pass shows again.
        Show(CurrentValue);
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
    /// Writes the value to the perspective, then mirrors it into the typed fields the markup binds to.
    /// </summary>
    async Task SetValueAsync(IViewEntryValue? value)
    {
        // Null is stored as ViewEntryNullValue.Instance, but Show receives the raw null, which
        // leaves every typed property null.
        await parameterizedPerspective!.SetParameterValueAsync(parameterizedParameter!, value ?? ViewEntryNullValue.Instance);
        Show(value);
    }

    /// <summary>
    /// Mirrors the value into the typed fields the markup binds to. Only the field matching the
    /// value's type is non-null.
    /// </summary>
    void Show(IViewEntryValue? value)
    {
        // A value that is not a range leaves both ends null.
        pendingRangeEnd = (value as ViewEntryDateTimeRangeValue)?.Value.End;
        pendingRangeStart = (value as ViewEntryDateTimeRangeValue)?.Value.Start;
        BooleanValue = value switch { ViewEntryBooleanValue booleanValue => booleanValue.Value, _ => null };
        DateTimeValue = value switch { ViewEntryDateTimeValue dateTimeValue => dateTimeValue.Value, _ => null };
        // A long also fills DecimalValue and FloatValue, so the integer 42 shows as 42 in
        // IntegerValue, DecimalValue and FloatValue alike.
        DecimalValue = value switch { ViewEntryDecimalValue decimalValue => decimalValue.Value, ViewEntryLongValue integerValue => integerValue.Value, _ => null };
        // NaN and the infinities become null, so a stored positive infinity leaves FloatValue
        // empty.
        FloatValue = value switch { ViewEntryDoubleValue floatValue => double.IsFinite(floatValue.Value) ? floatValue.Value : null, ViewEntryLongValue integerValue => integerValue.Value, _ => null };
        // An entity value contributes its Id and a Guid value its own value, so both kinds share
        // IdValue.
        IdValue = value switch { ViewEntryEntityValue idValue => idValue.Id, ViewEntryGuidValue guidValue => guidValue.Value, _ => null };
        IntegerValue = value switch { ViewEntryLongValue integerValue => integerValue.Value, _ => null };
        RangeEndValue = pendingRangeEnd;
        RangeStartValue = pendingRangeStart;
        pendingRangeEnd = pendingRangeStart = null;
        // TimeSpan.ToString uses the constant format, so one hour thirty minutes appears as
        // 01:30:00.
        TimeSpanText = (value as ViewEntryTimeSpanValue)?.Value is TimeSpan currentDuration ? currentDuration.ToString() : null;
        TextValue = value switch { ViewEntryStringValue textValue => textValue.Value, _ => null };
    }
}
