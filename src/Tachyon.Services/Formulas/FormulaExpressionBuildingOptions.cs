using System;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Collections.Specialized;
using Tachyon.Services.Dynamo;

namespace Tachyon.Services.Formulas;

public sealed class FormulaExpressionBuildingOptions : INotifyDictionaryChanged
{
    private readonly ReadOnlyObservableRangeDictionary<Guid, object?> parameterValues;

    /// <summary>
    /// Options with no parameter values and no perspective.
    /// </summary>
    public FormulaExpressionBuildingOptions() : this(new ObservableDictionary<Guid, object?>().AsReadOnly(), null)
    {
    }

    /// <summary>
    /// Options that read the parameter values (and tell when they change) from the perspective of
    /// the person, if any.
    /// </summary>
    public FormulaExpressionBuildingOptions(ReadOnlyObservableRangeDictionary<Guid, object?> parameterValues, IDynamoPerson? perspective)
    {
        this.parameterValues = parameterValues;
        Perspective = perspective;
        ((INotifyDictionaryChanged)parameterValues).DictionaryChanged += (_, e) => DictionaryChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Looking up an id that is not present throws, as with a dictionary indexer.
    /// </summary>
    public object? this[Guid parameterId] => parameterValues[parameterId];

    public IDynamoPerson? Perspective { get; }

    public event EventHandler<NotifyDictionaryChangedEventArgs<object, object?>>? DictionaryChanged;
}
