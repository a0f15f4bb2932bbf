using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

public class ViewPerspectiveParameterChip : ReactiveComponentBase
{
    readonly EntryValueBinderCache entryValueBinders = new();

    bool areParametersSet;
    bool isOpen;
    IViewPerspectivePager? pager;
    IViewParameter? parameterizedParameter;
    IViewPerspective? parameterizedPerspective;

    [Parameter] public IClientSession? ClientSession { get; set; }

    /// <summary>
    /// Throws if the pager has no current entry or the column is missing, so read it only after the
    /// pager is loaded.
    /// </summary>
    IViewEntryValue CurrentValue => pager!.CurrentEntry![parameterizedParameter!.Column]!;

    [Parameter] public IViewParameter? Parameter { get; set; }

    [Parameter] public IViewPerspective? Perspective { get; set; }

    /// <summary>
    /// The pager is fetched on every real parameter change, and the tracked parameter and
    /// perspective are refreshed only when either reference differs.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        pager = await ClientSession!.GetViewPerspectivePagerAsync(Perspective!);

        if (!ReferenceEquals(Parameter, parameterizedParameter) || !ReferenceEquals(Perspective, parameterizedPerspective))
        {
            parameterizedParameter = Parameter!;
            parameterizedPerspective = Perspective!;
        }
    }

    /// <summary>
    /// Repeated sets with the same session, parameter and perspective references return without
    /// running OnParametersSetAsync again.
    /// </summary>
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
}
