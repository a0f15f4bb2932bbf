/*
 * Shows one dashboard tile for a person's status, with actions to flip whether that status alerts
 * and to remove the tile. The alerting toggle marks the tile busy while the session call runs and
 * clears that flag even if the call throws. Parameter updates that change nothing return early, so
 * the base pipeline, and the re-render it leads to, is skipped.
 */
using System.Threading.Tasks;
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Statuses;

namespace Tachyon.Client.Components.Controls
{
    public partial class DashboardStatusTileControl : ReactiveComponentBase
    {
        /// <summary>
        /// areParametersSet lets the first SetParametersAsync call always reach the base;
        /// isChangingAlerting is true only while the alerting call is in flight.
        /// </summary>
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
            // The tile and session are read once, before the await, so a parameter change mid-call
            // cannot change which status or session the call uses.
            var tile = Tile;
            var clientSession = ClientSession;
            // The busy flag is set and rendered before the await, so the tile shows the change as
            // in progress right away.
            isChangingAlerting = true;
            StateHasChanged();
            try
            {
                // The new setting is the opposite of the current one: a status that is alerting is
                // set to not alerting, and the reverse.
                await clientSession.SetStatusAlertingAsync(tile.StatusId, !PersonStatus.IsAlerting);
            }
            finally
            {
                isChangingAlerting = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// With no tile there is nothing to remove, so no callback is raised.
        /// </summary>
        Task HandleRemoveOnClickAsync() => Tile is not null ? Remove.InvokeAsync(Tile) : Task.CompletedTask;

        public override Task SetParametersAsync(ParameterView parameters)
        {
            var originalClientSession = ClientSession;
            var originalPersonStatus = PersonStatus;
            var originalTile = Tile;

            parameters.SetParameterProperties(this);

            // The tile is compared with Equals while the session and status are compared with ==,
            // so a tile equal to the earlier one counts as unchanged.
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
