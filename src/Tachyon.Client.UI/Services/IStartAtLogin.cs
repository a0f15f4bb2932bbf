/*
 * Queries and toggles launching at login; enabling or disabling returns the resulting state.
 */
namespace Tachyon.Client.Services;

public interface IStartAtLogin
{
    bool LaunchedAtLogin { get; }

    Task<StartAtLoginState> GetStateAsync();

    Task OpenSystemSettingsAsync();

    Task<StartAtLoginState> SetEnabledAsync(bool enabled);
}
