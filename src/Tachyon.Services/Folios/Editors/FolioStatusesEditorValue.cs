/*
 * Holds one formula value of a folio statuses editor in three layers: the baseline loaded at
 * creation, the current value as stored now, and a pending edit that Value shows over the current
 * one. Each change to the pending value materializes a new runtime node through the editor and
 * then has the editor update statuses.
 */
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios.Editors;

public class FolioStatusesEditorValue : PropertyChangeNotifier, IEditorFormula
{
	FormulaCheck check;
	IFormulaNode currentValue;

	readonly FolioStatusesEditor editor;
	bool isChanged;
	bool isConflicted;
	bool isValid;
	IFormulaNode pendingValue;

	internal IFormulaNode BaselineValue { get; private set; }
	internal IRuntimeFormulaNode? BaselineRuntimeValue { get; private set; }
	public FormulaCheck Check { get => check; internal set => Set(ref check, value); }
	internal IRuntimeFormulaNode? CurrentRuntimeValue { get; private set; }
	public IFormulaNode CurrentValue { get => currentValue; private set => Set(ref currentValue, value); }
	public bool IsChanged { get => isChanged; internal set => Set(ref isChanged, value); }
	public bool IsConflicted { get => isConflicted; internal set => Set(ref isConflicted, value); }
	public bool IsRequired { get; }
	public bool IsValid { get => isValid; internal set => Set(ref isValid, value); }
	internal IRuntimeFormulaNode? RuntimeValue { get; private set; }
	public IFormulaNode Value
	{
		get => pendingValue ?? CurrentValue;
		set
		{
			pendingValue = value;
			RuntimeValue = editor.Materialize(this, value);
			IsChanged = CurrentValue != Value;
			// Runs last, so the editor reads the runtime value and change flag that were just
			// updated.
			editor.UpdateStatusesOf(this);
		}
	}

	internal FolioStatusesEditorValue(FolioStatusesEditor editor, IFormulaNode? value, bool isRequired, bool isCreated)
	{
		this.editor = editor;
		IsRequired = isRequired;
		if (isCreated)
		{
			pendingValue = value!;
			RuntimeValue = editor.Materialize(this, value);
			// A created value has no baseline or current value, and it counts as changed only when
			// it is given a value. With null, Value stays null and IsChanged stays false.
			isChanged = value is not null;
		}
		else
		{
			BaselineValue = currentValue = value!;
			// A loaded value starts with all three runtime slots sharing one materialized node.
			BaselineRuntimeValue = CurrentRuntimeValue = RuntimeValue = editor.Materialize(this, value);
		}
	}

	/// <summary>
	/// Takes the value as stored now; a value other than the one loaded is a conflict.
	/// </summary>
	internal void SetCurrent(IFormulaNode? value)
	{
		if (FormulaNodeEqualityComparer.Instance.Equals(value, CurrentValue))
			return;
		CurrentValue = value!;
		// Cleared because the stored runtime node was built from the replaced current value.
		CurrentRuntimeValue = null;
		IsConflicted = !FormulaNodeEqualityComparer.Instance.Equals(value, BaselineValue);
	}

	public void Reset()
	{
		// Dropping the pending edit makes Value fall back to CurrentValue, whose runtime node is
		// built again; IsConflicted keeps whatever value it had.
		pendingValue = null!;
		RuntimeValue = editor.Materialize(this, CurrentValue);
		IsChanged = false;
		editor.UpdateStatusesOf(this);
	}

	public IFormulaBuilder StartBuilding() => editor.StartBuilding(Value, IsRequired);

	public IFormulaText StartTyping(IFormulaTextNames names) => editor.StartTyping(names, IsRequired);
}
