/*
 * Presents one view parameter's value within a perspective. SetParametersAsync lets an update
 * reach the base lifecycle only on the first update or when the client session, parameter or
 * perspective reference changed. OnParametersSetAsync then records the new parameter and
 * perspective pair and hands the perspective's parameter values to Watch. CurrentValue reads the
 * recorded pair, looking the parameter up by Id.
 */
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

public partial class ViewPerspectiveParameterChip : ReactiveComponentBase
{
    readonly EntryValueBinderCache entryValueBinders = new();

    bool areParametersSet;
    bool isOpen;
    IViewPerspectivePager? pager;
    IViewParameter? parameterizedParameter;
    IViewPerspective? parameterizedPerspective;

    [Parameter] public IClientSession? ClientSession { get; set; }

    /// <summary>
    /// The perspective's value of the parameter; a parameter without one shows the null value.
    /// </summary>
    IViewEntryValue CurrentValue => parameterizedPerspective?.ParameterValues.TryGetValue(parameterizedParameter!.Id, out var value) == true ? value : ViewEntryNullValue.Instance;

    [Parameter] public IViewParameter? Parameter { get; set; }

    [Parameter] public IViewPerspective? Perspective { get; set; }

    /// <summary>
    /// The tracked parameter and perspective are refreshed only when either reference differs;
    /// the chip follows the perspective's parameter values.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // Compared by reference, so a new perspective instance with equal content is still adopted
        // and watched.
        if (!ReferenceEquals(Parameter, parameterizedParameter) || !ReferenceEquals(Perspective, parameterizedPerspective))
        {
            // Both parameters must be supplied; a null Perspective throws when its ParameterValues
            // is read below.
            parameterizedParameter = Parameter!;
            parameterizedPerspective = Perspective!;
            Watch(parameterizedPerspective.ParameterValues, out _);
        }
    }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        var previousClientSession = ClientSession;
        var previousParameter = Parameter;
        var previousPerspective = Perspective;

        parameters.SetParameterProperties(this);

        // ClientSession is compared too, so a new session alone reruns the lifecycle, while
        // OnParametersSetAsync keeps its recorded pair.
        if (areParametersSet && ReferenceEquals(ClientSession, previousClientSession) && ReferenceEquals(Parameter, previousParameter) && ReferenceEquals(Perspective, previousPerspective))
            return Task.CompletedTask;

        areParametersSet = true;

        return base.SetParametersAsync(parameters);
    }
}
