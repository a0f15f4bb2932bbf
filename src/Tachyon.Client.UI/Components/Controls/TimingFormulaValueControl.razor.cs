/*
 * Blazor component that shows one timing formula value of the chosen kind for a client session and
 * forwards clicks to its OnClick callback. Its static Format turns a view entry value into text,
 * and the switch picker uses it to label its choices. For example, a length of 1 day, 2 hours, 3
 * minutes and 4 seconds shows as 26:03:04, because whole hours are not wrapped into days.
 */
using System.Threading.Tasks;
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Tachyon.Data;
using Tachyon.Services;

namespace Tachyon.Client.Components.Controls;

public partial class TimingFormulaValueControl : ReactiveComponentBase
{
    private bool areParametersSet;
    private IClientSession clientSession;
    private TimingFormulaKind kind;
    private EventCallback<MouseEventArgs> onClick;

    [Parameter]
    public IClientSession ClientSession { get => clientSession; set => clientSession = value; }

    [Parameter]
    public TimingFormulaKind Kind { get => kind; set => kind = value; }

    [Parameter]
    public EventCallback<MouseEventArgs> OnClick { get => onClick; set => onClick = value; }

    Task HandleOnClickAsync(MouseEventArgs e) =>
        OnClick.InvokeAsync(e);

    /// <summary>
    /// The value renders again whenever the session's timing values change.
    /// </summary>
    protected override void OnParametersSet() =>
        Watch(ClientSession, out clientSession);

    /// <summary>
    /// The text a timing formula's value shows: an entity by its label, a length as hours, minutes and seconds.
    /// </summary>
    public static string Format(IViewEntryValue? value) => value switch
    {
        null or ViewEntryNullValue => string.Empty,
        ViewEntryEntityValue entity => entity.Label,
        ViewEntryTimeSpanValue { Value: var length } => $"{(int)length.TotalHours}:{length:mm\\:ss}",
        ViewEntryFaultValue fault => fault.Message,
        _ => Convert.ToString(value.AsObject, System.Globalization.CultureInfo.CurrentCulture) ?? string.Empty
    };

    public override Task SetParametersAsync(ParameterView parameters)
    {
        var oldClientSession = ClientSession;
        var oldKind = Kind;

        // The new values, including OnClick, are assigned before the comparison, so a changed
        // callback is kept even when rendering is skipped.
        parameters.SetParameterProperties(this);

        // After the first call, an unchanged session reference and kind skip
        // base.SetParametersAsync, so OnParametersSet and the render after it do not run again.
        if (areParametersSet && ReferenceEquals(ClientSession, oldClientSession) && Kind == oldKind)
            return Task.CompletedTask;

        areParametersSet = true;

        return base.SetParametersAsync(parameters);
    }
}
