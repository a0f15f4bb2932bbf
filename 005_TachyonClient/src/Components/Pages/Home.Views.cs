// The parts of Home that the views and timing controls bring, not yet in the build (see README).
using Microsoft.JSInterop;
using Tachyon.Client.Components.Controls;

namespace Tachyon.Client.Components.Pages {
    public partial class Home {

        SelectionLabels? traitSelectionNames;
        /// <summary>
        /// Stays null until the timing control has rendered, and the Switch shortcut does nothing
        /// until then.
        /// </summary>
        TimingControl? timingControl;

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

        /// <summary>
        /// JavaScript interop entry point for the global Task-away-switch shortcut.
        /// Delegates to <see cref="TimingControl.OpenSwitchAsync"/>; no-ops when the connection
        /// hasn't been established yet or the timing control isn't rendered.
        /// </summary>
        [JSInvokable]
        public Task SwitchShortcutAsync() =>
            clientSession is not null && timingControl is { } tc
                ? tc.OpenSwitchAsync()
                : Task.CompletedTask;

        #endregion Shortcut Handlers

        /// <summary>
        /// Passes isRequested: true so the prompt reads as opened by the user rather than triggered
        /// by away detection.
        /// </summary>
        Task HandleWelcomeBackOnClickAsync() => ShowWelcomeBackAsync(isRequested: true);

    }

}
