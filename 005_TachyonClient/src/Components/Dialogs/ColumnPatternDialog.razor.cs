using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Diagnostics;
using Tachyon.Client.Components.Controls;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Formulas;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
/// Lets the user create or modify column formula patterns.
/// </summary>
public class ColumnPatternDialog : ReactiveComponentBase
{
    /// <summary>
    /// Maps each data type to the built-in type used for it; data types absent from this map have
    /// no entry and a lookup for them fails.
    /// </summary>
    static readonly IReadOnlyDictionary<DataType, BuiltInType> entityTypes = new Dictionary<DataType, BuiltInType>
    {
        [DataType.Text] = BuiltInType.Text,
        [DataType.Switch] = BuiltInType.Switch,
        [DataType.Date] = BuiltInType.Date,
        [DataType.Time] = BuiltInType.Time,
        [DataType.Percent] = BuiltInType.Percent,
        [DataType.Money] = BuiltInType.Money,
        [DataType.Stars] = BuiltInType.Stars
    };
    static readonly Guid? newParameter = null;
    IFormulaPatternApplication? application;
    readonly List<FormulaPattern> patterns = [];

    /// <summary>
    /// The formula pattern application.
    /// </summary>
    [Parameter]
    public IFormulaPatternApplication? Application { get; set; }

    /// <summary>
    /// The active client session.
    /// </summary>
    [Parameter]
    public IClientSession? ClientSession { get; set; }

    /// <summary>
    /// With no application supplied, the dialog is in creating mode rather than modifying an
    /// existing application.
    /// </summary>
    bool IsCreating => Application is null;

    /// <summary>
    /// The dialog icon.
    /// </summary>
    [Parameter]
    public string? Icon { get; set; }

    /// <summary>
    /// The workspace item labels.
    /// </summary>
    [Parameter]
    public FormulaLabels? Labels { get; set; }

    [CascadingParameter]
    IMudDialogInstance MudDialog { get; set; } = null!;

    /// <summary>
    /// The noun.
    /// </summary>
    [Parameter]
    public string? Noun { get; set; }

    /// <summary>
    /// The formula patterns to apply.
    /// </summary>
    [Parameter]
    public IReadOnlyList<FormulaPattern> Patterns { get; set; } = [];

    /// <summary>
    /// Begins applying another pattern.
    /// </summary>
    [Parameter]
    public Func<FormulaPattern, IFormulaPatternApplication>? StartApplying { get; set; }

    /// <summary>
    /// Deletes a pattern after confirmation, removing it from the inference engine first and then
    /// from the local list, so the list only changes once the engine delete has completed.
    /// </summary>
    async Task HandleDeletePatternOnClickAsync(FormulaPattern pattern)
    {
        // Without a session the package check and the engine delete are both skipped, and only the
        // local list is changed after confirmation.
        if (ClientSession is not null)
        {
            // Captured in a local so the query lambdas compare against the same session even if
            // the parameter is reassigned while awaiting.
            var clientSession = ClientSession;
            // Deletion is refused silently when any application of the pattern sits on a column
            // whose collection belongs to neither the loaded nor the activated package.
            if (!await clientSession.LoadedPackage.Reference<bool>(pattern).Include(p => p.Applications.Select(a => a.Column.ParentCollection)).Select(p => !p.Applications.Any(a => a.Column.ParentCollection.Package != clientSession.LoadedPackage && a.Column.ParentCollection.Package != clientSession.ActivatedPackage))())
                return;
        }
        // Anything but an explicit yes, including dismissing the box (null), cancels the deletion.
        if (await DialogService.ShowMessageBoxAsync("Delete This Pattern?", "Deletion cannot be undone without exiting the editor without saving changes.", yesText: "Delete", noText: "Cancel") is not true)
            return;
        if (ClientSession is not null)
            await ClientSession.InferenceEngine.DeletePatternAsync(pattern);
        patterns.Remove(pattern);
    }

    [Inject]
    IDialogService DialogService { get; set; } = null!;
}
