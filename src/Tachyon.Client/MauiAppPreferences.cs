using IAppPreferences = Tachyon.Client.Services.IAppPreferences;

namespace Tachyon.Client;

/// <summary>
/// The MAUI implementation of <see cref="IAppPreferences"/>.
/// </summary>
internal sealed class MauiAppPreferences : IAppPreferences
{
    /// <summary>
    /// Reads and writes go straight to the platform store; a missing key yields the caller's
    /// default value.
    /// </summary>
    private IPreferences preferences = Preferences.Default;

    /// <inheritdoc/>
    public void Clear() =>
        preferences.Clear();

    /// <inheritdoc/>
    public T Get<T>(string key, T defaultValue) =>
        preferences.Get(key, defaultValue);

    /// <inheritdoc/>
    public void Set<T>(string key, T value) =>
        preferences.Set(key, value);
}
