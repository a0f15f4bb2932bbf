using Autofac;
using Grindstone4Reader;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Data.Sqlite;
using Tachyon.Services;

namespace Tachyon.Client.Components.Dialogs;

public partial class SelectWorkspaceDialog
{
    /// <summary>
    /// Imports a Grindstone 4 database into a new workspace: reads the picked file (asking for its password while the
    /// reader says it is protected), names the workspace, sets it up from the database with the built-in General Time
    /// Tracking preset and opens it. A file that cannot be read is refused with a message and nothing is created.
    /// </summary>
    async Task HandleImportOnClickAsync()
    {
        if (await FilePicker.PickAsync("Import a Grindstone 4 Database") is not { } file)
            return;
        Grindstone4Database database;
        string? password = null;
        while (true)
        {
            try
            {
                database = await Grindstone4DatabaseReader.ReadAsync(file.FullName, password);
                break;
            }
            catch (Grindstone4DatabaseProtectedException)
            {
                // A password given before did not open the file; Cancel ends the import.
                if (await DialogService.ShowGrindstone4PasswordDialogAsync(file.Name, isRetry: password is not null) is not { } given)
                    return;
                password = given;
            }
            catch (Exception ex)
            {
                await DialogService.ShowErrorDialogAsync("Unable to Import", ex.Message);
                return;
            }
        }
        if (await DialogService.ShowNewFolioDialogAsync(NewFolioPurpose.Importing, Path.GetFileNameWithoutExtension(file.Name)) is not { } name)
            return;
        var workspaceFile = new FileInfo(Path.Join(AppDirectories.Workspaces.FullName, $"{name}.tachyon"));
        if (workspaceFile.Exists)
        {
            await DialogService.ShowErrorDialogAsync("Workspace Exists", $"A workspace named “{name}” already exists. Import into a new one.");
            return;
        }
        // The workspace is set up in a scope of its own, which lets go of its file before it is opened as any other.
        await using (var scope = LifetimeScope.BeginLifetimeScope(workspace => workspace.RegisterWorkspace().RegisterSqliteWorkspace(workspaceFile.FullName)))
        {
            var session = scope.Resolve<IClientSession>();
            await DialogService.ShowBusyDialogAsync("Importing", $"Importing **{file.Name}** into **{name}**...", async () =>
            {
                await session.InitializeAsync();
                await using var preset = typeof(SelectWorkspaceDialog).Assembly.GetManifestResourceStream("Tachyon.Client.Assets.Presets.GeneralTimeTracking.gs5preset")!;
                await session.SetupWorkspaceAsync(database, preset);
                await session.TerminateAsync();
                await scope.Resolve<IDataStore>().TerminateAsync();
            });
        }
        Open(workspaceFile);
    }
}
