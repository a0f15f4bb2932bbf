using Tachyon.Client.Services;

namespace Tachyon.BrowserHost.Platform;

/// <summary>
/// A browser tab can't start at login; the settings show it as not allowed.
/// </summary>
sealed class UnsupportedStartAtLogin : IStartAtLogin
{
    public bool LaunchedAtLogin => false;

    public Task<StartAtLoginState> GetStateAsync() => Task.FromResult(StartAtLoginState.DisabledByPolicy);

    public Task OpenSystemSettingsAsync() => Task.CompletedTask;

    public Task<StartAtLoginState> SetEnabledAsync(bool enabled) => GetStateAsync();
}
