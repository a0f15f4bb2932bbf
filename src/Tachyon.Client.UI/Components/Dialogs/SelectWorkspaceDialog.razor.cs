using System.Diagnostics.CodeAnalysis;
using Autofac;
using Humanizer;
using Tachyon.Client.Services;
using Tachyon.Data.Sqlite;
using Tachyon.Services;
using System.Text.Json.Serialization;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
/// Represents a dialog component that enables users to manage and select workspaces, including importing, exporting,
/// and switching workspaces.
/// </summary>
/// <remarks>Inherits from <see cref="Epiforge.Extensions.Blazor.ReactiveComponentBase"/> to support reactive
/// updates and UI bindings. Use this component when you need to present a workspace management interface within a
/// dialog context in a Blazor application. All workspace operations are performed asynchronously and reflect real-time
/// updates in the workspace list.</remarks>
public partial class SelectWorkspaceDialog : Epiforge.Extensions.Blazor.ReactiveComponentBase
{
    /// <summary>
    /// Row values run from 0 to 9 and then return to 0 for the last row, so (0, 0) appears twice.
    /// </summary>
    [SuppressMessage("CodeQuality", "IDE0051:Remove unused private members", Justification = "For visual aesthetics.")]
    [SuppressMessage("CodeQuality", "IDE0079:Remove unnecessary suppression", Justification = "For visual aesthetics.")]
    static readonly IReadOnlyList<(int x, int y, string initial)> gridTiles =
    [
        (0, 0, ""), (0, 1, ""), (0, 2, "6"), (0, 3, ""), (0, 4, "7"), (0, 5, ""),
        (1, 0, "2"), (1, 1, ""), (1, 2, ""), (1, 3, "3"), (1, 4, "8"), (1, 5, ""),
        (2, 0, ""), (2, 1, "1"), (2, 2, ""), (2, 3, "4"), (2, 4, ""), (2, 5, "9"),
        (3, 0, "0"), (3, 1, ""), (3, 2, ""), (3, 3, "5"), (3, 4, ""), (3, 5, "10"),
        (4, 0, ""), (4, 1, "11"), (4, 2, ""), (4, 3, ""), (4, 4, "12"), (4, 5, ""),
        (5, 0, ""), (5, 1, ""), (5, 2, "13"), (5, 3, "16"), (5, 4, ""), (5, 5, ""),
        (6, 0, "18"), (6, 1, "15"), (6, 2, ""), (6, 3, ""), (6, 4, "17"), (6, 5, "14"),
        (7, 0, ""), (7, 1, "19"), (7, 2, ""), (7, 3, ""), (7, 4, "20"), (7, 5, ""),
        (8, 0, ""), (8, 1, "21"), (8, 2, "24"), (8, 3, ""), (8, 4, "25"), (8, 5, ""),
        (9, 0, "22"), (9, 1, ""), (9, 2, ""), (9, 3, "26"), (9, 4, ""), (9, 5, "23"),
        (0, 0, ""), (0, 1, "27"), (0, 2, ""), (0, 3, ""), (0, 4, "28"), (0, 5, "")
    ];

    [SuppressMessage("CodeQuality", "IDE0051:Remove unused private members", Justification = "Usage is detected by Blazor bindings.")]
    string? dateIcon;
    [SuppressMessage("CodeQuality", "IDE0051:Remove unused private members", Justification = "Usage is detected by Blazor bindings.")]
    string? dateStatement;
    bool isUsageTrackingShown;
    [SuppressMessage("CodeQuality", "IDE0051:Remove unused private members", Justification = "Usage is detected by Blazor bindings.")]
    string? period;
    [SuppressMessage("CodeQuality", "IDE0051:Remove unused private members", Justification = "Usage is detected by Blazor bindings.")]
    Workspace? selectedWorkspace;
    [SuppressMessage("CodeQuality", "IDE0051:Remove unused private members", Justification = "Usage is detected by Blazor bindings.")]
    TimeOfDay timeOfDay;
    [SuppressMessage("CodeQuality", "IDE0051:Remove unused private members", Justification = "Usage is detected by Blazor bindings.")]
    string? title;
    readonly Epiforge.Extensions.Collections.ObjectModel.ObservableRangeCollection<Workspace> workspaces = [];
    FileSystemWatcher? workspacesDirectoryWatcher;
    readonly Nito.AsyncEx.AsyncProducerConsumerQueue<FileSystemEventArgs> workspacesDirectoryWatcherEvents = new();

    /// <summary>
    /// Gets or sets a value indicating whether the user is allowed to cancel the current operation.
    /// </summary>
    [Parameter]
    public bool AllowCancel { get; set; }

