// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq.Expressions;
using Epiforge.Extensions.Components;

namespace Epiforge.Extensions.Expressions.Observable.Query;

/// <summary>
/// The operators that build live queries. Each result follows its source, and the elements the
/// operator's expressions read, until disposed; disposing a result leaves its source alone unless
/// <see cref="DisposeWhenDependentDisposed"/> or <see cref="RefDispose"/> says otherwise.
/// </summary>
public static class ObservableQueryExtensions
{
    /// <summary>
    /// Builds a query with <paramref name="dependentFactory"/> on <paramref name="source"/> and
    /// disposes <paramref name="source"/> once that query is disposed.
    /// </summary>
    /// <exception cref="ArgumentException">The query built does not tell of its disposal.</exception>
    public static TDependent DisposeWhenDependentDisposed<TSource, TDependent>(this TSource source, Func<TSource, TDependent> dependentFactory)
        where TSource : IDisposable
        where TDependent : IDisposable
    {
        var dependent = dependentFactory(source);
        if (dependent is not INotifyDisposed notifying)
            throw new ArgumentException("The dependent does not tell of its disposal.", nameof(dependentFactory));
        notifying.Disposed += (_, _) => source.Dispose();
        return dependent;
    }

    /// <summary>
    /// Observes one value worked out from the elements of a query by <paramref name="aggregate"/>,
    /// worked out again each time the query changes; what it throws becomes the evaluation's fault.
    /// </summary>
    public static IObservableScalarQuery<TResult> ObserveAggregate<TSource, TResult>(this IObservableCollectionQuery<TSource> source, Func<IReadOnlyList<TSource>, TResult> aggregate) =>
        new AggregateQuery<TSource, TResult>(source, aggregate);

    /// <summary>
    /// Observes the elements of a query, cast to <typeparamref name="TResult"/>.
    /// </summary>
    public static IObservableCollectionQuery<TResult> ObserveCast<TResult>(this IObservableQuery source) =>
        new CastQuery<TResult>(source);

    /// <summary>
    /// Observes a sequence, following its change notifications when it gives them.
    /// </summary>
    public static IObservableCollectionQuery<T> ObserveQuery<T>(this IEnumerable<T> source, IExpressionObserver observer) =>
        new SourceQuery<T>(source, observer);

    /// <summary>
    /// Observes the elements of a query projected by <paramref name="selector"/>, evaluated again
    /// for an element when what it reads of it changes.
    /// </summary>
    public static IObservableCollectionQuery<TResult> ObserveSelect<TSource, TResult>(this IObservableCollectionQuery<TSource> source, Expression<Func<TSource, TResult>> selector) =>
        new SelectQuery<TSource, TResult>(source, selector);

    /// <summary>
    /// Observes the first <paramref name="count"/> elements of a query.
    /// </summary>
    public static IObservableCollectionQuery<TSource> ObserveTake<TSource>(this IObservableCollectionQuery<TSource> source, int count) =>
        new TakeQuery<TSource>(source, count);

    /// <summary>
    /// Observes the values of a dictionary query.
    /// </summary>
    public static IObservableCollectionQuery<TValue> ObserveToCollection<TKey, TValue>(this IObservableDictionaryQuery<TKey, TValue> source)
        where TKey : notnull =>
        new ValuesQuery<TKey, TValue>(source);

    /// <summary>
    /// Observes the elements of a query as a dictionary; keys and values are evaluated again for an
    /// element when what they read of it changes. An element whose key or value faults is left out,
    /// and of two elements with one key the first is kept.
    /// </summary>
    public static IObservableDictionaryQuery<TKey, TValue> ObserveToDictionary<TSource, TKey, TValue>(this IObservableCollectionQuery<TSource> source, Expression<Func<TSource, TKey>> keySelector, Expression<Func<TSource, TValue>> valueSelector)
        where TKey : notnull =>
        new ToDictionaryQuery<TSource, TKey, TValue>(source, keySelector, valueSelector);

    /// <summary>
    /// Passes a query's elements on in a query whose disposal disposes the queries it is built on,
    /// to the start of the chain, so the caller owns the whole chain through it.
    /// </summary>
    [return: DisposeWhenDiscarded]
    public static IObservableCollectionQuery<TSource> RefDispose<TSource>(this IObservableCollectionQuery<TSource> source) =>
        new OwningQuery<TSource>(source);

    /// <summary>
    /// Observes the elements of the sequences <paramref name="selector"/> gives for the elements of
    /// a query, following those sequences too when they tell of their changes.
    /// </summary>
    public static IObservableCollectionQuery<TResult> SelectMany<TSource, TResult>(this IObservableCollectionQuery<TSource> source, Expression<Func<TSource, IEnumerable<TResult>>> selector) =>
        new SelectManyQuery<TSource, TResult>(source, selector);

    /// <summary>
    /// Observes an observable collection.
    /// </summary>
    public static IObservableCollectionQuery<T> ToObservableCollectionQuery<T>(this ObservableCollection<T> source, IExpressionObserver observer) =>
        new SourceQuery<T>(source, observer);

    /// <summary>
    /// Gathers the distinct elements of a sequence into a set safe for concurrent readers, gathered
    /// again each time the sequence tells of a change, if it does.
    /// </summary>
    /// <param name="source">The sequence.</param>
    /// <param name="set">The set, which raises <see cref="NotifyCollectionChangedAction.Reset"/> when its elements change.</param>
    /// <returns>An object whose disposal stops following the sequence.</returns>
    public static IDisposable ToObservableConcurrentSet<T>(this IEnumerable<T> source, out IReadOnlyCollection<T> set)
        where T : notnull
    {
        var concurrentSet = new ConcurrentSet<T>(source);
        set = concurrentSet;
        return Observation.FollowChanges(source, concurrentSet.Gather) ?? new DisposableAction(() => { });
    }

    /// <summary>
    /// Observes the elements of a query for which <paramref name="predicate"/> holds, evaluated
    /// again for an element when what it reads of it changes; an element whose predicate faults is left out.
    /// </summary>
    public static IObservableCollectionQuery<TSource> Where<TSource>(this IObservableCollectionQuery<TSource> source, Expression<Func<TSource, bool>> predicate) =>
        new WhereQuery<TSource>(source, predicate);

    sealed class ConcurrentSet<T>(IEnumerable<T> source) : IReadOnlyCollection<T>, INotifyCollectionChanged
        where T : notnull
    {
        ImmutableHashSet<T> elements = [.. source];

        public int Count => elements.Count;

        public event NotifyCollectionChangedEventHandler? CollectionChanged;

        public void Gather()
        {
            ImmutableHashSet<T> next = [.. source];
            if (next.SetEquals(Interlocked.Exchange(ref elements, next)))
                return;
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IEnumerator<T> GetEnumerator() => elements.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
