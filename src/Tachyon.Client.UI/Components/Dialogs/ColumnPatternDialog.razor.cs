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
public partial class ColumnPatternDialog : ReactiveComponentBase
{
    /// <summary>
    /// Maps each data type to the built-in type used for it; data types absent from this map have
    /// no entry and a lookup for them fails.
    /// </summary>
    static readonly IReadOnlyDictionary<DataType, BuiltInType> entityTypes = new Dictionary<DataType, BuiltInType>
    {
        [DataType.Person] = BuiltInType.Person,
        [DataType.WorkItem] = BuiltInType.WorkItem,
        [DataType.Assignment] = BuiltInType.Assignment,
        [DataType.TimeSlice] = BuiltInType.TimeSlice,
        [DataType.Trait] = BuiltInType.Trait,
        [DataType.ListValue] = BuiltInType.ListValue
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
        // Anything but an explicit yes, including dismissing the box (null), cancels the deletion.
        if (await DialogService.ShowMessageBox("Delete This Pattern?", "Deletion cannot be undone.", yesText: "Delete", cancelText: "Cancel") is not true)
            return;
        // Without a session only the local list is changed after confirmation.
        if (ClientSession is not null)
            await ClientSession.DeleteFormulaPatternAsync(pattern.Id);
        patterns.Remove(pattern);
    }

    [Inject]
    IDialogService DialogService { get; set; } = null!;

    /// <summary>
    /// Starts answering the pattern's questions.
    /// </summary>
    void StartApplyingPattern(FormulaPattern pattern) => Watch(StartApplying!(pattern), out application);

    protected override void OnInitialized()
    {
        patterns.AddRange(Patterns);
        // Modifying starts from the application given; creating starts from the list of patterns.
        Watch(Application, out application);
    }

    void HandleOkOnClick(bool customize) => MudDialog.Close(DialogResult.Ok(new ColumnPatternDialogResult { Application = application, Customize = customize }));
}
