using System.Collections.ObjectModel;
using OneOf;
using Tachyon.Data;
using Tachyon.Services.Views;

namespace Tachyon.Services.Editors;

/// <summary>
/// Defines a field in an editor that is associated with the intrinsic data or trait value of Dynamo entities, providing access to the field's properties and values.
/// </summary>
/// <remarks>This interface enables interaction with individual fields within an editor, offering information about
/// the field's current and original values, data type, and data source, as well as support for change tracking through
/// property change notifications.</remarks>
public interface IEntityEditorField : global::System.IDisposable, global::Epiforge.Extensions.Components.IDisposalStatus, global::Epiforge.Extensions.Components.INotifyDisposalOverridden, global::Epiforge.Extensions.Components.INotifyDisposed, global::Epiforge.Extensions.Components.INotifyDisposing, global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging {
    /// <summary>
    /// True when a new choice can be created for this field through StartCreatingChoiceAsync.
    /// </summary>
    bool CanCreateChoice { get; }
    /// <summary>
    /// Live list of entities that may be chosen for a reference-typed field.
    /// </summary>
    ReadOnlyObservableCollection<IEntityEditorFieldValueChoice> Choices { get; }
    /// <summary>
    /// Value as stored in the data layer, used to decide IsChanged.
    /// </summary>
    object? CurrentValue { get; }
    /// <summary>
    /// Data type that decides which values are accepted and whether Choices applies.
    /// </summary>
    DataType DataType { get; }
    /// <summary>
    /// The editor that owns this field and applies its value rules.
    /// </summary>
    IEntityEditor Editor { get; }
    /// <summary>
    /// View entry describing this field for display, when one exists.
    /// </summary>
    IViewEntry? Entry { get; }
    /// <summary>
    /// Completes when choices and stored values for the field are loaded.
    /// </summary>
    Task Initialization { get; }
    /// <summary>
    /// Reason the current value is invalid, or None.
    /// </summary>
    EntityEditorFieldInvalidity Invalidity { get; }
    /// <summary>
    /// True when Value is not equal to CurrentValue.
    /// </summary>
    bool IsChanged { get; }
    /// <summary>
    /// Gets a value indicating whether this field is used for concurrency control.<br/>When <see langword="true"/>, the stored value is compared against the pending update before commit. A mismatch causes the field to become <see cref="IEntityEditor.IsConflicted"/>.
    /// </summary>
    bool IsConflicted { get; }
    /// <summary>
    /// Gets a value indicating whether the field is multiple-valued, meaning that multiple entities may have differing stored values. When <see langword="true"/> the <see cref="Value"/> property displays a mixed-value indicator rather than a single value.
    /// </summary>
    bool IsMixed { get; }
    /// <summary>
    /// When true, a missing value gives Invalidity Required.
    /// </summary>
    bool IsRequired { get; }
    /// <summary>
    /// Display name of the field.
    /// </summary>
    string Name { get; }
    /// <summary>
    /// Why the field cannot be edited, or None when it can.
    /// </summary>
    EntityEditorFieldReadOnlyReason ReadOnlyReason { get; }
    /// <summary>
    /// Gets the source of this field's value.
    /// </summary>
    OneOf<IntrinsicValue, Guid> Source { get; }
    /// <summary>
    /// Gets or sets the value of this field.
    /// </summary>
    /// <remarks>When set, the new value replaces the form value. When the field's value is equal to its <see cref="CurrentValue"/>, the field is not marked <see cref="IsChanged"/>. Whether the new value is accepted depends on rules that are implemented at the owning <see cref="IEntityEditor"/> level.</remarks>
    object? Value { get; set; }
    /// <summary>
    /// Resets the field to its most recently committed (or as-loaded) value.
    /// </summary>
    void Reset();
}
