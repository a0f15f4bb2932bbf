namespace Tachyon.Services.Editors;

/// <summary>
/// Defines an individual action write being edited.
/// </summary>
public partial interface IActionsEditorWrite : global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging {
    /// <summary>
    /// The action that owns this write.
    /// </summary>
    global::Tachyon.Services.Editors.IActionsEditorAction Action { get; }
    /// <summary>
    /// When true, the write clears the trait value instead of assigning the Value formula.
    /// </summary>
    bool IsClearing { get; set; }
    /// <summary>
    /// Validity of this write, which feeds into the owning action's IsValid.
    /// </summary>
    bool IsValid { get; }
    /// <summary>
    /// Gets the trait value identifier.
    /// </summary>
    System.Guid TraitId { get; }
    /// <summary>
    /// Gets the editor formula for this action write's value.
    /// </summary>
    global::Tachyon.Services.Editors.IEditorFormula Value { get; }
    /// <summary>
    /// Deletes this action write from its action.
    /// </summary>
    void Delete();
}
