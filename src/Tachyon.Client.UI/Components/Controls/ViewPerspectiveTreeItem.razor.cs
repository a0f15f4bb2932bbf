/*
 * Filters parameter sets for a perspective tree item: the base parameter pipeline runs on the
 * first set, and later only when the icon, icon color, context-target flag or perspective
 * reference changes.
 */
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

public partial class ViewPerspectiveTreeItem : ReactiveComponentBase
{
    bool areParametersSet;

    [Parameter] public string? Icon { get; set; }

    [Parameter] public Color IconColor { get; set; }

    [Parameter] public bool IsContextTarget { get; set; }

    [Parameter] public IViewPerspective Perspective { get; set; } = default!;

    /// <summary>
    /// Icon and color use value equality while the perspective uses reference equality; any
    /// difference re-renders the item.
    /// </summary>
    public override Task SetParametersAsync(ParameterView parameters)
    {
        // The old values are captured before SetParameterProperties overwrites them, so they can
        // be compared after assignment.
        var previousIcon = Icon;
        var previousIconColor = IconColor;
        var previousIsContextTarget = IsContextTarget;
        var previousPerspective = Perspective;

        parameters.SetParameterProperties(this);

        if (areParametersSet && Icon == previousIcon && IconColor == previousIconColor && IsContextTarget == previousIsContextTarget && ReferenceEquals(Perspective, previousPerspective))
            return Task.CompletedTask;

        // Set only after the check, so the first call always reaches the base pipeline, even with
        // default values.
        areParametersSet = true;

        return base.SetParametersAsync(parameters);
    }
}
