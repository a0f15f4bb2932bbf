using Epiforge.Extensions.Expressions.Observable.Query;
using Nito.AsyncEx;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Views;

/// <summary>
/// Represents the options to create a <see cref="IView"/>
/// </summary>
public class ViewOptions : IViewOptions
{
    /// <summary>
    /// The view collection synchronization reader-writer lock
    /// </summary>
    public required AsyncReaderWriterLock CollectionSynchronizationReaderWriterLock { get; init; }

    /// <summary>
    /// The people query
    /// </summary>
    public required IObservableCollectionQuery<IDynamoPerson> PeopleQuery { get; init; }
}
