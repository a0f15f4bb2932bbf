/*
 * Holds one trait write of an action in the actions editor. A write either clears the trait or
 * sets a new value, kept in a FolioActionsEditorValue whose formula type comes from the trait's
 * data type. Changing IsClearing or the value asks the editor to update its state. Update derives
 * IsValid, ToActionWrite gives the stored form, and Delete removes the write from its action.
 */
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
	internal bool IsStored => isStored;
	/// <inheritdoc/>
	public bool IsValid { get => isValid; internal set => SetProperty(ref isValid, value); }
	/// <inheritdoc/>
	public Guid TraitId => traitId;
	/// <inheritdoc/>
	public IEditorFormula Value => folioValue;

	internal FolioActionsEditorWrite(FolioActionsEditor editor, FolioActionsEditorAction action, Guid traitId, IFormulaNode? value, bool isStored)
	{
		this.editor = editor;
		this.action = action;
		this.traitId = traitId;
		this.isStored = isStored;
		// A stored write with no value clears the trait, so it starts with clearing on.
		isClearing = isStored && value is null;
		// The value is always required. A write not yet stored is passed as created, so its value
		// has no current stored counterpart.
		folioValue = new(editor, value, Services.Actions.ActionRules.ValueTypeOf(editor.Context.GetTraitDataType(traitId)), true, !isStored);
	}

	/// <summary>
	/// A clearing write needs no value, so it is valid whatever its value holds.
	/// </summary>
	internal void Update() => IsValid = IsClearing || folioValue.IsValid;

	/// <summary>
	/// The write as stored: a write clearing the trait has no value.
	/// </summary>
	internal ActionWrite ToActionWrite() => new() { TraitId = traitId, Value = IsClearing ? null! : folioValue.Value! };

	/// <inheritdoc/>
	public void Delete() => action.RemoveWrite(this);
}
