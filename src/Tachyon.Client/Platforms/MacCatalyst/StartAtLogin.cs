/*
 * Handles Start at Login through the AppKit bridge. Each status read, settings opening and change
 * runs on the main thread, and the native status constant is mapped to a StartAtLoginState.
 */
using CommunityToolkit.Maui.Core;
using Tachyon.Client.Services;

namespace Tachyon.Client.Platforms.MacCatalyst;

/// <summary>
/// The Mac Catalyst Start at Login handler.
/// </summary>
internal sealed partial class StartAtLogin(AppKitBridge appKit, ILogger<StartAtLogin> logger) : IStartAtLogin
{
    /// <summary>
    /// Filled on the first read of LaunchedAtLogin and reused afterwards.
    /// </summary>
    private bool? launchedAtLogin;

    /// <inheritdoc/>
    public bool LaunchedAtLogin => launchedAtLogin ??= appKit.LaunchedAtLogin;

    /// <inheritdoc/>
    public Task<StartAtLoginState> GetStateAsync() =>
        MainThread.InvokeOnMainThreadAsync(() => ToState(appKit.StartAtLoginStatus));

    /// <inheritdoc/>
    public Task OpenSystemSettingsAsync() =>
        MainThread.InvokeOnMainThreadAsync(appKit.OpenStartAtLoginSettings);

    /// <inheritdoc/>
    public Task<StartAtLoginState> SetEnabledAsync(bool enabled) =>
        MainThread.InvokeOnMainThreadAsync(() =>
        {
            try
            {
                appKit.BeginMainWindowInterruption();
                appKit.SetStartAtLoginEnabled(enabled);
                return ToState(appKit.StartAtLoginStatus);
            }
            finally
            {
                // This runs even when enabling throws, so every interruption that was begun is
                // ended.
                appKit.EndMainWindowInterruption();
            }
        });
}
