/*
 * Holds a view column and a view entry as parameters. SetParametersAsync applies each update and
 * passes it to the base component only on the first update or when either reference changed. The
 * comparison is by reference, so an equal but distinct column still counts as a change.
 */
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

public partial class ViewPerspectiveEntryValueControl : ReactiveComponentBase
{
    bool areParametersSet;

    EntryValueBinder? binder;
    IViewColumn? boundColumn;
    IViewEntry? boundEntry;

    [Parameter] public IViewColumn? Column { get; set; }

    [Parameter] public IViewEntry? Entry { get; set; }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        var previousColumn = Column;
        var previousEntry = Entry;

        parameters.SetParameterProperties(this);

        if (areParametersSet && ReferenceEquals(Column, previousColumn) && ReferenceEquals(Entry, previousEntry))
            return Task.CompletedTask;

        areParametersSet = true;

        return base.SetParametersAsync(parameters);
    }
}
