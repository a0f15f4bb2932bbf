using Tachyon.Services.Views;

namespace Tachyon.Services.Editors;

/// <summary>
/// Defines an entity available as a choice for an <see cref="IEntityEditorField"/> of type <see cref="DataType.EntityReference"/> or <see cref="DataType.EntityReferenceList"/>.
/// </summary>
/// <remarks>Instances of this interface offer access to the value of the referenced Dynamo entity, a display label for user interfaces, and the hidden status of the value.</remarks>
public interface IEntityEditorFieldValueChoice : global::System.IDisposable, global::Epiforge.Extensions.Components.IDisposalStatus, global::Epiforge.Extensions.Components.INotifyDisposalOverridden, global::Epiforge.Extensions.Components.INotifyDisposed, global::Epiforge.Extensions.Components.INotifyDisposing, global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging {
    /// <summary>
    /// View entry used to display the choice, when one exists.
    /// </summary>
    IViewEntry? Entry { get; }
    /// <summary>
    /// Hidden choices remain valid but are meant to be left out of normal display.
    /// </summary>
    bool IsHidden { get; }
    /// <summary>
    /// Gets the GUID of the entity referenced by this choice.
    /// </summary>
    object Value { get; }
}
