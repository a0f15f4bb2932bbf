/*
 * Keeps one column's value of a view entry in step with its text: the constructor reads the value,
 * formats it and subscribes to the entry's values, so a later change rereads the column, and
 * disposing unsubscribes.
 */
using System;
using Epiforge.Extensions.Collections.Specialized;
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

        public EntryValueBinder(IViewEntry entry, Guid columnId)
        {
            this.entry = entry;
            this.columnId = columnId;
            value = Read();
            textValue = value.ToText();
            entry.Values.DictionaryChanged += HandleValuesChanged;
        }

        public string TextValue
        {
            get => textValue;
            set => SetBackedProperty(ref textValue, value);
        }

        public IViewEntryValue Value
        {
            get => value;
            set
            {
                if (SetBackedProperty(ref this.value, value))
                    TextValue = value.ToText();
            }
        }

        protected override bool Dispose(bool disposing)
        {
            if (disposing)
                entry.Values.DictionaryChanged -= HandleValuesChanged;
            return true;
        }

        /// <summary>
        /// Any change to the dictionary, even in another column, rereads this column; Value's
        /// setter then updates TextValue only when the read value differs.
        /// </summary>
        void HandleValuesChanged(object? sender, NotifyDictionaryChangedEventArgs<Guid, IViewEntryValue> e) => Value = Read();

        /// <summary>
        /// A missing column reads as ViewEntryNullValue.Instance, not null, so ToText has a value
        /// to call on.
        /// </summary>
        IViewEntryValue Read() => entry.Values.TryGetValue(columnId, out var read) ? read : ViewEntryNullValue.Instance;
    }
}
