// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using Epiforge.Extensions.Collections.Specialized;
using Epiforge.Extensions.Components;

namespace Epiforge.Extensions.Expressions.Observable.Query;

/// <summary>
/// What every query here shares: the query it is built on, the expression observer its operators
/// use, and evaluation under <see cref="Observation.Gate"/>. A query works out its whole result
/// again on each change and reports the differences.
/// </summary>
abstract class ObservableQuery(IExpressionObserver observer, IObservableQuery? upstream) : SyncDisposable, IObservableQuery
{
    IDisposable? following;
    bool isRefreshing, isRefreshPending, isStopped;

    /// <summary>
    /// Gets the observer that operators built on this query observe their expressions with.
    /// </summary>
    public IExpressionObserver Observer { get; } = observer;

    /// <summary>
    /// Gets the query this one is built on, if any.
    /// </summary>
    public IObservableQuery? Upstream { get; } = upstream;

    /// <summary>
    /// Gets whether the query is working out its result again, while the elements it reports are
    /// partway between the old result and the new one.
    /// </summary>
    public bool IsRefreshing => isRefreshing;

    /// <summary>
    /// Raised, under <see cref="Observation.Gate"/>, each time the query has worked out its result again.
    /// </summary>
    public event Action? Refreshed;

    /// <summary>
    /// Gets the expressions this query observes for each element.
    /// </summary>
    protected virtual IEnumerable<LambdaExpression> Expressions => [];

    /// <summary>
    /// Gets this query and those it is built on, nearest first.
    /// </summary>
    public IEnumerable<ObservableQuery> Chain()
    {
        for (var query = this; query is not null; query = query.Upstream as ObservableQuery)
            yield return query;
    }

    protected override bool Dispose(bool disposing)
    {
        lock (Observation.Gate)
        {
            isStopped = true;
            following?.Dispose();
            Stop();
        }
        return true;
    }

    /// <summary>
    /// Follows the changes of <paramref name="source"/> and works out the first result; the last
    /// step of a constructor, so no change reaches a query not yet made.
    /// </summary>
    protected void Start(object source)
    {
        lock (Observation.Gate)
        {
            following = Observation.FollowChanges(source, Refresh);
            Refresh();
        }
    }

    /// <summary>
    /// Works out the result again and reports the differences; a refresh asked for while one runs
    /// (a change it caused) runs after it.
    /// </summary>
    public void Refresh()
    {
        lock (Observation.Gate)
        {
            if (isRefreshing)
            {
                isRefreshPending = true;
                return;
            }
            isRefreshing = true;
            try
            {
                do
                {
                    isRefreshPending = false;
                    if (isStopped)
                        return;
                    Apply();
                } while (isRefreshPending);
            }
            finally
            {
                isRefreshing = false;
            }
            Refreshed?.Invoke();
        }
    }

    /// <summary>
    /// Works out the result again and makes it current, raising the events that describe the change.
    /// </summary>
    protected abstract void Apply();

    /// <summary>
    /// Drops the observers of each element, so they are made again, with the expressions as they now are.
    /// </summary>
    protected virtual void Reobserve()
    {
    }

    /// <summary>
    /// Drops the observers of each element, and what else the query holds, once it stops following its source.
    /// </summary>
    protected virtual void Stop() => Reobserve();

    /// <summary>
    /// Sets the captured variables of this query's expressions, and of those it is built on, that
    /// <paramref name="predicate"/> chooses, then evaluates the chain again from its start.
    /// </summary>
    protected bool TryUpdateCapturedVariable(Func<MemberInfo, bool> predicate, object? value)
    {
        lock (Observation.Gate)
        {
            var chain = Chain().ToList();
            var updated = false;
            foreach (var capture in chain.SelectMany(query => query.Expressions).SelectMany(CapturedVariableFinder.Find).Distinct())
                if (predicate(capture.Field) && (value is null ? !capture.Field.FieldType.IsValueType || Nullable.GetUnderlyingType(capture.Field.FieldType) is not null : capture.Field.FieldType.IsInstanceOfType(value)))
                {
                    capture.Field.SetValue(capture.Closure, value);
                    updated = true;
                }
            if (updated)
                for (var index = chain.Count - 1; index >= 0; --index)
                {
                    chain[index].Reobserve();
                    chain[index].Refresh();
                }
            return updated;
        }
    }

    /// <summary>
    /// Finds the variables an expression captured: fields of the closure objects it holds as constants.
    /// </summary>
    sealed class CapturedVariableFinder : ExpressionVisitor
    {
        readonly List<(object Closure, FieldInfo Field)> found = [];