    /// <summary>
    /// Whether the usage-tracking option applies follows the platform telemetry setting.
    /// </summary>
    bool IsUsageTrackingOffered => Platform.UsesTelemetry;

    [CascadingParameter]
    MudBlazor.IMudDialogInstance? MudDialog { get; set; }

    [Inject]
    Tachyon.Services.Epiforge.SupportRequestOutbox SupportRequestOutbox { get; set; } = default!;

    [Inject]
    Tachyon.Client.Services.ISuperSnacks SuperSnacks { get; set; } = default!;

    [Inject]
    Tachyon.Client.Services.ISettings Settings { get; set; } = default!;

    [Inject]
    IServiceProvider ServiceProvider { get; set; } = default!;

    [Inject]
    Microsoft.Extensions.Logging.ILogger<SelectWorkspaceDialog> Logger { get; set; } = default!;

    [Inject]
    Autofac.ILifetimeScope LifetimeScope { get; set; } = default!;

    [Inject]
    Epiforge.Extensions.Expressions.Observable.IExpressionObserver ExpressionObserver { get; set; } = default!;

    [Inject]
    MudBlazor.IDialogService DialogService { get; set; } = default!;

    [Inject]
    Tachyon.Services.IClock Clock { get; set; } = default!;

    [Inject]
    Tachyon.Client.Services.IBlazorFramework BlazorFramework { get; set; } = default!;

    [Inject]
    Tachyon.Client.Services.IAppShell AppShell { get; set; } = default!;

    [Inject]
    Tachyon.Client.Services.IAppFileSaver FileSaver { get; set; } = default!;

    [Inject]
    Tachyon.Client.Services.IAppFilePicker FilePicker { get; set; } = default!;

    Task HandleHelpOnClickAsync(string address) =>
        HandleOpenUrlOnClickAsync(Tachyon.Services.Epiforge.EpiforgeLinks.GetHelpUrl(address));

    async Task HandleOpenUrlOnClickAsync(Uri url)
    {
        // The URL opens only on an explicit yes; a dismissed box returns null and does nothing.
        if (await DialogService.ShowMessageBox(
            title: "Open in Browser",
            markupMessage: (MarkupString)$"Do you wish to open the Tachyon help webpage “{url}” in your default browser?",
            yesText: "Open Help",
            cancelText: "Cancel") is true)
            await AppShell.OpenUrlAsync(url).ConfigureAwait(true);
    }

    async Task HandleSupportRequestOnClickAsync(Tachyon.Services.Epiforge.SupportRequestKind kind)
    {
        // Anything but an explicit yes, including a dismissed box (null), cancels without posting.
        if (await DialogService.ShowMessageBox(
            title: "Are You Sure?",
            markupMessage: (MarkupString)"Please take a moment to review the <a href=\"https://vendor.example/legal/privacy\" target=\"_blank\" rel=\"noreferrer\">Vendor Privacy Policy</a> before submitting this support request.",
            yesText: "Submit Support Request",
            cancelText: "Cancel") is not true)
            return;
        // The request is written in the support request dialog; the thank-you message appears once it is sent or
        // kept to be sent.
        if (!await DialogService.ShowSupportRequestDialogAsync(BlazorFramework, kind))
            return;
        await DialogService.ShowMessageBox(
            title: "Thank You! Your Request Has Been Received",
            markupMessage: (MarkupString)"Thank you for submitting your support request — you should receive a reply within 48 hours. If you would like to share any more information, please email <a href=\"mailto:support@vendor.example\" rel=\"noreferrer\">support@vendor.example</a>.",
            yesText: "Close");
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync().ConfigureAwait(true);
        // The directory setup and scan run on the thread pool so that slow disk access does not
        // hold up the first render.
        await Task.Run(async () =>
        {
            var workspacesDirectory = AppDirectories.Workspaces;
            // The watcher is created and enabled before the initial enumeration so that files
            // created during the scan are queued rather than missed. Such a file can then appear
            // both in the scan and as a Created event, and this code does not merge the two.
            workspacesDirectoryWatcher = new(workspacesDirectory.FullName)
            {
                Filters = { "*.tachyon", "*.tachyoncloud", "*.tachyonserver" },
            };
            // Handlers run on watcher threads and only enqueue; the queue moves the work off those
            // threads and keeps events in arrival order.
            workspacesDirectoryWatcher.Changed += (s, e) => workspacesDirectoryWatcherEvents.Enqueue(e, default);
            workspacesDirectoryWatcher.Created += (s, e) => workspacesDirectoryWatcherEvents.Enqueue(e, default);
            workspacesDirectoryWatcher.Deleted += (s, e) => workspacesDirectoryWatcherEvents.Enqueue(e, default);
            workspacesDirectoryWatcher.Renamed += (s, e) => workspacesDirectoryWatcherEvents.Enqueue(e, default);
            workspacesDirectoryWatcher.EnableRaisingEvents = true;
            // File enumeration and Workspace construction run off the UI thread; the result is
            // added in one AddRange so bound views get a single range change.
            var ws = await Task.Run(() =>
            {
                var ws = new List<Workspace>();
                ws.AddRange(from file in workspacesDirectory.EnumerateFiles("*.tachyon")
                            select new Workspace(file, WorkspaceType.Folio, Settings));
                ws.AddRange(from file in workspacesDirectory.EnumerateFiles("*.tachyoncloud")
                            select new Workspace(file, WorkspaceType.Cloud, Settings));
                ws.AddRange(from file in workspacesDirectory.EnumerateFiles("*.tachyonserver")
                            select new Workspace(file, WorkspaceType.Server, Settings));
                return ws;
            }).ConfigureAwait(false);
            // A single range add on the main thread, after the whole list is built.
            await InvokeAsync(() => workspaces.AddRange(ws)).ConfigureAwait(false);
        }).ConfigureAwait(true);
    }

