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
        /// Opens the link in the browser once the person agrees to.
        /// </summary>
        async Task HandleOpenUrlOnClickAsync(Uri url)
        {
            if (await DialogService.ShowMessageBox(
                title: "Open in Browser",
                markupMessage: (MarkupString)$"Do you wish to open “{url}” in your default browser?",
                yesText: "Open",
                cancelText: "Cancel") is true)
                await AppShell.OpenUrlAsync(url);
        }

        Task HandleQuitOnClickAsync() => QuitAsync();

        Task HandleSwitchWorkspaceOnClickAsync() => OpenWorkspaceAsync(allowCancel: true);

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

        /// <summary>
        /// Creates a work item (named as asked, in the entity editor) and times it: the timing control's and the
        /// stopwatch's Create.
        /// </summary>
        async Task CreateWorkItemAndStartTimingAsync(StopwatchWorkItemCreation creation)
        {
            if (clientSession is not { } session)
                return;
            var scope = new BuiltInEntityScope(BuiltInType.WorkItem);
            var workItemIds = await DialogService.ShowCreateWorkItemToTimeDialogAsync(BlazorFramework, session, creation.Name, await workspaceScope!.Resolve<IDataStore>().TryGetWorkspaceGuidMetadatum(WorkspaceMetadatumKey.WorkItemNameTraitId));
            if (workItemIds.Count > 0)
                await (session.TimingTimeSliceId is null ? session.StartTimingAsync(scope, workItemIds[^1]) : session.ChangeTimingAsync(scope, workItemIds[^1]));
        }

        /// <summary>
        /// Passes isRequested: true so the prompt reads as opened by the user rather than triggered
        /// by away detection.
        /// </summary>
        Task HandleWelcomeBackOnClickAsync() => ShowWelcomeBackAsync(isRequested: true);

        /// <summary>
        /// Shows the welcome-back prompt for the away the session holds, once at a time: when the person returns (as
        /// the away detection reports it), or when asked for.
        /// </summary>
        async Task ShowWelcomeBackAsync(bool isRequested)
        {
            if (isWelcomeBackShowing || clientSession is not { Away: not null } session || !(isRequested || session.IsAwayReportPending && session.AwayReturned is not null))
                return;
            isWelcomeBackShowing = true;
            try
            {
                if (!await DialogService.ShowWelcomeBackDialogAsync(BlazorFramework, session) && session.Away is not null)
                    await session.DeferAwayAsync();
            }
            finally
            {
                isWelcomeBackShowing = false;
            }
        }

        void ClientSession_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName is nameof(IClientSession.AwayReturned) or nameof(IClientSession.IsAwayReportPending))
                InvokeAsync(() => ShowWelcomeBackAsync(isRequested: false)).Forget();
        }

        /// <summary>
        /// A status or view alert of the session is shown as a notification, or by the stopwatch where none can be.
        /// </summary>
        void ClientSession_Alerted(object? sender, ClientSessionAlertedEventArgs e) =>
            InvokeAsync(() =>
            {
                var alert = new ClientAlert { Source = e.Source, Title = e.Name, Message = TimingFormulaValueControl.Format(e.Value), StatusId = e.StatusId, ViewId = e.ViewId };
                if (!AlertNotifier.Show(alert))
                    Stopwatch.ShowAlert(alert);
            }).Forget();

        #endregion Creation

        #region Workspace

        /// <summary>
        /// The open workspace's lifetime scope, which holds its session; null while none is open.
        /// </summary>
        ILifetimeScope? workspaceScope;

        /// <summary>
        /// The person asks for a workspace first: the app shows nothing until one is open.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                homeShortcutsReference = DotNetObjectReference.Create(this);
                await JSRuntime.InvokeVoidAsync("Tachyon.registerHomeShortcuts", homeShortcutsReference);
                await OpenWorkspaceAsync(allowCancel: false);
            }
        }

        /// <summary>
        /// Lets the person choose a workspace, ends the session of the one open, initializes the chosen one's session
        /// (setting the workspace up first when it is new) and starts it.
        /// </summary>
        async Task OpenWorkspaceAsync(bool allowCancel)
        {
            if (await DialogService.ShowSelectWorkspaceDialogAsync(BlazorFramework, allowCancel) is not { } selection)
                return;
            var (name, scope) = selection;
            await CloseWorkspaceAsync();
            IClientSession session;
            try
            {
                session = scope.Resolve<IClientSession>();
                await DialogService.ShowBusyDialogAsync("Opening Workspace", $"Opening **{name}**...", async () => await session.InitializeAsync());
                if (!await session.IsWorkspaceSetupAsync())
                {
                    var setup = await DialogService.ShowSetupWorkspaceDialogAsync(session);
                    await using var preset = setup.OpenPreset();
                    await DialogService.ShowBusyDialogAsync("Setting Up Workspace", $"Setting **{name}** up for {setup.PersonName}...", async () => await session.SetupWorkspaceAsync(setup.PersonName, preset == Stream.Null ? null : preset));
                    // A preset file the person keeps for later is saved with the others, in place of one saved under its name.
                    if (setup.PresetFileToSave is { } presetFileToSave)
                        await PresetFiles.SaveAsync(await File.ReadAllBytesAsync(presetFileToSave.FullName), await PresetFiles.FindSavedAsync((await PresetFiles.ReadAsync(presetFileToSave)).Name));
                }
                await session.StartSessionAsync();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "The workspace {WorkspaceName} could not be opened", name);
                await scope.DisposeAsync();
                await DialogService.ShowErrorDialogAsync("Unable to Open Workspace", ex.Demystify().ToString());
                await OpenWorkspaceAsync(allowCancel);
                return;
            }
            workspaceScope = scope;
            BlazorFramework.MainLayoutLifetimeScope = scope;
            Watch(session, out clientSession);
            Stopwatch.Attach(session, CreateWorkItemAndStartTimingAsync);
            session.PropertyChanged += ClientSession_PropertyChanged;
            session.Alerted += ClientSession_Alerted;
            AwayDetection.Start(session);
            Watch(session.ViewPerspectives, out _);
            workspaceName = name;
            Settings.LastWorkspaceName = name;
            Settings.SetWorkspaceLastUsed(name, DateTimeOffset.Now);
            AppShell.SetTitle(name);
            StateHasChanged();
            // An away the session's start reported (the time the workspace was closed) is asked about now.
            InvokeAsync(() => ShowWelcomeBackAsync(isRequested: false)).Forget();
        }

        /// <summary>
        /// Ends the open workspace's session and lets go of its scope.
        /// </summary>
        async Task CloseWorkspaceAsync()
        {
            if (clientSession is { } session)
            {
                clientSession = null;
                AwayDetection.Stop();
                Stopwatch.Detach();
                session.PropertyChanged -= ClientSession_PropertyChanged;
                session.Alerted -= ClientSession_Alerted;
                workspaceName = null;
                selectedViewPerspective = null;
                await session.EndSessionAsync();
                await session.TerminateAsync();
            }
            if (workspaceScope is { } scope)
            {
                workspaceScope = null;
                BlazorFramework.MainLayoutLifetimeScope = null;
                // The store's queued writes finish before the workspace's scope lets go of it.
                await scope.Resolve<IDataStore>().TerminateAsync();
                await scope.DisposeAsync();
            }
        }

        async Task QuitAsync()
        {
            await CloseWorkspaceAsync();
            AppShell.Quit();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                CloseWorkspaceAsync().Forget();
            GlobalExceptionCatcher.CrashReportRequested -= HandleCrashReportRequested;
            homeShortcutsReference?.Dispose();
            base.Dispose(disposing);
        }

        #endregion Workspace

        #endregion Methods

    }

}
