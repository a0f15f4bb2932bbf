/*
 * Unpacks embedded web assets into the app cache, sets up IoC and launch URLs, starts a hosted
 * WebUi program from the unpacked files, and then shows it in a dialog web view. ShowWebViewAsync
 * runs these steps in order within one lifetime scope. Data-service and WebUi IoC setup come
 * before WebUiServices.Initialize, and the host starter is configured before StartAsync. URLs
 * stored early are read back to build the host's arguments and the web view port. A handler on the
 * main page stops the host once MainPage becomes null.
 */
using System.IO.Compression;
using Autofac;
using MudBlazor;
using Tachyon.Api;
using Tachyon.Api.WebUi;
using Tachyon.Client.Services;
using Tachyon.Client.Services.UrlBrowser;
using Tachyon.Client.UI;
using Tachyon.Client.UI.Account;
using Tachyon.Client.UI.Working;
using Tachyon.Services;
using Tachyon.Services.IoCOverride;
using Tachyon.Services.LaunchControl;

namespace Tachyon.Client
{
    public partial class MainPage : ContentPage
    {
        public async Task ShowWebViewAsync()
        {
            // The scope ends when this method returns, right after the dialog is shown; the stop
            // handler registered below outlives it.
            using (var scope = Startup.Container.BeginLifetimeScope())
            {
                // The folder is deleted first so files from an earlier run cannot linger, and
                // because ExtractToDirectory without overwrite throws if a target file already
                // exists.
                var hostingPath = Path.Combine(FileSystem.CacheDirectory, "wwwroot");

                // Clear hosting cache:
                if (Directory.Exists(hostingPath))
                    Directory.Delete(hostingPath, true);

                // Copy new hosting content:
                var assembly = GetType().Assembly;
                // The manifest resource name is the assembly's root namespace plus the file name;
                // if they differ the stream is null and the ZipArchive constructor throws.
                var resourceName = "Tachyon.Client." + Constants.WebAssetsZipFileName;
                using (var packageStream = assembly.GetManifestResourceStream(resourceName))
                {
                    // The archive is disposed explicitly, while the using block disposes the
                    // underlying stream.
                    var package = new ZipArchive(packageStream);
                    package.ExtractToDirectory(hostingPath);
                    package.Dispose();
                }

                // Set up data service IoC:
                ClientStartup.ConfigureDataServicesIoc(scope);

                // Set proper server URLs:
                ApiLaunchSettingsManager.SetNamedUrl(LaunchUrlKeys.ApiHost, $"https://localhost:7254");
                // This value is passed to the host below as the Tachyon-ApiEnvironment argument.
                ApiLaunchSettingsManager.SetNamedUrl(LaunchUrlKeys.ApiEnvironment, "Client");
                var webAssemblyHostUrl = "https://localhost:8878";
                ApiLaunchSettingsManager.SetNamedUrl(LaunchUrlKeys.WebAssemblyHost, webAssemblyHostUrl);

                // Add service overrides:
                var loggingMiddlewareServiceOverriden = false;
                var showDevToolsServiceOverriden = false;
                var isWebViewServiceOverriden = false;
                // Passed to ConfigureIoc as a callback; each factory records that it ran and
                // returns the matching service from WebUiServices.Default only when the container
                // resolves it.
                void overrideServices(ContainerBuilder builder)
                {
                    builder.RegisterLoggingMiddlewareServiceOverride(container =>
                    {
                        loggingMiddlewareServiceOverriden = true;
                        return WebUiServices.Default.LoggingMiddlewareService;
                    });
                    builder.RegisterShowDevToolsServiceOverride(container =>
                    {
                        showDevToolsServiceOverriden = true;
                        return WebUiServices.Default.ShowDevToolsService;
                    });
                    builder.RegisterIsWebViewServiceOverride(container =>
                    {
                        isWebViewServiceOverriden = true;
                        return WebUiServices.Default.IsWebViewService;
                    });
                }
                WebUiServices.ConfigureIoc(scope, overrideServices: overrideServices);

                // Set up WebUi:
                WebUiServices.Initialize(scope);
                // Each backend origin uses its own key; in .NET configuration the last value given
                // for a key wins.
                WebUiServices.Default.HostProgramStarter.AspNetArguments = new[]
                {
                    "--PathBase=/",
                    $"--Tachyon-ApiEnvironment={ApiLaunchSettingsManager.GetNamedUrl(LaunchUrlKeys.ApiEnvironment)}",
                    $"--Services:BackEnd:Origins:0={ApiLaunchSettingsManager.GetNamedUrl(LaunchUrlKeys.ApiHost)}{ApiLaunchSettingsManager.GetNamedUrl(LaunchUrlKeys.ApiCommandsOffset)}",
                    $"--Services:BackEnd:Origins:1={ApiLaunchSettingsManager.GetNamedUrl(LaunchUrlKeys.ApiHost)}{ApiLaunchSettingsManager.GetNamedUrl(LaunchUrlKeys.ApiQueriesOffset)}",
                    $"--Services:BackEnd:Origins:2={ApiLaunchSettingsManager.GetNamedUrl(LaunchUrlKeys.ApiHost)}{ApiLaunchSettingsManager.GetNamedUrl(LaunchUrlKeys.ApiWebsocketsOffset)}",
                    $"--Services:BackEnd:Origins:3={ApiLaunchSettingsManager.GetNamedUrl(LaunchUrlKeys.WebAssemblyHost)}"
                };
                // The start path points at the WebUi DLL inside the extracted folder, which is
                // also the working directory.
                WebUiServices.Default.HostProgramStarter.HostApplicationName = typeof(Tachyon.Api.WebUi.Startup).Assembly.GetName().Name;
                WebUiServices.Default.HostProgramStarter.StartPath = Path.Combine(hostingPath, "Tachyon.Api.WebUi.dll");
                WebUiServices.Default.HostProgramStarter.WorkingDirectoryPath = hostingPath;
                // Awaited before the dialog opens, so the view is shown only after start
                // completes.
                await WebUiServices.Default.HostProgramStarter.StartAsync();

                // Prepare to stop WebUi:
                Application.Current!.MainPage!.PropertyChanged += async (s, e) =>
                {
                    // A change notification with a null property name while MainPage is null
                    // triggers the host stop.
                    if (e.PropertyName == null &&
                        Application.Current!.MainPage is null)
                        await WebUiServices.Default.HostProgramStarter.StopAsync();
                };

                // Set up web view
                UI.Pages.Dialog.Show<UI.WebView>(new DialogOptions
                                                 {
                                                     BackdropClick = false
                                                 },
                                                 new DialogParameters
                                                 {
                                                     { nameof(UI.WebView.HostPageOverride), "/" },
                                                     { nameof(UI.WebView.LocalhostPort), int.Parse(webAssemblyHostUrl.Substring(webAssemblyHostUrl.LastIndexOf(':') + 1)) }
                                                 });
            }
        }
    }
}
