using System.Linq;
using System.Threading.Tasks;
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Tachyon.Client.Components.Dialogs;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;

namespace Tachyon.Client.Components.Controls
{
    /// <summary>
    /// Shows one formula slot and lets the user choose its value through a dialog.
    /// </summary>
    public class FormulaSlotControl : ReactiveComponentBase
    {
        [Parameter]
        public FormulaLabels Labels { get; set; }

        [Parameter]
        public bool ReadOnly { get; set; }

        [Parameter]
        public IFormulaBuilderSlot Slot { get; set; }

        [Parameter]
        public string Suffix { get; set; }

        async Task HandleChooseOnClickAsync()
        {
            // The slot is captured so the chosen value is only written if the same slot is still
            // shown when the dialog closes.
            var slot = Slot;
            var value = slot.Value;
            object newValue = null;
            switch (value)
            {
                case ConstantFormulaToken constantToken:
                    newValue = constantToken.Value;
                    break;
                case IdFormulaToken idToken:
                    // With a suffix, date and time identifiers become a duration on that
                    // identifier; without one, a boolean identifier becomes true only when it
                    // names the built-in True.
                    if (!string.IsNullOrEmpty(Suffix))
                        switch (idToken.DataType)
                        {
                            case DateOnlyDataType:
                            case DateTimeOffsetDataType:
                            case TimeOnlyDataType:
                                newValue = new FormulaDuration(Suffix, idToken);
                                break;
                        }
                    else
                        switch (idToken.DataType)
                        {
                            case BooleanDataType:
                                newValue = slot.Editor.FindBuiltInType(idToken.Name) == BuiltInType.True;
                                break;
                        }
                    break;
            }
            var dataValue = await DialogService.ChooseValueAsync(AppResources.ChooseValueEllipsis, value, true, true, true, null, this is IEntityEditorParameterizedField parameterizedField ? parameterizedField.GetAvailableFieldIndexes().ToArray() : null, newValue);
            if (Slot == slot)
            {
                // Formula tokens are stored as they are; any other non-null value is wrapped as a
                // constant token typed from the value, and null clears the slot.
                slot.Value = dataValue as IFormulaToken ?? (IFormulaToken)(dataValue is null ? null : new ConstantFormulaToken(dataValue, BlazorFramework.DataTypes.From(dataValue).Iri));
                InvokeAsync(StateHasChanged).Forget();
                // Restarts the layout's debouncer so the change gets applied after edits pause.
                BlazorFramework.MainLayout.StartOrResetApplyParametersDebouncer();
            }
        }

        [Inject]
        IDialogService DialogService { get; set; }

        [Inject]
        IBlazorFramework BlazorFramework { get; set; }
    }
}
