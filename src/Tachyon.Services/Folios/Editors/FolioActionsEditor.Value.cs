using System.Runtime.CompilerServices;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios.Editors;

/// <summary>
/// A <see cref="IEditorFormula"/> value represented by a single predicate or target-formula primitive property in an <see cref="FolioActionsEditor"/>.
/// </summary>
public class FolioActionsEditorValue : PropertyChangeNotifier, IEditorFormula
{
	FormulaCheck check;
	IFormulaNode? currentValue;
	readonly FolioActionsEditor editor;
	bool isChanged;
	bool isConflicted;
	bool isRequired;
	bool isValid;
	/// <summary>
	/// Kept separate from value and currentValue; only value is publicly settable.
	/// </summary>
	IFormulaNode? pendingValue;
	IFormulaNode? value;
	readonly Type rootType;

	/// <summary>
	/// Settable only inside this class.
	/// </summary>
	internal IFormulaNode? BaselineValue { get; private set; }
	/// <inheritdoc/>
	public FormulaCheck Check { get => check; internal set => SetProperty(ref check, value); }
	/// <inheritdoc/>
	public IFormulaNode? CurrentValue { get => currentValue; internal set => SetProperty(ref currentValue, value); }
	/// <inheritdoc/>
	public bool IsChanged { get => isChanged; internal set => SetProperty(ref isChanged, value); }
	/// <inheritdoc/>
	public bool IsConflicted { get => isConflicted; internal set => SetProperty(ref isConflicted, value); }
	/// <inheritdoc/>
	public bool IsRequired { get => isRequired; internal set => SetProperty(ref isRequired, value); }
	/// <inheritdoc/>
	public bool IsValid { get => isValid; internal set => SetProperty(ref isValid, value); }
	/// <summary>
	/// The root type the formula is checked against.
	/// </summary>
	internal Type RootType => rootType;
	/// <inheritdoc/>
	public IFormulaNode? Value { get => value; set { if (SetProperty(ref this.value, value)) editor.UpdateState(); } }

	internal FolioActionsEditorValue(FolioActionsEditor editor, IFormulaNode? value, Type rootType, bool isRequired, bool isCreated)
	{
		this.editor = editor;
		this.rootType = rootType;
		this.isRequired = isRequired;
		BaselineValue = this.value = value;
		currentValue = isCreated ? null : value;
		check = new() { Node = value! };
		Update(editor.Context);
	}

	/// <summary>
	/// Checks the value, and works out whether it is changed and valid.
	/// </summary>
	internal void Update(IFormulaCheckingContext context)
	{
		if (value is not null)
			Check = editor.FormulaChecker.Check(value, context);
		IsValid = value is null ? !IsRequired : Check.IsValid;
		IsChanged = !FormulaNodeEqualityComparer.Instance.Equals(value, BaselineValue);
	}

	/// <summary>
	/// Takes the value as stored now; a value other than the one loaded is a conflict.
	/// </summary>
	internal void SetCurrent(IFormulaNode? stored)
	{
		CurrentValue = stored;
		IsConflicted = !FormulaNodeEqualityComparer.Instance.Equals(stored, BaselineValue);
	}

	/// <inheritdoc/>
	public void Reset() => Value = BaselineValue;

	/// <inheritdoc/>
	public IFormulaBuilder StartBuilding() => editor.StartBuilding(value, IsRequired, rootType);

	/// <inheritdoc/>
	public IFormulaText StartTyping(IFormulaTextNames names) => editor.StartTyping(names, IsRequired, rootType);
}
