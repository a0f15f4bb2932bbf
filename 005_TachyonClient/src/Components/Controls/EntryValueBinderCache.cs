using System;
using System.Collections.Generic;
using System.ComponentModel;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls
{
    /// <summary>
    /// Keeps one binder per view entry, paired with the column it was made for.
    /// </summary>
    internal sealed class EntryValueBinderCache
        : IDisposable
    {
        readonly Dictionary<IViewEntry, (Guid ColumnId, EntryValueBinder Binder)> binders;

        /// <summary>
        /// Raised when a property of any cached binder changes.
        /// </summary>
        public event PropertyChangedEventHandler BinderPropertyChanged;
    }
}
