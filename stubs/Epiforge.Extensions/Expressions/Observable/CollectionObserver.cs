// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
using Epiforge.Extensions.Expressions.Observable.Query;

namespace Epiforge.Extensions.Expressions.Observable;

/// <summary>
/// Turns collections into live queries.
/// </summary>
public interface ICollectionObserver
{
    /// <summary>
    /// Observes a read-only dictionary, following its change notifications when it gives them.
    /// </summary>
    /// <returns>The query, which the caller disposes.</returns>
    IObservableDictionaryQuery<TKey, TValue> ObserveReadOnlyDictionary<TKey, TValue>(IReadOnlyDictionary<TKey, TValue> dictionary)
        where TKey : notnull;
}

/// <summary>
/// Turns collections into live queries whose operators observe expressions with the given observer.
/// </summary>
/// <param name="expressionObserver">The observer of the expressions of queries built on these.</param>
public class CollectionObserver(IExpressionObserver expressionObserver) : ICollectionObserver
{
    /// <inheritdoc/>
    public IObservableDictionaryQuery<TKey, TValue> ObserveReadOnlyDictionary<TKey, TValue>(IReadOnlyDictionary<TKey, TValue> dictionary)
        where TKey : notnull =>
        new ReadOnlyDictionaryQuery<TKey, TValue>(dictionary, expressionObserver);
}
