// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
using System.Collections;
using System.Collections.Specialized;
using Epiforge.Extensions.Components;

namespace Epiforge.Extensions.Collections.ObjectModel;

/// <summary>
/// Extension methods for observable lists and their change notifications.
/// </summary>
public static class CollectionExtensions
{
    /// <summary>
    /// Copies change event arguments, with their own lists of items, so they can be queued and
    /// handled later.
    /// </summary>
    /// <param name="e">The arguments to copy.</param>
    /// <param name="disposeNewItems">Whether the copy owns its new items: disposing the copy then disposes those that are <see cref="IDisposable"/>.</param>
    /// <returns>The copy, which is <see cref="IDisposable"/>.</returns>
    public static NotifyCollectionChangedEventArgs Clone(this NotifyCollectionChangedEventArgs e, bool disposeNewItems = false)
    {
        IList? newItems = e.NewItems is null ? null : new ArrayList(e.NewItems);
        IList? oldItems = e.OldItems is null ? null : new ArrayList(e.OldItems);
        return e.Action switch
        {
            NotifyCollectionChangedAction.Add => new ClonedNotifyCollectionChangedEventArgs(disposeNewItems, NotifyCollectionChangedAction.Add, newItems!, e.NewStartingIndex),
            NotifyCollectionChangedAction.Remove => new ClonedNotifyCollectionChangedEventArgs(disposeNewItems, NotifyCollectionChangedAction.Remove, oldItems!, e.OldStartingIndex),
            NotifyCollectionChangedAction.Replace => new ClonedNotifyCollectionChangedEventArgs(disposeNewItems, newItems!, oldItems!, e.NewStartingIndex),
            NotifyCollectionChangedAction.Move => new ClonedNotifyCollectionChangedEventArgs(disposeNewItems, newItems!, e.NewStartingIndex, e.OldStartingIndex),
            _ => new ClonedNotifyCollectionChangedEventArgs(disposeNewItems)
        };
    }

    /// <summary>
    /// Calls <paramref name="observer"/> with the list each time it changes (not at once).
    /// </summary>
    /// <param name="list">A list that is <see cref="INotifyCollectionChanged"/>.</param>
    /// <param name="observer">Called with <paramref name="list"/> after each change.</param>
    /// <returns>An object whose disposal stops the calls.</returns>
    /// <exception cref="ArgumentException"><paramref name="list"/> does not tell of its changes.</exception>
    public static IDisposable Observe<T>(this IReadOnlyList<T> list, Action<IReadOnlyList<T>> observer)
    {
        if (list is not INotifyCollectionChanged notifying)
            throw new ArgumentException("The list does not tell of its changes.", nameof(list));
        NotifyCollectionChangedEventHandler handler = (_, _) => observer(list);
        notifying.CollectionChanged += handler;
        return new DisposableAction(() => notifying.CollectionChanged -= handler);
    }

    sealed class ClonedNotifyCollectionChangedEventArgs : NotifyCollectionChangedEventArgs, IDisposable
    {
        readonly bool disposeNewItems;

        public ClonedNotifyCollectionChangedEventArgs(bool disposeNewItems) : base(NotifyCollectionChangedAction.Reset) =>
            this.disposeNewItems = disposeNewItems;

        public ClonedNotifyCollectionChangedEventArgs(bool disposeNewItems, NotifyCollectionChangedAction action, IList changedItems, int startingIndex) : base(action, changedItems, startingIndex) =>
            this.disposeNewItems = disposeNewItems;

        public ClonedNotifyCollectionChangedEventArgs(bool disposeNewItems, IList newItems, IList oldItems, int startingIndex) : base(NotifyCollectionChangedAction.Replace, newItems, oldItems, startingIndex) =>
            this.disposeNewItems = disposeNewItems;

        public ClonedNotifyCollectionChangedEventArgs(bool disposeNewItems, IList changedItems, int index, int oldIndex) : base(NotifyCollectionChangedAction.Move, changedItems, index, oldIndex) =>
            this.disposeNewItems = disposeNewItems;

        public void Dispose()
        {
            if (disposeNewItems && NewItems is not null)
                foreach (var item in NewItems.OfType<IDisposable>())
                    item.Dispose();
        }
    }
}
