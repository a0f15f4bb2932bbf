using System;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Tachyon.Client.Services.TextParsing;

namespace Tachyon.Client.Components.Controls
{
    /// <summary>
    /// Text box that parses typed date-time text into a value and also offers a picker;
    /// ValueChanged fires only when the value actually changes.
    /// </summary>
    public class DateTimeTextField : ComponentBase
    {
        bool isPickerOpen, isPickerViewPending;
        DateTimeOffset? knownValue;
        MudExtensions.MudDateTimePicker<DateTimeOffset?> picker;
        string text;
        MudTextField<string> textField;

        [Parameter]
        public string Class { get; set; }

        [Parameter]
        public bool Clearable { get; set; }

        [Parameter]
        public bool Error { get; set; }

        [Parameter]
        public string ErrorText { get; set; }

        [Parameter]
        public string HelperText { get; set; }

        /// <summary>
        /// True when the current culture's long time pattern has an AM/PM designator, e.g. "h:mm:ss
        /// tt".
        /// </summary>
        static bool IsAmPm => DateTimeFormatInfo.CurrentInfo.LongTimePattern.Contains("tt");

        [Parameter]
        public string Label { get; set; }

        [Parameter]
        public Margin Margin { get; set; }

        [Parameter]
        public string Placeholder { get; set; }

        [Parameter]
        public bool ReadOnly { get; set; }

        [Parameter]
        public bool Required { get; set; }

        [Parameter]
        public string RequiredError { get; set; }

        [Parameter]
        public Func<DateTimeOffset?, string> Validation { get; set; }

        [Parameter]
        public DateTimeOffset? Value { get; set; }

        [Parameter]
        public EventCallback<DateTimeOffset?> ValueChanged { get; set; }

        async Task HandlePickerOnKeyDownAsync(KeyboardEventArgs e)
        {
            // Escape closes the picker and puts back the last typed text, undoing any picker
            // change shown in the box, then revalidates it.
            if (e.Key == "Escape")
            {
                isPickerOpen = false;
                await textField.SetText(text);
                await ((MudFormComponent<string, string>)textField).ValidateAsync();
            }
        }

        async Task HandlePickerValueChangedAsync(DateTimeOffset? value)
        {
            // A static picker is closed once a value is chosen; other variants close themselves.
            if (picker.PickerVariant == PickerVariant.Static)
                isPickerOpen = false;
            await SetValueAsync(value);
        }

        async Task HandleTextChangedAsync(string newText)
        {
            text = newText;
            // Unparseable text yields null, so the bound value is cleared while the text stays as
            // typed.
            await SetValueAsync(DateTimeTextParser.Parse(newText)?.ToDateTimeOffset());
        }

        async Task SetValueAsync(DateTimeOffset? value)
        {
            if (Value != value)
                await ValueChanged.InvokeAsync(value);
        }

        /// <summary>
        /// Before the text field has rendered there is nothing to validate and this completes at
        /// once.
        /// </summary>
        public Task ValidateAsync() => ((MudFormComponent<string, string>)textField)?.ValidateAsync() ?? Task.CompletedTask;
    }
}