    async Task ProcessWorkspacesDirectoryWatcherEventsAsync()
    {
        // Runs until the process ends; nothing in this loop exits or observes cancellation.
        while (true)
        {
            // Resumes off the UI context, so any change to the bound collection must go through
            // the main thread.
            var e = await workspacesDirectoryWatcherEvents.DequeueAsync().ConfigureAwait(false);
            // Only a Created event for a file that still exists adds an entry; Changed, Deleted
            // and Renamed events are dequeued and dropped, so removals and renames never leave the
            // list. The file is checked again because it may be gone by the time its event is
            // handled.
            if (await Task.Run(() =>
                e.ChangeType is WatcherChangeTypes.Created && File.Exists(e.FullPath)
                    ? new Workspace(new(e.FullPath), Path.GetExtension(e.FullPath) switch { ".tachyoncloud" => WorkspaceType.Cloud, ".tachyonserver" => WorkspaceType.Server, _ => WorkspaceType.Folio }, Settings)
                    : null).ConfigureAwait(false) is Workspace workspace)
                await InvokeAsync(() => workspaces.Add(workspace)).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// The header greets the person for the time of day at the workspace's clock, and the watcher's events are
    /// taken in from the start.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        var now = Clock.Now;
        timeOfDay = now.Hour switch
        {
            < 5 => TimeOfDay.LateNight,
            < 7 => TimeOfDay.EarlyMorning,
            < 8 when Settings.SelectWorkspaceDialogAcknowledgesMealsAndBedTime => TimeOfDay.Breakfast,
            < 12 => TimeOfDay.Morning,
            < 13 when Settings.SelectWorkspaceDialogAcknowledgesMealsAndBedTime => TimeOfDay.Lunch,
            < 17 => TimeOfDay.Afternoon,
            < 19 when Settings.SelectWorkspaceDialogAcknowledgesMealsAndBedTime => TimeOfDay.Supper,
            < 22 => TimeOfDay.Evening,
            _ => TimeOfDay.LateNight
        };
        if (!Settings.SelectWorkspaceDialogAcknowledgesTimeOfDay)
            timeOfDay = TimeOfDay.None;
        title = timeOfDay switch
        {
            TimeOfDay.LateNight => "Burning the Midnight Oil?",
            TimeOfDay.EarlyMorning => "Up Early!",
            TimeOfDay.Breakfast => "Good Morning! Breakfast First?",
            TimeOfDay.Morning => "Good Morning!",
            TimeOfDay.Lunch => "Lunch Time!",
            TimeOfDay.Afternoon => "Good Afternoon!",
            TimeOfDay.Supper => "Supper Time!",
            TimeOfDay.Evening => "Good Evening!",
            _ => "Welcome!"
        };
        period = timeOfDay switch
        {
            TimeOfDay.LateNight or TimeOfDay.Evening or TimeOfDay.Supper => "night",
            TimeOfDay.EarlyMorning or TimeOfDay.Breakfast => "dawn",
            TimeOfDay.None => "table",
            _ => "day"
        };
        (dateIcon, dateStatement) = Settings.SelectWorkspaceDialogAcknowledgesSpecialDays && now.Month is 1 && now.Day is 1
            ? (MudBlazor.Icons.Material.Filled.Celebration, $"Happy New Year! It's {now:dddd, MMMM d, yyyy}.")
            : (MudBlazor.Icons.Material.Filled.CalendarToday, $"It's {now:dddd, MMMM d, yyyy}.");
        isUsageTrackingShown = IsUsageTrackingOffered && !Settings.IsFirstRunComplete;
        ProcessWorkspacesDirectoryWatcherEventsAsync().Forget();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            workspacesDirectoryWatcher?.Dispose();
        base.Dispose(disposing);
    }

    void HandleCancelOnClick() => MudDialog?.Cancel();

    /// <summary>
    /// Names a new workspace and opens it; its file is made in the workspaces folder when the workspace is first
    /// opened. A name already taken opens that workspace instead only after the person agrees.
    /// </summary>
    async Task HandleNewOnClickAsync()
    {
        if (await DialogService.ShowNewFolioDialogAsync() is not { } name)
            return;
        var file = new FileInfo(Path.Join(AppDirectories.Workspaces.FullName, $"{name}.tachyon"));
        if (file.Exists && await DialogService.ShowQuestionDialogAsync("Workspace Exists", $"A workspace named “{name}” already exists. Would you like to open it?") is not true)
            return;
        Open(file);
    }

    /// <summary>
    /// Opens a workspace file from elsewhere.
    /// </summary>
    async Task HandleOpenFileOnClickAsync()
    {
        if (await FilePicker.PickAsync("Open Workspace", ".tachyon") is { } file)
            Open(file);
    }

    void HandleWorkspaceOnClick(Workspace workspace)
    {
        selectedWorkspace = workspace;
        Open(workspace.File);
    }

    /// <summary>
    /// Closes the dialog with the workspace's name and a lifetime scope for it, in which its store is the file.
    /// </summary>
    void Open(FileInfo file)
    {
        if (isUsageTrackingShown)
            Settings.IsFirstRunComplete = true;
        var scope = LifetimeScope.BeginLifetimeScope(workspace => workspace.RegisterWorkspace().RegisterSqliteWorkspace(file.FullName));
        MudDialog?.Close(MudBlazor.DialogResult.Ok(Tuple.Create(Path.GetFileNameWithoutExtension(file.Name), scope)));
    }

    /// <summary>
    /// Represents a workspace with associated file information, type, and usage tracking details.
    /// </summary>
    /// <remarks>The Workspace class provides properties and methods for managing workspace metadata,
    /// including file location, creation and last used dates, and human-readable status text. It supports different
    /// workspace types and integrates with application settings to track usage statistics. Typically used to
    /// programmatically manage, display, or update workspace information within a user interface or management
    /// tool.</remarks>
    partial class Workspace : Epiforge.Extensions.Components.PropertyChangeNotifier
    {
        /// <summary>
        /// When null, reading File throws ObjectDisposedException, so this field being null marks
        /// the workspace as disposed.
        /// </summary>
        FileInfo? file;
        Tachyon.Client.Services.ISettings settings;

        public Workspace(FileInfo file, WorkspaceType type, Tachyon.Client.Services.ISettings settings)
        {
            this.file = file;
            this.settings = settings;
            Name = Path.GetFileNameWithoutExtension(file.Name);
            Type = type;
            LastUsed = settings.GetWorkspaceLastUsed(Name);
            LastUsedText = LastUsed is { } lastUsed ? $"Last used {lastUsed.Humanize()}" : $"Created {new DateTimeOffset(file.CreationTimeUtc).Humanize()}";
        }

        /// <summary>
        /// Gets the file that is associated with the current workspace.
        /// </summary>
        public FileInfo File => file ?? throw new ObjectDisposedException(nameof(Workspace));

        /// <summary>
        /// Gets the date and time the workspace was last opened.
        /// </summary>
        public DateTimeOffset? LastUsed { get; }

        /// <summary>
        /// Gets a human-readable description of when the workspace was last used.
        /// </summary>
        public string LastUsedText { get; }

        /// <summary>
        /// Gets the name of the current object.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the type of the workspace.
        /// </summary>
        public WorkspaceType Type { get; }
    }

    enum TimeOfDay
    {
        /// <summary>
        /// None is the default value of the timeOfDay field until something assigns it.
        /// </summary>
        None = 0,
        LateNight = 1,
        EarlyMorning = 2,
        Morning = 3,
        Afternoon = 4,
        Evening = 5,
        Breakfast = 6,
        Lunch = 7,
        Supper = 8
    }

    enum WorkspaceType
    {
        /// <summary>
        /// Member names must match the file extensions without the "tachyon" prefix handling;
        /// parsing uses the full extension text.
        /// </summary>
        Folio = 0,
        Cloud = 1,
        Server = 2
    }
}
