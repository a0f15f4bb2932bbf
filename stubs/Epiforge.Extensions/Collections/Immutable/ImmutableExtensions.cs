// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
using System.Collections.Immutable;

namespace Epiforge.Extensions.Collections.Immutable;

/// <summary>
/// Extension methods that build immutable collections.
/// </summary>
public static class ImmutableExtensions
{
    /// <summary>
    /// Builds an immutable dictionary from a sequence, or gives <see langword="null"/> when the
    /// sequence is <see langword="null"/>, so a default can follow with <c>??</c>.
    /// </summary>
    public static ImmutableDictionary<TKey, TValue>? ToImmutableDictionaryOrWithDefaultIfNull<TSource, TKey, TValue>(this IEnumerable<TSource>? source, Func<TSource, TKey> keySelector, Func<TSource, TValue> valueSelector)
        where TKey : notnull =>
        source?.ToImmutableDictionary(keySelector, valueSelector);
}
