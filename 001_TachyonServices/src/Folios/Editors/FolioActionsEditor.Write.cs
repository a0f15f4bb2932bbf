using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Editors;

namespace Tachyon.Services.Folios.Editors;

/// <summary>
/// A <see cref="IActionsEditorWrite"/> implementation for <see cref="FolioActionsEditor"/>.
/// </summary>
public class FolioActionsEditorWrite : PropertyChangeNotifier, IActionsEditorWrite
{
	readonly FolioActionsEditorAction action;
	readonly FolioActionsEditor editor;
	bool isClearing;
	bool isValid;
	readonly FolioActionsEditorValue folioValue;
	readonly bool isStored;
	readonly Guid traitId;

	/// <inheritdoc/>
	public IActionsEditorAction Action => action;
	internal FolioActionsEditorValue FolioValue => folioValue;
	/// <inheritdoc/>
	public bool IsClearing { get => isClearing; set { if (SetProperty(ref isClearing, value)) editor.UpdateState(); } }
	/// <summary>
	/// Fixed at construction, like traitId.
	/// </summary>
	internal bool IsStored => isStored;
	/// <inheritdoc/>
	public bool IsValid { get => isValid; internal set => SetProperty(ref isValid, value); }
	/// <inheritdoc/>
	public Guid TraitId => traitId;
	/// <inheritdoc/>
	public IEditorFormula Value => folioValue;
}
