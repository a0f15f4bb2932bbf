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
using Tachyon.Client.Components.Dialogs.Internal;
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
        static readonly IReadOnlyList<DataType> parameterDataTypes = [DataType.Text, DataType.Whole, DataType.Decimal, DataType.True, DataType.Duration, DataType.Date, DataType.Moment];

        FormulaLabels labels = default!;
        bool areLabelsInitialized;
        bool isAddingColumnStarted;
        bool isCommitting;
        DataType newParameterDataType = DataType.Text;
        string newParameterName = "";
        Guid? newParameterTraitId;
        readonly Dictionary<IViewEditorColumn, (IFormulaNode Recognition, bool IsUnderlined)> recognitions = [];

        /// <summary>
        /// A name must be non-blank, well-formed for a parameter and accepted by the editor, so an
        /// empty or already-used name leaves the add button disabled.
        /// </summary>
        bool CanAddParameter => !string.IsNullOrWhiteSpace(newParameterName) && ViewEditorParameter.IsValidName(newParameterName) && Editor.IsValidParameterName(newParameterName);

        /// <summary>
        /// Commit requires valid column and parameter names, no column name starting with the state
        /// sigil (compared ignoring case), and no column or parameter sharing the view's own name.
        /// </summary>
        bool CanCommit => ViewEditorColumn.AreValidNames(Editor.Columns.Select(column => column.Name)) && Editor.Columns.All(column => !column.Name.EmptyIfNull().StartsWithIgnoringCase(Sigil.State))
            && ViewEditorParameter.AreValidNames(Editor.Parameters.Select(parameter => parameter.Name))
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

        string Name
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
            var name = Editor.NextColumnName();
            var provider = ClientSession;
            var editor = Editor;
            // The callback closes the dialog once trait lookups finish, so a generated formula
            // ends the dialog there; only a blank formula falls through to the close after the
            // await.
            var (formula, resolvedImplicitDependencies, _) = await FormulaGenerator.GenerateAsync(async (node, traitDepends) =>
            {
                _ = await labels.GetEntityNameDictionaryAsync(node.OfType<ProvisionalEntityIdentifierFormulaNode>().Select(node => node.Identifier), true);
                // The trait lookups run without being awaited; the continuation reads their result
                // as the column's persistence problem.
                _ = Task.WhenAll(node.OfType<ProvisionalTraitIdentifierFormulaNode>().Where(node => node.Trait.Category is TraitCategory.Collection or TraitCategory.Variation).Select(node => provider.FindTraitAsync(node.Trait.Id))).ContinueWithSameOrDefaultContext(processProvisionalTraitIdentifiersTask =>
                {
                    // Maps each persisted, single-valued or aggregated section trait to its column
                    // name; a missing column name becomes empty, and no persistence gives an empty
                    // map.
                    var columnNamesByTraitId = provider.Persistence?.SectionTraits.Values.Where(sectionTrait => sectionTrait.Trait.Category is TraitCategory.Persisted && sectionTrait.Persistence is TraitPersistence.Single or TraitPersistence.Static or TraitPersistence.Sum or TraitPersistence.Minimum or TraitPersistence.Maximum or TraitPersistence.Average)
                        .ToImmutableDictionaryOrWithDefaultIfNull(sectionTrait => sectionTrait.Trait.Id, sectionTrait => sectionTrait.ColumnName ?? "") ?? ImmutableDictionary<Guid, string>.Empty;
                    var persistence = new TraitPersistence.Dictionary<string>(columnNamesByTraitId);
                    // Isolates only persisted traits that have no column yet, skipping the
                    // timeframe trait; these tasks are started but not awaited.
                    _ = Task.WhenAll(traitDepends.OfType<PersistedTrait>().Where(trait => trait.Persistence is TraitPersistence.Single or TraitPersistence.Static or TraitPersistence.Sum or TraitPersistence.Minimum or TraitPersistence.Maximum or TraitPersistence.Average && !columnNamesByTraitId.ContainsKey(trait.Id) && trait.Id != Trait.Timeframe!.Id)
                        .Select(trait => persistence.IsolateTraitAsync(trait)));
                    var traits = traitDepends.OfType<Trait>();
                    var traitsAllowedInCollections = traits.Where(trait => trait.AreCollectionsAllowed).ToImmutableArray();
                    var traitsNotAllowedInCollections = traits.Except(traitsAllowedInCollections).ToImmutableArray();
                    // Traits that disallow collections are carried on the result only when some
                    // exist, so the caller sees an empty list as absent.
                    if (traitsNotAllowedInCollections.Any())
                        MudDialog?.Close(DialogResult.Ok(new ViewEditorDialogResult(new ViewEditorColumn()
                        {
                            Name = name,
                            Formula = editor.ProvisionalColumns.FirstOrDefault(column => string.Equals(column.Name, name, StringComparison.CurrentCultureIgnoreCase))?.Formula,
                            PersistenceProblem = processProvisionalTraitIdentifiersTask.Result,
                            TraitsNotAllowedInCollections = traitsNotAllowedInCollections
                        })));
                    else
                        MudDialog?.Close(DialogResult.Ok(new ViewEditorDialogResult(new ViewEditorColumn()
                        {
                            Name = name,
                            Formula = editor.ProvisionalColumns.FirstOrDefault(column => string.Equals(column.Name, name, StringComparison.CurrentCultureIgnoreCase))?.Formula,
                            PersistenceProblem = processProvisionalTraitIdentifiersTask.Result
                        })));
                });
            });
            // A blank formula means the generator produced nothing to wait for, so the dialog
            // closes here with an empty formula and the resolved implicit dependencies.
            if (string.IsNullOrWhiteSpace(formula))
                MudDialog?.Close(DialogResult.Ok(new ViewEditorDialogResult(new ViewEditorColumn { Name = name, Formula = "", ImplicitDependencies = resolvedImplicitDependencies })));
        }

        async Task HandleAddParameterOnClickAsync()
        {
            if (CanAddParameter)
            {
                Editor.AddParameter(newParameterName, newParameterDataType, newParameterTraitId);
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
            var breakdown = recognitions.TryGetValue(column, out var recognition) ? recognition.Recognition : Editor.BreakDown(column.Formula.EmptyIfWhiteSpace());
            recognitions.Remove(column);
            var result = await DialogService.ShowAsync<ColumnPatternDialog>(L("Pattern Resolver Title"), new DialogParameters {
                [nameof(ColumnPatternDialog.Breakdown)] = breakdown,
                [nameof(ColumnPatternDialog.ClientSession)] = ClientSession,
                [nameof(ColumnPatternDialog.Column)] = column,
                [nameof(ColumnPatternDialog.Editor)] = Editor
            }, BlazorFramework.DialogOptions(new() { MaxWidth = MaxWidth.Small }).WithWidth(MaxWidth.Small)).GetReturnValueAsync<ColumnPatternDialogResult>();
            // The formula changes only when the pattern dialog returns both a repattern and a
            // builder; any other result, including cancel, just re-renders.
            if (result is { Repattern: string repattern, FormulaBuilder: IFormulaBuilder formulaBuilder })
                column.Formula = repattern;
            else
                await InvokeAsync(StateHasChanged);
        }

        async Task HandleDeleteParameterOnClickAsync(IViewEditorParameter parameter)
        {
            // Deletion needs both user confirmation and the editor's agreement before
            // re-rendering.
            if (await MudDialog.DeleteConfirmationAsync(DialogService, this, parameter.Name) && Editor.DeleteParameter(parameter))
                StateHasChanged();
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
                    MudDialog!.Close(DialogResult.Ok(new ViewEditorDialogResult(labels.EntityNameETag)));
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
            _ = await DialogService.ShowAsync<UpgradeDialog>(L("Save As Pattern Title"), new DialogParameters {
                [nameof(UpgradeDialog.ClientSession)] = ClientSession, [nameof(UpgradeDialog.Message)] = L("Upgrade To Save As Pattern")
            }, BlazorFramework.DialogOptions(new() { MaxWidth = MaxWidth.Small }).WithWidth(MaxWidth.Small));
        }

        /// <inheritdoc/>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
                _ = Editor.AsINotifyPropertyChanged().ListenPropertyChanged(async (sender, e) => await InvokeAsync(StateHasChanged));
        }

        /// <inheritdoc/>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            if (IsAddingColumn)
                _ = Task.Delay(100).ContinueWith(async _ => await InvokeAsync(HandleAddColumnOnClickAsync));
            areLabelsInitialized = true;
        }
    }
}
