/*
 * Reactive component whose only parameter is a formula builder slot.
 */
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Formulas;

namespace Tachyon.Client.Components.Controls
{
    public partial class FormulaHelpControl : ReactiveComponentBase
    {
        [Parameter]
        public IFormulaBuilderSlot Slot { get; set; }
    }
}
