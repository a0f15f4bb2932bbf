using System;
using System.IO.Compression;
using System.Threading.Tasks;
using Autofac;
using Epiforge.Extensions.Blazor;
using Epiforge.Extensions.Expressions.Observable;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MudBlazor;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Components.Dialogs;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Epiforge;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Pages {
    [Route("/")]
    public partial class Home : ReactiveComponentBase {

        #region Constructor

        /// <summary>
        /// These services come in through the constructor, so they can be used here. The [Inject]
        /// properties below are set only after construction.
        /// </summary>
        public Home (IAlertNotifier alertNotifier, IStartAtLogin startAtLogin, IStopwatch stopwatch) {
            AlertNotifier = alertNotifier;
            StartAtLogin = startAtLogin;
            Stopwatch = stopwatch;
        }

        #endregion Constructor

        #region Fields

        /// <summary>
        /// Stays null until a workspace session is open, and the Switch shortcut does nothing while
        /// it is null.
        /// </summary>
        IClientSession? clientSession;
        /// <summary>
        /// Holds the view perspective that was right-clicked, which can differ from the selected
        /// one.
        /// </summary>
        IViewPerspective? contextViewPerspective;
        MudMenu? createViewMenu;
        /// <summary>
        /// Lets JavaScript call the [JSInvokable] shortcut entry points on this instance.
        /// </summary>
        DotNetObjectReference<Home>? homeShortcutsReference;
        string? homeContainerClass;
        bool isMainMenuOpen;
        bool isViewsMenuOpen;
        bool isWelcomeBackShowing;
        string? searchViews;
        /// <summary>
        /// The Create shortcut acts only while a view perspective is selected here.
        /// </summary>
        IViewPerspective? selectedViewPerspective;
        SelectionLabels? traitSelectionNames;
        /// <summary>
        /// Stays null until the timing control has rendered, and the Switch shortcut does nothing
        /// until then.
        /// </summary>
        TimingControl? timingControl;
        /// <summary>
        /// Stays null until the view perspective control has rendered, and the Create shortcut does
        /// nothing until then.
        /// </summary>
        ViewPerspectiveControl? viewPerspectiveControl;
        MudMenu? viewsMenu;
        string? workspaceName;

        #endregion Fields

        #region Properties

        IAlertNotifier AlertNotifier { get; }

        static bool IsDebugBuild { get; }

        string? SearchViews { get; set; }

        IStartAtLogin StartAtLogin { get; }

        IStopwatch Stopwatch { get; }

        #endregion Properties

        #region Injections

        /// <summary>
        /// Injected properties stay at default! until the component is initialized, so nothing in
        /// the constructor may read them.
        /// </summary>
        [Inject]
        SupportRequestOutbox SupportRequestOutbox { get; set; } = default!;

        [Inject]
        ISuperSnacks SuperSnacks { get; set; } = default!;

        [Inject]
        ISettings Settings { get; set; } = default!;

        [Inject]
        IServiceProvider ServiceProvider { get; set; } = default!;

        [Inject]
        ILogger<Home> Logger { get; set; } = default!;

        [Inject]
        ILifetimeScope LifetimeScope { get; set; } = default!;

        [Inject]
        IJSRuntime JSRuntime { get; set; } = default!;

        [Inject]
        IExpressionObserver ExpressionObserver { get; set; } = default!;

        [Inject]
        IDialogService DialogService { get; set; } = default!;

        [Inject]
        IBlazorFramework BlazorFramework { get; set; } = default!;

        [Inject]
        IAppShell AppShell { get; set; } = default!;

        [Inject]
        IAppClipboard Clipboard { get; set; } = default!;

        [Inject]
        AwayDetection AwayDetection { get; set; } = default!;

        #endregion Injections


        #region Methods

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

        #region Creation

        static Task HandleGenerateDemoDataOnClickAsync () {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Resolves the help address to a full URL through EpiforgeLinks, then opens it the same
        /// way as any other link click.
        /// </summary>
        Task HandleHelpOnClickAsync(string address) =>
            HandleOpenUrlOnClickAsync(EpiforgeLinks.GetHelpUrl(address));

        /// <summary>
        /// Passes isRequested: true so the prompt reads as opened by the user rather than triggered
        /// by away detection.
        /// </summary>
        Task HandleWelcomeBackOnClickAsync() => ShowWelcomeBackAsync(isRequested: true);

        #endregion Creation

        #endregion Methods

    }

}
