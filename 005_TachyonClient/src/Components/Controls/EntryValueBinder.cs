using System;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls
{
    /// <summary>
    /// Holds a view entry's value and its text form for one column.
    /// </summary>
    public class EntryValueBinder : SyncDisposable
    {
        readonly Guid columnId;
        readonly IViewEntry entry;
        string textValue;
        IViewEntryValue value;

        public string TextValue
        {
            get;
            set;
        }

        public IViewEntryValue Value
        {
            get;
            set;
        }
    }
}
