/*
 * Presents a live scalar query as a single Value property. Each property change the wrapped query
 * raises, whatever its name, is re-raised as a change of Value, using args cached once per class.
 * Value reads the wrapped query's current evaluation result on every call. Dispose unsubscribes
 * both handlers and then disposes the wrapped query, which this object owns.
 */
using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable.Query;
namespace Tachyon.Services.Dynamo;

using System.ComponentModel;

public class DynamoCoreValueQuery : SyncDisposable, IDynamoValueQuery
{
    static readonly PropertyChangedEventArgs valueChanged = new(nameof(Value));
    static readonly PropertyChangingEventArgs valueChanging = new(nameof(Value));

    readonly DynamoCore core;
    readonly IObservableScalarQuery<object?> observable;

    /// <summary>
    /// Takes ownership of the live scalar query, passing on its changes as changes of Value.
    /// </summary>
    public DynamoCoreValueQuery(DynamoCore core, IObservableScalarQuery<object?> observable)
    {
        this.core = core;
        this.observable = observable;
        observable.PropertyChanging += HandleObservablePropertyChanging;
        observable.PropertyChanged += HandleObservablePropertyChanged;
    }

    /// <summary>
    /// The value, or null while working it out faults.
    /// </summary>
    public object? Value => observable.Evaluation.Result;

    protected override bool Dispose(bool disposing)
    {
        if (disposing)
        {
            observable.PropertyChanging -= HandleObservablePropertyChanging;
            observable.PropertyChanged -= HandleObservablePropertyChanged;
            observable.Dispose();
        }
        return true;
    }

    /// <summary>
    /// The inner property name is ignored. Any inner change is reported as Value, so bindings to
    /// Value refresh on every inner update.
    /// </summary>
    void HandleObservablePropertyChanged(object? sender, PropertyChangedEventArgs e) => OnPropertyChanged(valueChanged);

    void HandleObservablePropertyChanging(object? sender, PropertyChangingEventArgs e) => OnPropertyChanging(valueChanging);
}
