/*
 * Edits one field of an entity editor, holding a local copy of its value typed by the field's data
 * type. When a different field instance arrives, every local copy is cleared. For multi-line text
 * the value is loaded at once; for other types the field's initialization is awaited first, then
 * the value is loaded into the copy for its type and matched against the choices. A continuation
 * then re-renders on the renderer's context. Edits flow back through SetValue, SetRange and
 * SetTimeSpanText, which write Field.Value. A focus request is met once per field, after a render,
 * through a JavaScript call.
 */
using System;
using System.Threading.Tasks;
using Epiforge.Extensions.Blazor;
using Epiforge.Extensions.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Nito.AsyncEx;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services.Editors;

namespace Tachyon.Client.Components.Controls
{
    public partial class EntityEditorFieldControl : ReactiveComponentBase
    {
        MudSelect<IEntityEditorFieldValueChoice> choiceSelect;
        ElementReference inputContainer;
        /// <summary>
        /// isFocusRequestHandled stops the focus call from repeating on later renders; it is
        /// cleared only when the field changes.
        /// </summary>
        bool isEditingMultiLineText, isFocusRequestHandled, isMultiLineTextFocusPending;
        MudTextField<string> multiLineTextField;
        ElementReference multiLineTextFieldContainer;
        string multiLineTextFieldContainerId;
        /// <summary>
        /// The field whose value was last loaded into the local copies. A Field that differs from
        /// it triggers a reload.
        /// </summary>
        IEntityEditorField parameterizedField;
        DateTimeOffset? pendingRangeEnd, pendingRangeStart;
        string pendingTimeSpanText;
        DateTimeTextField rangeEndField, rangeStartField;
        /// <summary>
        /// Incremented each time the field changes.
        /// </summary>
        int selectKey;
        object selectedValue;
        int validatedSelectKey;
        /// <summary>
        /// At most one of these typed copies is filled from the value, the one matching the field's
        /// data type; the others stay null after a field change.
        /// </summary>
        bool? BooleanValue { get; set; }
        DateTimeOffset? DateTimeValue { get; set; }
        decimal? DecimalValue { get; set; }

        [Parameter]
        public IEntityEditorField Field { get; set; }

        [Parameter]
        public bool IsFocusRequested { get; set; }

        double? FloatValue { get; set; }

        [Inject]
        IJSRuntime JSRuntime { get; set; }

        long? IntegerValue { get; set; }

        [Parameter]
        public EventCallback OnEnterPressed { get; set; }

        [Parameter]
        public EventCallback OnFocusRequestHandled { get; set; }

        DateTimeOffset? RangeEndValue { get; set; }

        DateTimeOffset? RangeStartValue { get; set; }

        IEntityEditorFieldValueChoice SelectedChoice { get; set; }

        string TextValue { get; set; }

        string TimeSpanText { get; set; }

        [Inject]
        IDialogService DialogService { get; set; }

        [Inject]
        IBlazorFramework BlazorFramework { get; set; }

        async Task HandleCreateChoiceOnClickAsync()
        {
            var entityIds = await DialogService.ShowCreateChoiceDialogAsync(BlazorFramework, Field);
            // Only the first created id becomes the value; a null or empty result leaves the value
            // as it was.
            if (entityIds?.Count > 0)
                Field.Value = entityIds[0];
        }

        IEntityEditorField? watchedField;

        /// <summary>
        /// The field renders again as its value, validity or choices change.
        /// </summary>
        protected override void OnParametersSet() =>
            Watch(Field, out watchedField);

        /// <summary>
        /// Whether the field is chosen from its choices (an entity or a list value) rather than typed.
        /// </summary>
        bool IsChoice => Field.DataType is DataType.Id or DataType.Subject or DataType.DataType or DataType.ListValue or DataType.Person or DataType.WorkItem or DataType.Assignment or DataType.TimeSlice or DataType.Trait;

        /// <summary>
        /// Any read-only reason other than None makes the field read-only.
        /// </summary>
        bool IsReadOnly => Field.ReadOnlyReason is not EntityEditorFieldReadOnlyReason.None;

        /// <summary>
        /// A required field named "Start" with no value shows "Start is required"; other
        /// invalidities show no text.
        /// </summary>
        string? ErrorText => Field.Invalidity switch
        {
            EntityEditorFieldInvalidity.Required => $"{Field.Name} is required",
            EntityEditorFieldInvalidity.ReferenceDeleted => "That was deleted",
            _ => null
        };

        /// <summary>
        /// The text comes from the first of these that applies: empty for no choice, the entry's
        /// first value formatted, a built-in trait subject's type name, a trait subject's trait id,
        /// or the value's own ToString.
        /// </summary>
        static string ChoiceText(IEntityEditorFieldValueChoice? choice) =>
            choice is null ? string.Empty : choice.Entry?.Values.Values.FirstOrDefault() is { } value ? TimingFormulaValueControl.Format(value)
            : choice.Value is BuiltInTraitSubject builtIn ? builtIn.BuiltInType.ToString() : choice.Value is TraitTraitSubject trait ? trait.TraitId.ToString() : choice.Value.ToString() ?? string.Empty;

        /// <summary>
        /// Writes a value the person gave back to the field.
        /// </summary>
        void SetValue(object? value) =>
            Field.Value = value;

        /// <summary>
        /// The typed ends are always kept locally; the field's value changes only in the cases
        /// below.
        /// </summary>
        void SetRange(DateTimeOffset? start, DateTimeOffset? end)
        {
            (RangeStartValue, RangeEndValue) = (start, end);
            // Only two present, ordered ends make a range. With one end given and the other empty,
            // no branch matches, since a comparison with null is false, so the field keeps its
            // earlier value until both ends are set.
            if (start is { } rangeStart && end is { } rangeEnd && rangeStart <= rangeEnd)
                SetValue(new DateTimeOffsetRange(rangeStart, rangeEnd));
            else if (start is null && end is null)
                SetValue(null);
            // An end before the start leaves the range without a value, so the field shows its error.
            else if (start > end)
                SetValue(null);
        }

