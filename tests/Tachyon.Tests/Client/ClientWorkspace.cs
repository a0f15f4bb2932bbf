using Autofac;
using Autofac.Extensions.DependencyInjection;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using MudBlazor;
using Tachyon.BrowserHost;
using Tachyon.Client.Components.Layout;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Data.Sqlite;
using Tachyon.Services;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Views;

namespace Tachyon.Tests.Client;

/// <summary>
/// The components as the browser host joins them (its container, the layout with MudBlazor's providers), over a
/// workspace set up for Ada: work items named by the workspace's work item name trait, one of them "Write the report".
/// </summary>
public sealed class ClientWorkspace : IAsyncDisposable
{
    static readonly Dictionary<Guid, ITraitValue> none = [];
    readonly DirectoryInfo data = Directory.CreateTempSubdirectory();
    readonly WebApplication host;

    public readonly Guid NameTraitId = Guid.NewGuid(), WorkItemId = Guid.NewGuid();

    ClientWorkspace()
    {
        host = BrowserHostApp.Build(["--data", data.FullName, "--urls", "http://127.0.0.1:0", "--support", "http://127.0.0.1:9/api/v1/"]);
        Context.JSInterop.Mode = JSRuntimeMode.Loose;
        Context.Services.AddLogging();
        Context.Services.AddSingleton(host.Services.GetRequiredService<IHostApplicationLifetime>());
        Context.Services.UseServiceProviderFactory(new AutofacServiceProviderFactory(), container => BrowserHostApp.ConfigureContainer(container, data, new Uri("http://127.0.0.1:9/api/v1/")));
    }

    public BunitContext Context { get; } = new();

    public ILifetimeScope Scope { get; private set; } = null!;

    public IClientSession Session { get; private set; } = null!;

    public IDynamoCore Core => Scope.Resolve<IDynamoCore>();

    public IDialogService DialogService => Context.Services.GetRequiredService<IDialogService>();

    public IBlazorFramework BlazorFramework => Context.Services.GetRequiredService<IBlazorFramework>();

    public static async Task<ClientWorkspace> OpenAsync()
    {
        var workspace = new ClientWorkspace();
        var root = workspace.Context.Services.GetRequiredService<ILifetimeScope>();
        workspace.Scope = root.BeginLifetimeScope(builder => builder.RegisterWorkspace().RegisterSqliteWorkspace(Path.Join(workspace.data.FullName, "Test.tachyon")));
        workspace.Session = workspace.Scope.Resolve<IClientSession>();
        await workspace.Session.InitializeAsync();
        await workspace.Session.SetupWorkspaceAsync("Ada");
        await workspace.Scope.Resolve<IDataStore>().SetWorkspaceGuidMetadatumAsync(WorkspaceMetadatumKey.WorkItemNameTraitId, workspace.NameTraitId);
        await workspace.Core.ApplyTransactionAsync(new DynamoTransaction(
        [
            new CreateTraits([new Trait(workspace.NameTraitId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.SingleLineText, none)]),
            new CreateWorkItems([new WorkItem(workspace.WorkItemId, new Dictionary<Guid, ITraitValue> { [workspace.NameTraitId] = new StringTraitValue(DataType.SingleLineText, "Write the report") })]),
        ], "work", workspace.Session.PerspectivePersonId));
        await workspace.Session.StartSessionAsync();
        // The work items' selection view (the switch picker's) shows their names.
        // The selection views of the six built-in types arrive a moment after the session starts.
        while (workspace.Session.ViewPerspectives.Count(perspective => perspective.View.Kind.Value is SelectionViewKind { EntityScope: BuiltInEntityScope }) < 6)
            await Task.Delay(50);
        IViewPerspective? selection;
        while ((selection = workspace.Session.ViewPerspectives.FirstOrDefault(perspective => perspective.View.Kind.Value is SelectionViewKind { EntityScope: BuiltInEntityScope { BuiltInType: BuiltInType.WorkItem } })) is null)
            await Task.Delay(50);
        await workspace.Scope.Resolve<IViewManager>().CreateColumnAsync(selection.View.Id, Guid.NewGuid(), "Name", new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, workspace.NameTraitId)]));
        return workspace;
    }

    /// <summary>
    /// An hour's time slice of "Write the report" for the person, from nine yesterday (UTC); returns its id and start.
    /// </summary>
    public async Task<(Guid TimeSliceId, DateTimeOffset Start)> CreateTimeSliceAsync()
    {
        var start = new DateTimeOffset(DateTimeOffset.UtcNow.Date.AddDays(-1).AddHours(9), TimeSpan.Zero);
        Guid assignmentId = Guid.NewGuid(), timeSliceId = Guid.NewGuid();
        await Core.ApplyTransactionAsync(new DynamoTransaction(
        [
            new CreateAssignments([new Assignment(assignmentId, WorkItemId, Session.PerspectivePersonId, none)], []),
            new CreateTimeSlices([new TimeSlice(timeSliceId, assignmentId, new(start, start.AddHours(1)), none)]),
        ], "time", Session.PerspectivePersonId));
        return (timeSliceId, start);
    }

    /// <summary>
    /// Renders the layout the host shows, with the given body in it.
    /// </summary>
    public IRenderedComponent<MainLayout> Render(RenderFragment? body = null) =>
        Context.Render<MainLayout>(parameters => parameters.Add(layout => layout.Body, body ?? (_ => { })));

    /// <summary>
    /// Shows a dialog as its caller does, on the renderer's dispatcher.
    /// </summary>
    public Task<T> ShowAsync<T>(IRenderedComponent<MainLayout> layout, Func<IDialogService, Task<T>> show)
    {
        Task<T> shown = null!;
        layout.InvokeAsync(() => { shown = show(DialogService); }).Wait();
        return shown;
    }

    public async ValueTask DisposeAsync()
    {
        await Session.EndSessionAsync();
        await Session.TerminateAsync();
        await Scope.Resolve<IDataStore>().TerminateAsync();
        await Scope.DisposeAsync();
        await Context.DisposeAsync();
        await host.DisposeAsync();
        SqliteConnection.ClearAllPools();
        // A file a store may still be writing can keep the folder for a moment; it is a temp folder.
        try { data.Delete(recursive: true); } catch (IOException) { }
    }
}
