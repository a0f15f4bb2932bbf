/*
 * Takes a view entry value, optional text and a data type to show it as, and keeps state for a
 * text popover and Markdown source and plain text.
 */
using Microsoft.AspNetCore.Components;
using Tachyon.Data;

namespace Tachyon.Client.Components.Controls
{
    public partial class EntryValueDisplay : ComponentBase
    {
        bool isTextPopoverOpen;
        string markdownPlainText;
        string markdownSource;

        [Parameter]
        public DataType? DisplayDataType { get; set; }

        [Parameter]
        public string TextValue { get; set; }

        [Parameter]
        public IViewEntryValue Value { get; set; }
    }
}
