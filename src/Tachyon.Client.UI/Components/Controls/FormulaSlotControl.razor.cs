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
    public partial class FormulaSlotControl : ReactiveComponentBase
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
            var dataValue = await DialogService.ShowFormulaChoiceDialogAsync(BlazorFramework, slot, Labels);
            if (Slot == slot)
            {
                // A choice shapes the slot (a function call, a quote or a placed node); a node the
                // dialog built, such as a literal, is set as it is, and nothing leaves the slot alone.
                if (dataValue is FormulaBuilderChoice choice)
                    slot.Choose(choice);
                else if (dataValue is IFormulaNode node)
                    slot.Set(node);
                InvokeAsync(StateHasChanged).Forget();
            }
        }

        [Inject]
        IDialogService DialogService { get; set; }

        [Inject]
        IBlazorFramework BlazorFramework { get; set; }
    }
}
