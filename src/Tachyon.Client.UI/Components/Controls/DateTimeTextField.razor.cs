/*
 * Binds a nullable DateTimeOffset to a text field with a date picker beside it. Typed text is
 * parsed in the current culture as local time, and the picker supplies a day while keeping the
 * time of day already set. knownValue holds the last value this control knows of. When the parent
 * sends a different value, the text is rewritten, but when it echoes back a value this control
 * raised, the text is left alone. Text that cannot be parsed stays as typed, while the value
 * becomes null.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Tachyon.Client.Components.Controls
{
    public partial class DateTimeTextField : ComponentBase
    {
        bool isPickerOpen, isPickerViewPending;
        /// <summary>
        /// The last value seen from the parent or raised through ValueChanged. Comparing against it
        /// tells an outside change apart from an echo.
        /// </summary>
        DateTimeOffset? knownValue;
        MudDatePicker picker;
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
        /// True when the culture's long time pattern has the "tt" AM/PM designator, as in "h:mm:ss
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
            // Escape closes the picker and puts the field's text back to the current text, then
            // revalidates it. Other keys are ignored.
            if (e.Key == "Escape")
            {
                isPickerOpen = false;
                await textField.SetText(text);
                await textField.Validate();
            }
        }

        async Task HandlePickerValueChangedAsync(DateTimeOffset? value)
        {
            // The open flag is cleared here only for the static picker variant.
            if (picker.PickerVariant == PickerVariant.Static)
                isPickerOpen = false;
            await SetValueAsync(value);
        }

        async Task HandleTextChangedAsync(string newText)
        {
            text = newText;
            // Text that cannot be parsed, such as a half-typed entry, sets the value to null.
            // SetValueAsync leaves the text as typed in that case.
            await SetValueAsync(DateTimeOffset.TryParse(newText, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out var parsed) ? parsed : null);
        }

        /// <summary>
        /// A value set from outside shows as its text; text being typed stays as typed.
        /// </summary>
        protected override void OnParametersSet()
        {
            // Only a value that differs from the known one rewrites the text. Because
            // SetValueAsync records each value it raises, the parent passing that value back keeps
            // what the person typed.
            if (Value != knownValue)
            {
                knownValue = Value;
                // "g" is the culture's short date with short time, shown in local time; a null
                // value gives null text.
                text = Value?.ToLocalTime().ToString("g", CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// The picker chooses a day and keeps the time of day typed (or midnight).
        /// </summary>
        Task HandlePickerDateChangedAsync(DateTime? date) =>
            HandlePickerValueChangedAsync(date is { } day ? new DateTimeOffset(day.Date + (Value?.ToLocalTime().TimeOfDay ?? TimeSpan.Zero), TimeZoneInfo.Local.GetUtcOffset(day.Date)) : null);

        async Task SetValueAsync(DateTimeOffset? value)
        {
            // An unchanged value raises no ValueChanged.
            if (Value != value)
            {
                // Recorded before the callback, so the parameter update the callback may cause
                // already matches and does not reformat the text.
                knownValue = value;
                // Only a real value rewrites the text into the standard format; a null keeps
                // unparseable input visible for correction.
                if (value is not null)
                    text = value.Value.ToLocalTime().ToString("g", CultureInfo.CurrentCulture);
                await ValueChanged.InvokeAsync(value);
            }
        }

        /// <summary>
        /// Before the first render there is no text field, so validation completes at once.
        /// </summary>
        public Task ValidateAsync() => textField?.Validate() ?? Task.CompletedTask;
    }
}
