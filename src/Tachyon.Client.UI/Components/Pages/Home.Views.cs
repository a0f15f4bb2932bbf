// The parts of Home that the views and timing controls bring.
using Microsoft.JSInterop;
using Tachyon.Client.Components.Controls;

namespace Tachyon.Client.Components.Pages {
    public partial class Home {

        #region Shortcut Handlers

        /// <summary>
        /// JavaScript interop entry point for the global Create-a-task shortcut.
        /// Delegates to <see cref="ViewPerspectiveControl.CreateAsync"/>; no-ops when no
        /// view perspective is selected or the view perspective control isn't rendered.
        /// </summary>
        [JSInvokable]
        public Task CreateShortcutAsync() =>
            selectedViewPerspective is not null && viewPerspectiveControl is { } vpc
                ? vpc.CreateAsync()
                : Task.CompletedTask;

        #endregion Shortcut Handlers

    }

}
