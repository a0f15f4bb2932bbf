// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Epiforge.Extensions.Collections.Specialized;
using Epiforge.Extensions.Components;

namespace Epiforge.Extensions.Expressions.Observable;

/// <summary>
/// Marks a method whose returned object the caller owns and must dispose.
/// </summary>
[AttributeUsage(AttributeTargets.ReturnValue | AttributeTargets.Method)]
public sealed class DisposeWhenDiscardedAttribute : Attribute
{
}

/// <summary>
/// Observes expressions: evaluates them and evaluates them again when what they read changes.
/// </summary>
public interface IExpressionObserver
{
    /// <summary>
    /// Observes <paramref name="expression"/> applied to <paramref name="argument"/>.
    /// </summary>
    /// <returns>The observation, evaluated already; the caller disposes it.</returns>
    IObservableExpression<TArgument, TResult> Observe<TArgument, TResult>(Expression<Func<TArgument, TResult>> expression, TArgument argument);

    /// <summary>
    /// Observes <paramref name="expression"/>.
    /// </summary>
    /// <returns>The observation, evaluated already; the caller disposes it.</returns>
    IObservableExpression<TResult> Observe<TResult>(Expression<Func<TResult>> expression);
}

/// <summary>
/// The live result of an expression. <see cref="INotifyPropertyChanged.PropertyChanged"/> tells
/// when <see cref="Evaluation"/> changes; disposing stops the observation.
/// </summary>
/// <typeparam name="TResult">The type of the result.</typeparam>
public interface IObservableExpression<TResult> : IDisposable, INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    /// Gets the exception the last evaluation threw (with a default result), or the result it gave.
    /// </summary>
    (Exception? Fault, TResult Result) Evaluation { get; }
}

/// <summary>
/// The live result of an expression applied to an argument.
/// </summary>
/// <typeparam name="TArgument">The type of the argument.</typeparam>
/// <typeparam name="TResult">The type of the result.</typeparam>
public interface IObservableExpression<TArgument, TResult> : IObservableExpression<TResult>
{
}

/// <summary>
/// Observes expressions by watching, as they evaluate, every object whose member they read that
/// raises <see cref="INotifyPropertyChanged.PropertyChanged"/> (for that member), and every
/// collection or dictionary they read that tells of its changes. Any such change evaluates the
/// expression again.
/// </summary>
public class ExpressionObserver : IExpressionObserver
{
    static readonly ConditionalWeakTable<LambdaExpression, Delegate> instrumented = [];

    /// <inheritdoc/>
    public IObservableExpression<TArgument, TResult> Observe<TArgument, TResult>(Expression<Func<TArgument, TResult>> expression, TArgument argument) =>
        new ObservableExpression<TArgument, TResult>((Func<TArgument, Recording, TResult>)instrumented.GetValue(expression, Instrument), argument);

    /// <inheritdoc/>
    public IObservableExpression<TResult> Observe<TResult>(Expression<Func<TResult>> expression) =>
        Observe(Expression.Lambda<Func<object?, TResult>>(expression.Body, Expression.Parameter(typeof(object))), null);

    /// <summary>
    /// Compiles a lambda into one that also takes a <see cref="Recording"/> and reports to it what it reads.
    /// </summary>
    static Delegate Instrument(LambdaExpression expression)
    {
        var recording = Expression.Parameter(typeof(Recording), "recording");
        var body = new Instrumenter(recording).Visit(expression.Body);
        return Expression.Lambda(body, [.. expression.Parameters, recording]).Compile();
    }

    /// <summary>
    /// Routes member reads and method results through the <see cref="Recording"/>.
    /// </summary>
    sealed class Instrumenter(ParameterExpression recording) : ExpressionVisitor
    {
        static readonly MethodInfo memberMethod = typeof(Recording).GetMethod(nameof(Recording.Member))!;
        static readonly MethodInfo valueMethod = typeof(Recording).GetMethod(nameof(Recording.Value))!;

        protected override Expression VisitMember(MemberExpression node)
        {
            var instance = Visit(node.Expression);
            if (instance is not null && !instance.Type.IsValueType)
                instance = Expression.Call(recording, memberMethod.MakeGenericMethod(instance.Type), instance, Expression.Constant(node.Member.Name));
            return Record(node.Update(instance));
        }

        protected override Expression VisitMethodCall(MethodCallExpression node) =>
            Record(base.VisitMethodCall(node));

        // A quoted lambda is data for the method it is passed to, not code this expression runs.
        protected override Expression VisitUnary(UnaryExpression node) =>
            node.NodeType is ExpressionType.Quote ? node : base.VisitUnary(node);

