/*
 * Holds a view entry and a perspective as parameters. SetParametersAsync applies each update, but
 * passes it to the base component only on the first update or when either reference changed.
 * Updates carrying the same two objects therefore run no lifecycle methods.
 */
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

public partial class ViewPerspectiveEntryControl : ReactiveComponentBase
{
    bool areParametersSet;

    [Parameter] public IViewEntry? Entry { get; set; }

    [Parameter] public IViewPerspective? Perspective { get; set; }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        var previousEntry = Entry;
        var previousPerspective = Perspective;

        parameters.SetParameterProperties(this);

        if (areParametersSet && ReferenceEquals(Entry, previousEntry) && ReferenceEquals(Perspective, previousPerspective))
            return Task.CompletedTask;

        areParametersSet = true;

        return base.SetParametersAsync(parameters);
    }
}
