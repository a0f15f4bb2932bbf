/*
 * One entity's row in a pager, with its values as an observable query keyed by Guid.
 */
using Epiforge.Extensions.Expressions.Observable.Query;
namespace Tachyon.Services.Views;

using System;
using Tachyon.Data;

public interface IViewEntry : IDisposable
{
    Guid EntityId { get; }

    IViewPerspectivePager Pager { get; }

    IObservableDictionaryQuery<Guid, IViewEntryValue> Values { get; }
}
