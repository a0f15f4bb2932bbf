// The dialog extensions of the view perspective control's actions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Humanizer;
using MudBlazor;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Actions;
using Tachyon.Services.Editors;
using Tachyon.Services.Epiforge;
using Tachyon.Services.Formulas;
using static Tachyon.Client.Components.Dialogs.Dialogs;

namespace Tachyon.Client.Components.Dialogs;

public static partial class DialogExtensions
{
    extension(IDialogService dialogService)
    {
        // An action's result is shown in the information dialog: the rows it wrote and those it skipped, by reason.
        public Task ShowActionResultDialogAsync(string actionName, ActionInvocationResult result, int rowCount, string rowScopeText) =>
            dialogService.ShowInfoDialogAsync(actionName, $"Wrote {result.WrittenRowIds.Count} of {rowScopeText.ToQuantity(rowCount)}."
                + string.Concat(result.SkippedRows.GroupBy(row => row.Value).Select(skipped => $"\n{skipped.Count()} skipped: {skipped.Key.Humanize()}.")));
    }
}
