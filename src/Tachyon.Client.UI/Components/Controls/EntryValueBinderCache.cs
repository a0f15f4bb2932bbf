/*
 * Keeps one binder per view entry for one column, matching entries by reference identity. A
 * request for another column disposes the old binder and makes a new one. Property changes from
 * every live binder are raised again through BinderPropertyChanged. Dispose unhooks and disposes
 * them all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls
{
    internal sealed class EntryValueBinderCache
        : IDisposable
    {
        /// <summary>
        /// Reference equality gives two distinct entries separate binders, even if they compare as
        /// equal.
        /// </summary>
        readonly Dictionary<IViewEntry, (Guid ColumnId, EntryValueBinder Binder)> binders;

        public event PropertyChangedEventHandler BinderPropertyChanged;

        public EntryValueBinderCache() => binders = new(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// The entry's binder for the column; a binder made for another column is replaced.
        /// </summary>
        public EntryValueBinder Get(IViewEntry entry, Guid columnId)
        {
            if (binders.TryGetValue(entry, out var cached) && cached.ColumnId == columnId)
                return cached.Binder;
            // When the entry is not cached, cached is the default tuple with a null binder, so
            // nothing is released.
            if (cached.Binder is not null)
                Release(cached.Binder);
            var binder = new EntryValueBinder(entry, columnId);
            binder.PropertyChanged += HandleBinderPropertyChanged;
            binders[entry] = (columnId, binder);
            return binder;
        }

        public void Dispose()
        {
            foreach (var (_, binder) in binders.Values)
                Release(binder);
            binders.Clear();
        }

        void HandleBinderPropertyChanged(object? sender, PropertyChangedEventArgs e) => BinderPropertyChanged?.Invoke(sender, e);

        void Release(EntryValueBinder binder)
        {
            // Unhooking comes before disposal, so a disposed binder no longer raises events
            // through this cache.
            binder.PropertyChanged -= HandleBinderPropertyChanged;
            binder.Dispose();
        }
    }
}