        void SetTimeSpanText(string? text)
        {
            TimeSpanText = text;
            // Blank text clears the value, and text such as "1:30" sets one hour thirty. Text that
            // does not parse leaves the field's value unchanged while the typed text stays
            // visible.
            if (string.IsNullOrWhiteSpace(text))
                SetValue(null);
            else if (TimeSpan.TryParse(text, System.Globalization.CultureInfo.CurrentCulture, out var length))
                SetValue(length);
        }

        async Task HandleInputOnKeyDownAsync(KeyboardEventArgs e)
        {
            // Enter raises OnEnterPressed; other keys do nothing.
            if (e.Key is "Enter")
                await OnEnterPressed.InvokeAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // The focus call waits until the input container has been captured by a render, and
            // runs once per field.
            if (IsFocusRequested && !isFocusRequestHandled && inputContainer.Context is not null)
            {
                await JSRuntime.InvokeVoidAsync("tachyon.sharedRuntime.focusElement", inputContainer);
                isFocusRequestHandled = true;
                await OnFocusRequestHandled.InvokeAsync();
            }
        }

        async Task OnFieldChangedAsync()
        {
            BooleanValue = null;
            DateTimeValue = null;
            DecimalValue = null;
            FloatValue = null;
            IntegerValue = null;
            pendingRangeStart = null;
            pendingRangeEnd = null;
            pendingTimeSpanText = null;
            RangeStartValue = null;
            RangeEndValue = null;
            TextValue = null;
            TimeSpanText = null;
            SelectedChoice = null;
            // The select key changes along with the field.
            ++selectKey;
            var field = Field;
            if (field is null)
            {
                // A null field is still recorded, so a repeated null parameter does not reload.
                parameterizedField = field;
                return;
            }
            var value = field.Value;
            var valueType = field.DataType;
            // Multi-line text is loaded at once, without waiting for initialization, and any
            // editing or pending focus state is reset.
            if (valueType is DataType.MultiLineText)
            {
                isEditingMultiLineText = false;
                isMultiLineTextFocusPending = false;
                TextValue = value as string;
                parameterizedField = field;
                return;
            }
            // ConfigureAwait(true) resumes on the captured context, so the copies below are set
            // where the component runs.
            await field.Initialization.ConfigureAwait(true);
            // If the field was replaced during the wait, this load is dropped and the newer
            // field's load fills the copies.
            if (field != Field)
                return;
            switch (valueType)
            {
                case DataType.Boolean:
                    BooleanValue = value as bool?;
                    break;
                case DataType.Decimal:
                    DecimalValue = value as decimal?;
                    break;
                case DataType.DateTime:
                    DateTimeValue = value as DateTimeOffset?;
                    pendingRangeStart = null;
                    pendingRangeEnd = null;
                    break;
                case DataType.DateTimeRange:
                    var rangeValue = value as DateTimeOffsetRange?;
                    RangeStartValue = rangeValue?.Start;
                    RangeEndValue = rangeValue?.End;
                    pendingRangeEnd = null;
                    pendingRangeStart = null;
                    break;
                case DataType.Float:
                    FloatValue = value as double?;
                    break;
                case DataType.Integer:
                    IntegerValue = value as long?;
                    break;
                case DataType.SingleLineText:
                    TextValue = value as string;
                    break;
                case DataType.TimeSpan:
                    // TimeSpan's default text, such as "01:30:00", is what SetTimeSpanText later
                    // parses back.
                    TimeSpanText = (value as TimeSpan?)?.ToString();
                    pendingTimeSpanText = null;
                    break;
            }
            // A value is matched against the choice list, where the field offers one.
            SelectedChoice = field.Choices.FirstOrDefault(choice => Equals(choice.Value, value));
            // Marks this field as loaded; until this point, OnParametersSetAsync still sees the
            // field as changed.
            parameterizedField = field;
        }

        protected override Task OnParametersSetAsync()
        {
            // Reloading happens only for a different field instance, not on each parameter pass.
            if (Field != parameterizedField)
            {
                // A pending multi-line focus is captured before the reset, so it can still be
                // honoured once the new field is loaded.
                var outerIsMultiLineTextFocusPending = isMultiLineTextFocusPending;
                isFocusRequestHandled = false;
                isMultiLineTextFocusPending = false;
                OnFieldChangedAsync().ContinueWith(t =>
                {
                    // A canceled load neither renders nor focuses.
                    if (t.IsCanceled)
                        return;
                    if (t.IsFaulted)
                    {
                        // Handle treats TaskCanceledException as handled and throws any other
                        // exception again inside an AggregateException.
                        t.Exception.Flatten().Handle(static ex => ex is TaskCanceledException);
                        return;
                    }
                    // The continuation may run off the renderer's context, so focusing and
                    // StateHasChanged are sent back through InvokeAsync.
                    InvokeAsync(() =>
                    {
                        if (multiLineTextField is not null && outerIsMultiLineTextFocusPending)
                            multiLineTextField.FocusAsync().AsTask().ContinueWith(t =>
                            {
                                t.DismissCancellation();
                            }).Forget();
                        // The loaded copies changed outside an event handler, so a render has to
                        // be asked for.
                        StateHasChanged();
                    }).Forget();
                }).Forget();
            }
            return base.OnParametersSetAsync();
        }
    }
}
