/*
 * Key-value preferences: typed get with a fallback default, set, and clear all.
 */
namespace Tachyon.Client.Services;

public interface IAppPreferences
{
    void Clear();

    T Get<T>(string key, T defaultValue);

    void Set<T>(string key, T value);
}
