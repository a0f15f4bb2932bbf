/*
 * A window over a perspective's entries, chosen by its pagination. Entries can be read directly or
 * through an observer, and SetPaginationAsync changes which ones it holds.
 */
namespace Tachyon.Services.Views;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Tachyon.Data;

public interface IViewPerspectivePager : IDisposable
{
    ReadOnlyObservableCollection<IViewEntry> Entries { get; }

    Range EntryRange { get; }

    Guid Id { get; }

    bool IsFirstColumnOnly { get; }

    ViewPerspectivePagerPagination Pagination { get; }

    IViewPerspective Perspective { get; }

    IDisposable ObserveEntries(Action<IReadOnlyList<IViewEntry>> observer);

    Task SetPaginationAsync(ViewPerspectivePagerPagination pagination);
}
