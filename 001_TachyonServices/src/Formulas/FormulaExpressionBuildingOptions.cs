using System;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Collections.Specialized;
using Tachyon.Services.Dynamo;

namespace Tachyon.Services.Formulas;

public sealed class FormulaExpressionBuildingOptions : INotifyDictionaryChanged
{
    private readonly ReadOnlyObservableRangeDictionary<Guid, object?> parameterValues;

    /// <summary>
    /// Looking up an id that is not present throws, as with a dictionary indexer.
    /// </summary>
    public object? this[Guid parameterId] => parameterValues[parameterId];

    public IDynamoPerson? Perspective { get; }

    public event EventHandler<NotifyDictionaryChangedEventArgs<object, object?>>? DictionaryChanged;
}
