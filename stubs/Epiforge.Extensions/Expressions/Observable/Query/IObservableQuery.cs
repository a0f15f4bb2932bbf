// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using Epiforge.Extensions.Collections.Specialized;
using Epiforge.Extensions.Components;

namespace Epiforge.Extensions.Expressions.Observable.Query;

/// <summary>
/// A live query. Its owner disposes it, which stops it following its source.
/// </summary>
public interface IObservableQuery : ISyncDisposable, INotifyPropertyChanged, INotifyPropertyChanging
{
}

/// <summary>
/// A live query whose result is a list, kept up to date, that raises
/// <see cref="INotifyCollectionChanged.CollectionChanged"/> for each change, on the thread that
/// changed its source.
/// </summary>
/// <typeparam name="T">The type of the elements.</typeparam>
public interface IObservableCollectionQuery<T> : IObservableQuery, IReadOnlyList<T>, INotifyCollectionChanged
{
    /// <summary>
    /// Gets the elements as they were when the query was discarded, or as they are until then.
    /// </summary>
    IReadOnlyList<T> Snapshot { get; }

    /// <summary>
    /// Stops the query, keeping its last elements in <see cref="Snapshot"/>.
    /// </summary>
    ValueTask DiscardAsync();

    /// <summary>
    /// Evaluates the query again from scratch and raises <see cref="NotifyCollectionChangedAction.Reset"/>;
    /// fits <see cref="NotifyCollectionChangedEventHandler"/>, so any change elsewhere can reset it.
    /// </summary>
    void ResetCollection(object? sender, NotifyCollectionChangedEventArgs e);

    /// <summary>
    /// Sets a value that the query's expressions (or those of the queries it is built on) captured
    /// from outside, chosen by <paramref name="capturedVariablePredicate"/> (a captured variable is
    /// a field of the compiler's closure, named as the variable), then evaluates the query again.
    /// </summary>
    /// <returns><see langword="true"/> when a captured variable matched and took the value.</returns>
    ValueTask<bool> TryUpdateStaticArgumentAsync(Func<MemberInfo, bool> capturedVariablePredicate, object? value);
}

/// <summary>
/// A live query whose result is a dictionary, kept up to date, that raises
/// <see cref="INotifyDictionaryChanged{TKey, TValue}.DictionaryChanged"/> for each change.
/// </summary>
/// <typeparam name="TKey">The type of the keys.</typeparam>
/// <typeparam name="TValue">The type of the values.</typeparam>
public interface IObservableDictionaryQuery<TKey, TValue> : IObservableQuery, IReadOnlyDictionary<TKey, TValue>, INotifyDictionaryChanged<TKey, TValue>
    where TKey : notnull
{
}

/// <summary>
/// A live query whose result is one value.
/// </summary>
/// <typeparam name="T">The type of the value.</typeparam>
public interface IObservableScalarQuery<T> : IObservableQuery
{
    /// <summary>
    /// Gets the exception the last evaluation threw (with a default value), or the value it gave.
    /// </summary>
    (Exception? Fault, T Result) Evaluation { get; }
}
