namespace Tachyon.Services;

using System;
using System.Collections.Generic;

/// <summary>
/// Provides extension methods for <see cref="IDictionary{TKey, TValue}"/> objects.
/// </summary>
public static class DictionaryExtensions
{

    /// <summary>
    /// Attempts to get the value associated with the specified key from the dictionary.
    /// </summary>
    /// <typeparam name="TKey">The type of key, which is unique within a dictionary.</typeparam>
    /// <typeparam name="TValue">The type of value.</typeparam>
    /// <param name="dict">The dictionary from which to get the value.</param>
    /// <param name="key">The key of the value to get.</param>
    /// <returns>The value associated with the specified key, or <see langword="default"/> if the key is not present in the dictionary.</returns>
    public static TValue? GetOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dict, TKey key)
    {
        // A null dictionary throws at once, before the lookup.
        ArgumentNullException.ThrowIfNull(dict);
        // A missing key gives default, which for value types is indistinguishable from a stored
        // default; use TryGetValue when that matters.
        return dict.TryGetValue(key, out var value) ? value : default;
    }

    /// <summary>
    /// Attempts to get the value associated with the specified key from the dictionary.
    /// </summary>
    /// <typeparam name="TKey">The type of key, which is unique within a dictionary.</typeparam>
    /// <typeparam name="TValue">The type of value.</typeparam>
    /// <param name="dict">The dictionary from which to get the value.</param>
    /// <param name="key">The key of the value to get.</param>
    /// <param name="defaultValue">The default value to return if the key is not present in the dictionary.</param>
    /// <returns>The value associated with the specified key, or <paramref name="defaultValue"/> if the key is not present in the dictionary.</returns>
    public static TValue? GetOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dict, TKey key, TValue defaultValue)
    {
        ArgumentNullException.ThrowIfNull(dict);
        // defaultValue is returned only when the key is absent; a key stored with a null value
        // still returns that null.
        return dict.TryGetValue(key, out var value) ? value : defaultValue;
    }
}
