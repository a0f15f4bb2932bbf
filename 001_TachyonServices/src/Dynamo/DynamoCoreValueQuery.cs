using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable.Query;
namespace Tachyon.Services.Dynamo;

using System.ComponentModel;

/// <summary>
/// Observable single value exposed through the store, reported via property change events.
/// </summary>
public class DynamoCoreValueQuery : SyncDisposable, IDynamoValueQuery
{
    static readonly PropertyChangedEventArgs valueChanged = new(nameof(Value));
    static readonly PropertyChangingEventArgs valueChanging = new(nameof(Value));

    readonly DynamoCore core;
    readonly IObservableScalarQuery<object?> observable;
}
