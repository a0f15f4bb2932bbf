using Epiforge.Extensions.Blazor;
using Epiforge.Extensions.Collections.Immutable;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;

namespace Tachyon.Client.Components.Dialogs
{
    /// <summary>
    /// A dialog for editing the columns and their formulas in a view.
    /// </summary>
    public partial class ViewEditorDialog : ReactiveComponentBase
    {
        /// <summary>
        /// Offered as the choices for a new parameter's type; only these types can be given to a
        /// parameter added here.
        /// </summary>
        static readonly IReadOnlyList<DataType> parameterDataTypes = [DataType.SingleLineText, DataType.Integer, DataType.Decimal, DataType.Boolean, DataType.TimeSpan, DataType.DateTime, DataType.DateTimeRange];

        FormulaLabels labels = default!;
        bool areLabelsInitialized;
        bool isAddingColumnStarted;
        bool isCommitting;
        DataType newParameterDataType = DataType.SingleLineText;
        string newParameterName = "";
        Guid? newParameterTraitId;
        readonly Dictionary<IViewEditorColumn, IFormulaPatternApplication?> recognitions = [];

        /// <summary>
        /// A name must be non-blank and not used by another parameter, so an
        /// empty or already-used name leaves the add button disabled.
        /// </summary>
        bool CanAddParameter => !string.IsNullOrWhiteSpace(newParameterName) && Editor.Parameters.All(parameter => parameter.Name != newParameterName);

        /// <summary>
        /// Commit requires a valid editor (a name, valid formulas, columns and parameters), and no
        /// column or parameter sharing the view's own name.
        /// </summary>
        bool CanCommit => Editor.IsValid && !isCommitting
            && Editor.Columns.All(column => column.Name != Editor.Name) && Editor.Parameters.All(parameter => parameter.Name != Editor.Name);

        /// <summary>
        /// The client session.
        /// </summary>
        [Parameter]
        public IClientSession ClientSession { get; set; } = default!;

        /// <summary>
        /// The editor.
        /// </summary>
        [Parameter]
        public IViewEditor Editor { get; set; } = default!;

        /// <summary>
        /// Indicates whether a new column should be started for editing.
        /// </summary>
        [Parameter]
        public bool IsAddingColumn { get; set; }

        [CascadingParameter]
        IMudDialogInstance? MudDialog { get; set; }

        string? Name
        {
            get => Editor.Name;
            set => Editor.Name = value;
        }

        [Inject]
        IDialogService DialogService { get; set; } = default!;

        [Inject]
        IBlazorFramework BlazorFramework { get; set; } = default!;

        async Task HandleAddColumnOnClickAsync()
        {
            isAddingColumnStarted = true;
            var editor = Editor;
            // The column comes from a column pattern; Customize opens the new column's formula in
            // the formula builder at once.
            var result = await DialogService.ShowColumnPatternDialogAsync(BlazorFramework, ClientSession, editor, null!, labels);
            if (result.Application is { } application)
            {
                var column = editor.CreateColumn(application);
                var builder = column.Display.StartBuilding();
                if (result.Customize && await DialogService.ShowFormulaBuilderDialogAsync(BlazorFramework, builder, column.Display.StartTyping(labels), column.Name ?? "Column", "The formula the column shows for each entry.", labels) && builder.Formula is { } formula)
                    column.Display.Value = formula;
            }
            await InvokeAsync(StateHasChanged);
        }

        async Task HandleAddParameterOnClickAsync()
        {
            if (CanAddParameter)
            {
                Editor.CreateParameter(newParameterName, newParameterDataType, newParameterTraitId);
                // Clearing the name keeps the data type and trait for the next parameter while
                // making CanAddParameter false until a new name is typed.
                newParameterName = "";
                await InvokeAsync(StateHasChanged);
            }
        }

        async Task HandleChangeAnswersOnClickAsync(IViewEditorColumn column)
        {
            // A cached recognition is used once and dropped, so the next open breaks the formula
            // down again.
            var breakdown = recognitions.TryGetValue(column, out var recognition) ? recognition : column.Display.Recognize();
            recognitions.Remove(column);
            var result = await DialogService.ShowColumnPatternDialogAsync(BlazorFramework, ClientSession, Editor, breakdown!, labels);
            // The formula changes only when the pattern dialog returns an application; any other
            // result, including cancel, just re-renders.
            if (result is { Application: IFormulaPatternApplication application })
                column.Display.Apply(application);
            await InvokeAsync(StateHasChanged);
        }

        async Task HandleDeleteParameterOnClickAsync(IViewEditorParameter parameter)
        {
            // Deletion needs both user confirmation and the editor's agreement before
            // re-rendering.
            if (await DialogService.ShowMessageBox("Delete Parameter", $"Delete the parameter “{parameter.Name}”?", yesText: "Delete", cancelText: "Cancel") is true)
            {
                parameter.Delete();
                StateHasChanged();
            }
        }

        async Task HandleOkOnClickAsync()
        {
            // Reset in finally so a failed or throwing commit never leaves the dialog stuck in the
            // committing state.
            isCommitting = true;
            try
            {
                var editor = Editor;
                // Runs on the thread pool with the editor captured in a local; a false result
                // keeps the dialog open and re-renders to show the state.
                if (await Task.Run(() => editor.CommitAsync()))
                    MudDialog!.Close(DialogResult.Ok(editor.ViewId));
                else
                    await InvokeAsync(StateHasChanged);
            }
            finally
            {
                isCommitting = false;
            }
        }

        async Task HandleSaveAsPatternOnClickAsync(IViewEditorColumn column)
        {
            _ = await DialogService.ShowSavePatternDialogAsync(BlazorFramework, ClientSession, Editor.StartDraftingColumnPattern(column), labels);
        }

        /// <inheritdoc/>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
                Watch(Editor, out _);
        }

        /// <inheritdoc/>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            labels = new FormulaLabels(ClientSession, Editor);
            await labels.InitializeAsync();
            if (IsAddingColumn)
                _ = Task.Delay(100).ContinueWith(async _ => await InvokeAsync(HandleAddColumnOnClickAsync));
            areLabelsInitialized = true;
        }
    }
}
