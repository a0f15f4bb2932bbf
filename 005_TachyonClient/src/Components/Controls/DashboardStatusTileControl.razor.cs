using System.Threading.Tasks;
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Tachyon.Client.Models;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Statuses;

namespace Tachyon.Client.Components.Controls
{
    /// <summary>
    /// Tile showing one person's status, with buttons to edit its alerting settings and to remove
    /// it from the dashboard.
    /// </summary>
    public class DashboardStatusTileControl : ReactiveComponentBase
    {
        bool areParametersSet, isChangingAlerting;

        [Parameter]
        public IClientSession ClientSession { get; set; }

        [Parameter]
        public IPersonStatus PersonStatus { get; set; }

        [Parameter]
        public EventCallback<IDashboardTile> Remove { get; set; }

        [Parameter]
        public DashboardStatusTile Tile { get; set; }

        [Inject]
        IDialogService DialogService { get; set; }

        async Task HandleAlertingOnClickAsync()
        {
            if (Tile is null)
                return;
            // Tile and session are captured before the dialog opens, so the update goes to the
            // tile that was clicked even if parameters change while the dialog is open.
            var tile = Tile;
            var clientSession = ClientSession;
            var alertingOption = Alerting.GetOption(tile.Alerting);
            // Set before the dialog opens so the markup can reflect that an alerting change is in
            // progress; the finally block always clears it, even on cancel or failure.
            isChangingAlerting = true;
            StateHasChanged();
            try
            {
                // With no stored alerting option, the dialog opens with everything off and Info
                // severity.
                var dialogParameters = new DialogParameters<AlertingSettingsDialog>
                {
                    { dialog => dialog.ClientSession, clientSession },
                    { dialog => dialog.AlertsOnValueChange, alertingOption?.AlertsOnValueChange ?? false },
                    { dialog => dialog.NotificationsFilterText, alertingOption?.NotificationsFilterText },
                    { dialog => dialog.NotificationsSeverity, alertingOption?.NotificationsSeverity ?? NotificationsSeverity.Info },
                    { dialog => dialog.ShowNotification, alertingOption?.ShowNotification ?? false },
                    { dialog => dialog.ShowPlatformNotification, alertingOption?.ShowPlatformNotification ?? false }
                };
                var dialog = await DialogService.ShowAsync<AlertingSettingsDialog>(AppResources.EditAlerting, dialogParameters, AlertingSettingsDialog.DialogOptions);
                var dialogResult = await dialog.Result;
                // A null result, a cancel or data of any other type leaves the tile unchanged.
                if (dialogResult is not null && !dialogResult.Canceled && dialogResult.Data is AlertingSettingsDialogData alertingSettings)
                {
                    tile = await clientSession.GetClientEditSessionDataAccess().UpdateAlertingAsync(tile.DashboardPagelet, tile, alertingSettings);
                    // The updated tile is assigned through the dispatcher because this
                    // continuation may resume after other parameter updates.
                    InvokeAsync(() => Tile = tile).Forget();
                }
            }
            finally
            {
                isChangingAlerting = false;
                StateHasChanged();
            }
        }

        Task HandleRemoveOnClickAsync() => Tile is not null ? Remove.InvokeAsync(Tile) : Task.CompletedTask;

        /// <summary>
        /// Skips the base call, and so a re-render, when the parent passes the same session, status
        /// and an equal tile after the first set.
        /// </summary>
        public override Task SetParametersAsync(ParameterView parameters)
        {
            var originalClientSession = ClientSession;
            var originalPersonStatus = PersonStatus;
            var originalTile = Tile;

            parameters.SetParameterProperties(this);

            // Session and status are compared by reference, the tile with Equals, so an equal but
            // distinct tile still counts as unchanged.
            if (areParametersSet &&
                ClientSession == originalClientSession &&
                PersonStatus == originalPersonStatus &&
                Equals(Tile, originalTile))
                return Task.CompletedTask;
            areParametersSet = true;
            return base.SetParametersAsync(parameters);
        }
    }
}
