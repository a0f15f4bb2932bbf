using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using System.Collections.Generic;
using Epiforge.Extensions.Blazor;
using Tachyon.Client.Components.Controls;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Formulas;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>Dialog for choosing what fills a formula builder slot, either from a searchable list of items or as a literal value of a selected type.</summary>
public partial class FormulaChoiceDialog : ReactiveComponentBase
{
    /// <summary>Formula labels used by the dialog.</summary>
    [Parameter]
    public FormulaLabels Labels { get; set; } = default!;

    /// <summary>Slot to edit.</summary>
    [Parameter]
    public IFormulaBuilderSlot Slot { get; set; } = default!;

    /// <summary>
    /// Static and read-only, so the list of built-in types is built once and shared by all
    /// instances.
    /// </summary>
    private static readonly IReadOnlyList<BuiltInType> builtInTypes = Enum.GetValues<BuiltInType>();

    /// <summary>
    /// Each literal type keeps its own nullable value field, so null means nothing has been entered
    /// for that type.
    /// </summary>
    private DateTimeOffset? dateTimeValue;
    private decimal? decimalValue;
    private double? doubleValue;
    private long? longValue;
    private DateTimeOffset? rangeEndValue;
    private DateTimeOffset? rangeStartValue;
    /// <summary>
    /// Text used to filter the list of items; null means no filter has been typed.
    /// </summary>
    private string? search;
    /// <summary>
    /// Type of literal currently being entered; null while choosing from the item list.
    /// </summary>
    private Type? selectedLiteralType;
    private string? stringValue;
    private string? timeSpanText;

    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = default!;

    /// <summary>Selectable item in the list of choices.</summary>
    private sealed record Item
    {
        /// <summary>
        /// Defaults to empty rather than null so display code can use it without null checks.
        /// </summary>
        public string Text { get; init; } = string.Empty;
        public string SecondaryText { get; init; } = string.Empty;
        public string? Icon { get; init; }
        public object? Result { get; init; }
        /// <summary>
        /// Set when choosing this item switches to entering a literal of that type instead of
        /// returning a result.
        /// </summary>
        public Type? LiteralType { get; init; }
    }
}