        Expression Record(Expression node) =>
            node.Type.IsValueType || node.Type == typeof(void) ? node : Expression.Call(recording, valueMethod.MakeGenericMethod(node.Type), node);
    }
}

/// <summary>
/// What one evaluation of an observed expression read, and the subscriptions that watch it. It
/// subscribes as it records, so a change made while the expression is still evaluating is not missed.
/// </summary>
/// <param name="changed">Called, under <see cref="Observation.Gate"/>, when something read has changed.</param>
sealed class Recording(Action changed)
{
    readonly Dictionary<object, IDisposable?> collections = new(ReferenceEqualityComparer.Instance);
    bool isActive = true;
    readonly Dictionary<INotifyPropertyChanged, HashSet<string>> members = new(ReferenceEqualityComparer.Instance);

    /// <summary>
    /// Records that the member <paramref name="memberName"/> of <paramref name="instance"/> is read.
    /// </summary>
    public T Member<T>(T instance, string memberName)
    {
        lock (Observation.Gate)
            if (isActive && instance is INotifyPropertyChanged notifying)
            {
                if (!members.TryGetValue(notifying, out var names))
                {
                    members.Add(notifying, names = []);
                    notifying.PropertyChanged += HandlePropertyChanged;
                }
                names.Add(memberName);
            }
        return Value(instance);
    }

    /// <summary>
    /// Records that <paramref name="value"/> is read, which matters when it is a collection or dictionary.
    /// </summary>
    public T Value<T>(T value)
    {
        if (value is INotifyCollectionChanged or INotifyDictionaryChanged)
            lock (Observation.Gate)
                if (isActive && !collections.ContainsKey(value))
                    collections.Add(value, Observation.FollowChanges(value, HandleCollectionChanged));
        return value;
    }

    /// <summary>
    /// Drops every subscription; later reads and changes are ignored.
    /// </summary>
    public void Stop()
    {
        lock (Observation.Gate)
        {
            isActive = false;
            foreach (var notifying in members.Keys)
                notifying.PropertyChanged -= HandlePropertyChanged;
            foreach (var following in collections.Values)
                following?.Dispose();
            members.Clear();
            collections.Clear();
        }
    }

    void HandleCollectionChanged()
    {
        lock (Observation.Gate)
            if (isActive)
                changed();
    }

    void HandlePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        lock (Observation.Gate)
            if (isActive && sender is INotifyPropertyChanged notifying && members.TryGetValue(notifying, out var names) && (string.IsNullOrEmpty(e.PropertyName) || names.Contains(e.PropertyName)))
                changed();
    }
}

/// <summary>
/// An expression applied to an argument, evaluated again whenever what it read changes.
/// </summary>
sealed class ObservableExpression<TArgument, TResult> : SyncDisposable, IObservableExpression<TArgument, TResult>
{
    static readonly PropertyChangedEventArgs evaluationChanged = new(nameof(Evaluation));
    static readonly PropertyChangingEventArgs evaluationChanging = new(nameof(Evaluation));

    readonly TArgument argument;
    readonly Func<TArgument, Recording, TResult> evaluate;
    (Exception? Fault, TResult Result) evaluation;
    bool isEvaluating, isEvaluationStale;
    Recording? recording;

    public ObservableExpression(Func<TArgument, Recording, TResult> evaluate, TArgument argument)
    {
        this.evaluate = evaluate;
        this.argument = argument;
        lock (Observation.Gate)
            evaluation = Evaluate();
    }

    public (Exception? Fault, TResult Result) Evaluation
    {
        get
        {
            lock (Observation.Gate)
                return evaluation;
        }
    }

    protected override bool Dispose(bool disposing)
    {
        lock (Observation.Gate)
        {
            recording?.Stop();
            recording = null;
        }
        return true;
    }

    /// <summary>
    /// Evaluates the expression with a new recording and drops the previous one. A change that
    /// arrives while evaluating makes it evaluate once more.
    /// </summary>
    (Exception? Fault, TResult Result) Evaluate()
    {
        (Exception? Fault, TResult Result) next;
        isEvaluating = true;
        try
        {
            do
            {
                isEvaluationStale = false;
                var previous = recording;
                recording = new Recording(HandleChanged);
                try
                {
                    recording.Value(argument);
                    next = (null, evaluate(argument, recording));
                }
                catch (Exception ex)
                {
                    next = (ex, default!);
                }
                previous?.Stop();
            } while (isEvaluationStale);
        }
        finally
        {
            isEvaluating = false;
        }
        return next;
    }

    void HandleChanged()
    {
        if (isEvaluating)
        {
            isEvaluationStale = true;
            return;
        }
        if (IsDisposed)
            return;
        var next = Evaluate();
        Set(evaluationChanging, evaluationChanged, ref evaluation, in next);
    }
}
