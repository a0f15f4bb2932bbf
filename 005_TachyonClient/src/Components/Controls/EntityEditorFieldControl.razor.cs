using System;
using System.Threading.Tasks;
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Nito.AsyncEx;
using Tachyon.Client.Models;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services.Editors;

namespace Tachyon.Client.Components.Controls
{
    /// <summary>
    /// Editor for one field's value; it loads the current value into the typed property matching
    /// the field's data type and can offer a list of choices.
    /// </summary>
    public class EntityEditorFieldControl : ReactiveComponentBase
    {
        MudExtensions.MudSelectExtended<IEntityEditorFieldValueChoice> choiceSelect;
        readonly EntryValueBinderCache entryValueBinders = new();
        ElementReference inputContainer;
        bool isEditingMultiLineText, isFocusRequestHandled, isMultiLineTextFocusPending;
        MudTextField<string> multiLineTextField;
        ElementReference multiLineTextFieldContainer;
        string multiLineTextFieldContainerId;
        IEntityEditorField parameterizedField;
        DateTimeOffset? pendingRangeEnd, pendingRangeStart;
        string pendingTimeSpanText;
        DateTimeTextField rangeEndField, rangeStartField;
        int selectKey;
        object selectedValue;
        int validatedSelectKey;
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
            var entityIds = await DialogService.SelectCreateEntitiesAsync(Field.Editor, parameterizedField?.ValueType.Iri);
            if (entityIds?.Count > 0)
                parameterizedField!.Values.AddFromEntity(entityIds[0]);
        }

        async Task HandleInputOnKeyDownAsync(KeyboardEventArgs e)
        {
            if (e.Key is "Enter")
                await OnEnterPressed.InvokeAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Focus is applied only once per field, and only after the container element has
            // rendered.
            if (IsFocusRequested && !isFocusRequestHandled && inputContainer.Context is not null)
            {
                await JSRuntime.InvokeVoidAsync("tachyon.sharedRuntime.focusElement", inputContainer);
                isFocusRequestHandled = true;
                await OnFocusRequestHandled.InvokeAsync();
            }
        }

        /// <summary>
        /// Resets every typed value, then reloads from the new field. Bumping selectKey gives the
        /// choice select a new key so it is rebuilt rather than keeping a stale selection.
        /// </summary>
        async Task OnFieldIndexChangedAsync()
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
            ++selectKey;
            var field = Field;
            // A field without a path has no value to load; any leftover values on the previous
            // parameterized field are cleared first.
            if (!(field?.Path.IsSet ?? false))
            {
                if ((parameterizedField is IEntityEditorParameterizedField) && (parameterizedField.Values.Count > 0))
                    parameterizedField.Values.Clear();
                parameterizedField = field;
                return;
            }
            var value = field.Values.Always();
            var valueType = field.ValueType;
            var isMultiLineText = valueType is TextDataType textDataType && textDataType.IsMultiline;
            // Multiline text needs no choices, so it returns before the asynchronous choice
            // update.
            if (isMultiLineText)
            {
                isEditingMultiLineText = false;
                isMultiLineTextFocusPending = false;
                TextValue = value.AsString;
                parameterizedField = field;
                return;
            }
            // Resumes on the captured context so the properties below are set on the renderer's
            // thread.
            await field.Values.EntityEditor.UpdateChoicesAsync(field).ConfigureAwait(true);
            // If Field changed while choices were loading, a newer call owns the state, so this
            // stale one stops.
            if (field.Index != Field.Index)
                return;
            if (field.Values.Count > 0 && field is IEntityEditorParameterizedField)
                field.Values.Clear();
            switch (valueType)
            {
                case BooleanDataType:
                    BooleanValue = value.AsBoolean;
                    break;
                case DecimalDataType:
                    DecimalValue = value.AsDecimal;
                    break;
                case DateOnlyDataType:
                case DateTimeDataType:
                case DateTimeOffsetDataType:
                case TimeOnlyDataType:
                    var dateTime = value.AsDateTimeOffset;
                    switch (valueType)
                    {
                        case DateOnlyDataType:
                            // Date-only fields drop the time of day.
                            dateTime = dateTime?.Date;
                            break;
                    }
                    DateTimeValue = dateTime;
                    pendingRangeStart = null;
                    pendingRangeEnd = null;
                    break;
                case DateTimeRangeDataType:
                    var rangeValue = value.AsRange;
                    RangeStartValue = rangeValue?.Start;
                    RangeEndValue = rangeValue?.End;
                    pendingRangeEnd = null;
                    pendingRangeStart = null;
                    break;
                case FloatDataType:
                    FloatValue = value.AsDouble;
                    break;
                case IntegerDataType:
                    IntegerValue = value.AsInt64;
                    break;
                case TextDataType:
                    TextValue = value.AsString;
                    break;
                case TimeSpanDataType:
                    TimeSpanText = value.AsTimeSpan?.ToString();
                    pendingTimeSpanText = null;
                    break;
            }
            // IRI and trait values are not matched against the choice list.
            if ((valueType is not IriDataType) && (valueType is not TraitDataType) && field.Footprint.IsSet)
                SelectedChoice = field.Values.EntityEditor.FindChoice(value);
            parameterizedField = field;
        }

        protected override Task OnParametersSetAsync()
        {
            if (Field != parameterizedField)
            {
                // Captured before reset so focus can be moved into the multiline field once the
                // new field has loaded.
                var outerIsMultiLineTextFocusPending = isMultiLineTextFocusPending;
                isFocusRequestHandled = false;
                isMultiLineTextFocusPending = false;
                // Loading runs without being awaited by the parameter pass; cancellations are
                // swallowed and the component re-renders on the dispatcher when it finishes.
                OnFieldIndexChangedAsync().ContinueWith(t =>
                {
                    if (t.IsCanceled)
                        return;
                    if (t.IsFaulted)
                    {
                        // Handle rethrows any inner exception that is not a TaskCanceledException.
                        t.Exception.Flatten().Handle(static ex => ex is TaskCanceledException);
                        return;
                    }
                    InvokeAsync(() =>
                    {
                        if (multiLineTextField is not null && outerIsMultiLineTextFocusPending)
                            multiLineTextField.FocusAsync().ContinueWith(t =>
                            {
                                t.DismissCancellation();
                            }).Forget();
                        StateHasChanged();
                    }).Forget();
                }).Forget();
            }
            return base.OnParametersSetAsync();
        }
    }
}