        public static IEnumerable<(object Closure, FieldInfo Field)> Find(LambdaExpression expression)
        {
            var finder = new CapturedVariableFinder();
            finder.Visit(expression);
            return finder.found;
        }

        protected override Expression VisitMember(MemberExpression node)
        {
            if (node.Expression is ConstantExpression { Value: { } closure } && node.Member is FieldInfo { IsStatic: false, IsInitOnly: false } field)
                found.Add((closure, field));
            return base.VisitMember(node);
        }
    }
}

/// <summary>
/// A query whose result is a list.
/// </summary>
abstract class ObservableCollectionQuery<T>(IExpressionObserver observer, IObservableQuery? upstream) : ObservableQuery(observer, upstream), IObservableCollectionQuery<T>
{
    static readonly PropertyChangedEventArgs countChanged = new(nameof(Count));
    static readonly PropertyChangingEventArgs countChanging = new(nameof(Count));

    readonly List<T> items = [];
    IReadOnlyList<T>? snapshot;

    public T this[int index]
    {
        get
        {
            lock (Observation.Gate)
                return items[index];
        }
    }

    public int Count
    {
        get
        {
            lock (Observation.Gate)
                return items.Count;
        }
    }

    public IReadOnlyList<T> Snapshot
    {
        get
        {
            lock (Observation.Gate)
                return snapshot ?? [.. items];
        }
    }

    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    protected override void Apply()
    {
        var next = Compute();
        var count = items.Count;
        if (count > 0 && next.Count == 0 || count == 0 && next.Count > 1)
        {
            if (count != next.Count)
                OnPropertyChanging(countChanging);
            items.Clear();
            items.AddRange(next);
            if (count != next.Count)
                OnPropertyChanged(countChanged);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            return;
        }
        if (count != next.Count)
            OnPropertyChanging(countChanging);
        Observation.Transform(items, next, item => item, item => item,
            removed: (index, item) => CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index)),
            inserted: (index, item) => CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index)),
            moved: (from, to, item) => CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, to, from)));
        if (count != next.Count)
            OnPropertyChanged(countChanged);
    }

    /// <summary>
    /// Works out the elements of the result as the source now stands.
    /// </summary>
    protected abstract IReadOnlyList<T> Compute();

    public ValueTask DiscardAsync()
    {
        lock (Observation.Gate)
            snapshot ??= [.. items];
        Dispose();
        return ValueTask.CompletedTask;
    }

    public IEnumerator<T> GetEnumerator() => Snapshot.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void ResetCollection(object? sender, NotifyCollectionChangedEventArgs e)
    {
        lock (Observation.Gate)
        {
            if (IsDisposed)
                return;
            Reobserve();
            var next = Compute();
            var count = items.Count;
            if (count != next.Count)
                OnPropertyChanging(countChanging);
            items.Clear();
            items.AddRange(next);
            if (count != next.Count)
                OnPropertyChanged(countChanged);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    public ValueTask<bool> TryUpdateStaticArgumentAsync(Func<MemberInfo, bool> capturedVariablePredicate, object? value) =>
        ValueTask.FromResult(TryUpdateCapturedVariable(capturedVariablePredicate, value));
}

/// <summary>
/// A query whose result is a dictionary.
/// </summary>
abstract class ObservableDictionaryQuery<TKey, TValue>(IExpressionObserver observer, IObservableQuery? upstream) : ObservableQuery(observer, upstream), IObservableDictionaryQuery<TKey, TValue>
    where TKey : notnull
{
    static readonly PropertyChangedEventArgs countChanged = new(nameof(Count));
    static readonly PropertyChangingEventArgs countChanging = new(nameof(Count));

    readonly Dictionary<TKey, TValue> entries = [];
    readonly DictionaryChangedEvents<TKey, TValue> events = new();

    public TValue this[TKey key]
    {
        get
        {
            lock (Observation.Gate)
                return entries[key];
        }
    }

    public int Count
    {
        get
        {
            lock (Observation.Gate)
                return entries.Count;
        }
    }

    public IEnumerable<TKey> Keys => this.Select(entry => entry.Key);

    public IEnumerable<TValue> Values => this.Select(entry => entry.Value);

    public event EventHandler<NotifyDictionaryChangedEventArgs<TKey, TValue>>? DictionaryChanged
    {
        add => events.Add(value);
        remove => events.Remove(value);
    }

    event EventHandler<NotifyDictionaryChangedEventArgs<object, object?>>? INotifyDictionaryChanged.DictionaryChanged
    {
        add => events.Add(value);
        remove => events.Remove(value);
    }

    protected override void Apply()
    {
        var next = Compute();
        var removed = entries.Where(entry => !next.ContainsKey(entry.Key)).ToList();
        var added = next.Where(entry => !entries.ContainsKey(entry.Key)).ToList();
        var comparer = EqualityComparer<TValue>.Default;
        var replaced = next.Where(entry => entries.TryGetValue(entry.Key, out var value) && !comparer.Equals(value, entry.Value)).ToList();
        var isCountChanging = removed.Count != added.Count;
        if (isCountChanging)
            OnPropertyChanging(countChanging);
        if (removed.Count > 0)
        {
            foreach (var entry in removed)
                entries.Remove(entry.Key);
            events.Raise(this, new(NotifyDictionaryChangedAction.Remove, oldItems: removed));
        }
        foreach (var entry in replaced)
        {
            var oldValue = entries[entry.Key];
            entries[entry.Key] = entry.Value;
            events.Raise(this, new(NotifyDictionaryChangedAction.Replace, [entry], [new(entry.Key, oldValue)]));
        }
        if (added.Count > 0)
        {
            foreach (var entry in added)
                entries.Add(entry.Key, entry.Value);
            events.Raise(this, new(NotifyDictionaryChangedAction.Add, added));
        }
        if (isCountChanging)
            OnPropertyChanged(countChanged);
    }

    /// <summary>
    /// Works out the entries of the result as the source now stands.
    /// </summary>
    protected abstract IReadOnlyDictionary<TKey, TValue> Compute();

    public bool ContainsKey(TKey key)
    {
        lock (Observation.Gate)
            return entries.ContainsKey(key);
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        lock (Observation.Gate)
            return entries.ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public bool TryGetValue(TKey key, out TValue value)
    {
        lock (Observation.Gate)
            return entries.TryGetValue(key, out value!);
    }
}

/// <summary>
/// The observations of one expression over each element of a source, kept in step with the source;
/// a change of any observation calls back.
/// </summary>
sealed class ElementObservations<TSource, TResult>(IExpressionObserver observer, Expression<Func<TSource, TResult>> expression, Action changed)
{
    readonly List<(TSource Element, IObservableExpression<TSource, TResult> Observation)> observations = [];

    /// <summary>
    /// Observes the elements given, reusing the observations of those already observed, and gives
    /// each element's evaluation.
    /// </summary>
    public IReadOnlyList<(TSource Element, Exception? Fault, TResult Result)> Evaluate(IReadOnlyList<TSource> elements)
    {
        Observation.Transform(observations, elements, entry => entry.Element, element =>
        {
            var observation = observer.Observe(expression, element);
            observation.PropertyChanged += HandleObservationChanged;
            return (element, observation);
        }, removed: (_, entry) => Drop(entry.Observation));
        return [.. observations.Select(entry => (entry.Element, entry.Observation.Evaluation.Fault, entry.Observation.Evaluation.Result))];
    }

    /// <summary>
    /// Drops every observation.
    /// </summary>
    public void Clear()
    {
        foreach (var entry in observations)
            Drop(entry.Observation);
        observations.Clear();
    }

    void Drop(IObservableExpression<TSource, TResult> observation)
    {
        observation.PropertyChanged -= HandleObservationChanged;
        observation.Dispose();
    }

    void HandleObservationChanged(object? sender, PropertyChangedEventArgs e) => changed();
}

/// <summary>
/// A collection, or anything enumerable, as a query: it follows the source's change notifications.
/// </summary>
sealed class SourceQuery<T> : ObservableCollectionQuery<T>
{
    readonly IEnumerable<T> source;

    public SourceQuery(IEnumerable<T> source, IExpressionObserver observer) : base(observer, null)
    {
        this.source = source;
        Start(source);
    }

    protected override IReadOnlyList<T> Compute() => [.. source];
}

/// <summary>
/// A query built on another one that it follows.
/// </summary>
abstract class OperatorQuery<TSource, T> : ObservableCollectionQuery<T>
{
    protected OperatorQuery(IObservableQuery source) : base((source as ObservableQuery)?.Observer ?? new ExpressionObserver(), source) =>
        Source = source;

    protected IObservableQuery Source { get; }

    protected IReadOnlyList<TSource> SourceElements
    {
        get
        {
            lock (Observation.Gate)
                return [.. ((IEnumerable)Source).Cast<TSource>()];
        }
    }
}

/// <summary>
/// The elements of a query projected by an observed selector.
/// </summary>
sealed class SelectQuery<TSource, TResult> : OperatorQuery<TSource, TResult>
{
    readonly ElementObservations<TSource, TResult> observations;
    readonly Expression<Func<TSource, TResult>> selector;

    public SelectQuery(IObservableCollectionQuery<TSource> source, Expression<Func<TSource, TResult>> selector) : base(source)
    {
        this.selector = selector;
        observations = new(Observer, selector, Refresh);
        Start(source);
    }

    protected override IEnumerable<LambdaExpression> Expressions => [selector];

    protected override IReadOnlyList<TResult> Compute() => [.. observations.Evaluate(SourceElements).Select(evaluation => evaluation.Result)];

    protected override void Reobserve() => observations.Clear();
}

/// <summary>
/// The elements of a query for which an observed predicate holds.
/// </summary>
sealed class WhereQuery<T> : OperatorQuery<T, T>
{
    readonly ElementObservations<T, bool> observations;
    readonly Expression<Func<T, bool>> predicate;

    public WhereQuery(IObservableCollectionQuery<T> source, Expression<Func<T, bool>> predicate) : base(source)
    {
        this.predicate = predicate;
        observations = new(Observer, predicate, Refresh);
        Start(source);
    }

    protected override IEnumerable<LambdaExpression> Expressions => [predicate];

    protected override IReadOnlyList<T> Compute() => [.. observations.Evaluate(SourceElements).Where(evaluation => evaluation.Fault is null && evaluation.Result).Select(evaluation => evaluation.Element)];

    protected override void Reobserve() => observations.Clear();
}

/// <summary>
/// The elements of the sequences an observed selector gives for each element of a query; a
/// sequence that tells of its changes is followed too.
/// </summary>
sealed class SelectManyQuery<TSource, TResult> : OperatorQuery<TSource, TResult>
{
    readonly Dictionary<object, IDisposable?> innerFollowings = new(ReferenceEqualityComparer.Instance);
    readonly ElementObservations<TSource, IEnumerable<TResult>> observations;
    readonly Expression<Func<TSource, IEnumerable<TResult>>> selector;

    public SelectManyQuery(IObservableCollectionQuery<TSource> source, Expression<Func<TSource, IEnumerable<TResult>>> selector) : base(source)
    {
        this.selector = selector;
        observations = new(Observer, selector, Refresh);
        Start(source);
    }

    protected override IEnumerable<LambdaExpression> Expressions => [selector];

    protected override IReadOnlyList<TResult> Compute()
    {
        var sequences = observations.Evaluate(SourceElements).Where(evaluation => evaluation.Fault is null && evaluation.Result is not null).Select(evaluation => evaluation.Result).ToList();
        foreach (var departed in innerFollowings.Keys.Except(sequences, ReferenceEqualityComparer.Instance).ToList())
        {
            innerFollowings[departed]?.Dispose();
            innerFollowings.Remove(departed);
        }
        foreach (var sequence in sequences)
            if (!innerFollowings.ContainsKey(sequence))
                innerFollowings.Add(sequence, Observation.FollowChanges(sequence, Refresh));
        return [.. sequences.SelectMany(sequence => sequence)];
    }

    protected override void Reobserve() => observations.Clear();

    protected override void Stop()
    {
        base.Stop();
        foreach (var following in innerFollowings.Values)
            following?.Dispose();
        innerFollowings.Clear();
    }
}

/// <summary>
/// The first elements of a query.
/// </summary>
sealed class TakeQuery<T> : OperatorQuery<T, T>
{
    readonly int count;

    public TakeQuery(IObservableCollectionQuery<T> source, int count) : base(source)
    {
        this.count = count;
        Start(source);
    }

    protected override IReadOnlyList<T> Compute() => [.. SourceElements.Take(count)];
}

/// <summary>
/// The elements of a query, cast to another type.
/// </summary>
sealed class CastQuery<TResult> : OperatorQuery<TResult, TResult>
{
    public CastQuery(IObservableQuery source) : base(source) => Start(source);

    protected override IReadOnlyList<TResult> Compute() => SourceElements;
}

/// <summary>
/// The elements of a query; disposing it disposes the queries it is built on too.
/// </summary>
sealed class OwningQuery<T> : OperatorQuery<T, T>
{
    public OwningQuery(IObservableCollectionQuery<T> source) : base(source) => Start(source);

    protected override IReadOnlyList<T> Compute() => SourceElements;

    protected override void Stop()
    {
        base.Stop();
        for (var query = Upstream; query is not null; query = (query as ObservableQuery)?.Upstream)
            query.Dispose();
    }
}

/// <summary>
/// The values of a dictionary query.
/// </summary>
sealed class ValuesQuery<TKey, TValue> : OperatorQuery<KeyValuePair<TKey, TValue>, TValue>
    where TKey : notnull
{
    public ValuesQuery(IObservableDictionaryQuery<TKey, TValue> source) : base(source) => Start(source);

    protected override IReadOnlyList<TValue> Compute() => [.. SourceElements.Select(entry => entry.Value)];
}

/// <summary>
/// A read-only dictionary as a query: it follows the dictionary's change notifications.
/// </summary>
sealed class ReadOnlyDictionaryQuery<TKey, TValue> : ObservableDictionaryQuery<TKey, TValue>
    where TKey : notnull
{
    readonly IReadOnlyDictionary<TKey, TValue> dictionary;

    public ReadOnlyDictionaryQuery(IReadOnlyDictionary<TKey, TValue> dictionary, IExpressionObserver observer) : base(observer, null)
    {
        this.dictionary = dictionary;
        Start(dictionary);
    }

    protected override IReadOnlyDictionary<TKey, TValue> Compute() => dictionary.ToDictionary();
}

/// <summary>
/// The elements of a query as a dictionary, with observed key and value selectors; when two
/// elements give the same key, the first one's entry is kept.
/// </summary>
sealed class ToDictionaryQuery<TSource, TKey, TValue> : ObservableDictionaryQuery<TKey, TValue>
    where TKey : notnull
{
    readonly ElementObservations<TSource, TKey> keyObservations;
    readonly Expression<Func<TSource, TKey>> keySelector;
    readonly IObservableCollectionQuery<TSource> source;
    readonly ElementObservations<TSource, TValue> valueObservations;
    readonly Expression<Func<TSource, TValue>> valueSelector;

    public ToDictionaryQuery(IObservableCollectionQuery<TSource> source, Expression<Func<TSource, TKey>> keySelector, Expression<Func<TSource, TValue>> valueSelector) : base((source as ObservableQuery)?.Observer ?? new ExpressionObserver(), source)
    {
        this.source = source;
        this.keySelector = keySelector;
        this.valueSelector = valueSelector;
        keyObservations = new(Observer, keySelector, Refresh);
        valueObservations = new(Observer, valueSelector, Refresh);
        Start(source);
    }

    protected override IEnumerable<LambdaExpression> Expressions => [keySelector, valueSelector];

    protected override IReadOnlyDictionary<TKey, TValue> Compute()
    {
        IReadOnlyList<TSource> elements;
        lock (Observation.Gate)
            elements = [.. source];
        var dictionary = new Dictionary<TKey, TValue>();
        foreach (var (key, value) in keyObservations.Evaluate(elements).Zip(valueObservations.Evaluate(elements)))
            if (key.Fault is null && value.Fault is null && key.Result is not null)
                dictionary.TryAdd(key.Result, value.Result);
        return dictionary;
    }

    protected override void Reobserve()
    {
        keyObservations.Clear();
        valueObservations.Clear();
    }
}

/// <summary>
/// One value worked out from the elements of a query, worked out again each time the query changes.
/// </summary>
sealed class AggregateQuery<TSource, TResult> : ObservableQuery, IObservableScalarQuery<TResult>
{
    static readonly PropertyChangedEventArgs evaluationChanged = new(nameof(Evaluation));
    static readonly PropertyChangingEventArgs evaluationChanging = new(nameof(Evaluation));

    readonly Func<IReadOnlyList<TSource>, TResult> aggregate;
    (Exception? Fault, TResult Result) evaluation;
    readonly IObservableCollectionQuery<TSource> source;

    public AggregateQuery(IObservableCollectionQuery<TSource> source, Func<IReadOnlyList<TSource>, TResult> aggregate) : base((source as ObservableQuery)?.Observer ?? new ExpressionObserver(), source)
    {
        this.source = source;
        this.aggregate = aggregate;
        // The source's elements are taken once it has finished a refresh, not at each step of one.
        if (source is ObservableQuery query)
            query.Refreshed += Refresh;
        Start(source);
    }

    public (Exception? Fault, TResult Result) Evaluation
    {
        get
        {
            lock (Observation.Gate)
                return evaluation;
        }
    }

    protected override void Apply()
    {
        if (source is ObservableQuery { IsRefreshing: true })
            return;
        (Exception? Fault, TResult Result) next;
        try
        {
            next = (null, aggregate([.. source]));
        }
        catch (Exception ex)
        {
            next = (ex, default!);
        }
        if (Equals(next.Fault, evaluation.Fault) && EqualityComparer<TResult>.Default.Equals(next.Result, evaluation.Result))
            return;
        OnPropertyChanging(evaluationChanging);
        evaluation = next;
        OnPropertyChanged(evaluationChanged);
    }

    protected override void Stop()
    {
        base.Stop();
        if (source is ObservableQuery query)
            query.Refreshed -= Refresh;
    }
}
