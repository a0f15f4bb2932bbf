/*
 * Tracks one action through an edit by keeping three views of it: the baseline captured at
 * construction, the values as stored now (pushed in through SetCurrent), and the edited name,
 * predicate, target formula and writes. Edits such as Apply, CreateWrite, RemoveWrite, Delete and
 * Reset change the edited state and then call UpdateState, which hands off to the owning editor.
 * Update rechecks every formula against a checking context and then derives the changed,
 * conflicted and valid flags by comparing edited and current values with the baseline.
 * ToDefinition turns the edited state back into an ActionDefinition.
 */
using System.Collections.ObjectModel;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios.Editors;

/// <summary>
/// A <see cref="IActionsEditorAction"/> implementation for <see cref="FolioActionsEditor"/>.
/// </summary>
public partial class FolioActionsEditorAction : SyncDisposable, IActionsEditorAction
{
	/// <summary>
	/// Holds the name as stored now, which SetCurrent updates; Update compares it with baselineName
	/// to detect a conflict, while the edited name field is compared to detect a change.
	/// </summary>
	string currentName;
	readonly FolioActionsEditor editor;
	bool isChanged;
	bool isConflicted;
	bool isDeleted;
	bool isDeletedElsewhere;
	bool isValid;
	string name;
	ITraitSubject targetSubject;
	readonly ObservableCollection<IActionsEditorWrite> writes;
	/// <summary>
	/// The baseline name and writes are captured once and never reassigned; change detection
	/// compares against them.
	/// </summary>
	readonly string baselineName;
	readonly IReadOnlyList<ActionWrite> baselineWrites;
	IEntityScope currentScope;
	/// <summary>
	/// Null when no current target kind is known, unlike the non-nullable targetKind.
	/// </summary>
	ActionTargetKind? currentTargetKind;
	/// <summary>
	/// Stored writes as of the last SetCurrent; any difference from baselineWrites marks a conflict
	/// for an action that was loaded rather than created.
	/// </summary>
	IReadOnlyList<ActionWrite> currentWrites;
	readonly FolioActionsEditorValue folioPredicate;
	readonly FolioActionsEditorValue folioTargetFormula;
	readonly Guid id;
	readonly bool isCreated;
	bool isWritesChanged;
	/// <summary>
	/// Nullable, unlike name; null means no name has been proposed.
	/// </summary>
	string? proposedName;
	readonly IEntityScope scope;
	readonly ActionTargetKind targetKind;
	readonly ReadOnlyObservableCollection<IActionsEditorWrite> writesReadOnly;

	/// <inheritdoc/>
	public string CurrentName { get => currentName; internal set => SetProperty(ref currentName, value); }
	internal IEntityScope CurrentScope { get => currentScope; set => currentScope = value; }
	internal ActionTargetKind? CurrentTargetKind { get => currentTargetKind; set => currentTargetKind = value; }
	internal IReadOnlyList<ActionWrite> CurrentWrites { get => currentWrites; set => currentWrites = value; }
	/// <inheritdoc/>
	public IActionsEditor Editor => editor;
	internal FolioActionsEditorValue FolioPredicate => folioPredicate;
	internal FolioActionsEditorValue FolioTargetFormula => folioTargetFormula;
	/// <summary>
	/// Cast throws if the writes collection ever holds an IActionsEditorWrite that is not a
	/// FolioActionsEditorWrite.
	/// </summary>
	internal IEnumerable<FolioActionsEditorWrite> FolioWrites => writes.Cast<FolioActionsEditorWrite>();
	/// <inheritdoc/>
	public Guid Id => id;
	/// <inheritdoc/>
	public bool IsChanged { get => isChanged; internal set => SetProperty(ref isChanged, value); }
	/// <inheritdoc/>
	public bool IsConflicted { get => isConflicted; internal set => SetProperty(ref isConflicted, value); }
	/// <inheritdoc/>
	public bool IsCreated => isCreated;
	/// <inheritdoc/>
	public bool IsDeleted { get => isDeleted; internal set => SetProperty(ref isDeleted, value); }
	/// <inheritdoc/>
	public bool IsDeletedElsewhere { get => isDeletedElsewhere; internal set => SetProperty(ref isDeletedElsewhere, value); }
	/// <inheritdoc/>
	public bool IsValid { get => isValid; internal set => SetProperty(ref isValid, value); }
	/// <summary>
	/// Plain setter with no change notification, unlike the public state flags.
	/// </summary>
	internal bool IsWritesChanged { get => isWritesChanged; set => isWritesChanged = value; }
	/// <inheritdoc/>
	public string Name { get => name; set { if (SetProperty(ref name, value)) UpdateState(); } }
	/// <inheritdoc/>
	public IEditorFormula Predicate => folioPredicate;
	internal string? ProposedName { get => proposedName; set => proposedName = value; }
	/// <inheritdoc/>
	public IEntityScope Scope => scope;
	/// <inheritdoc/>
	public IEditorFormula TargetFormula => folioTargetFormula;
	/// <inheritdoc/>
	public ActionTargetKind TargetKind => targetKind;
	/// <inheritdoc/>
	public ITraitSubject TargetSubject { get => targetSubject; internal set => SetProperty(ref targetSubject, value); }
	/// <inheritdoc/>
	public ReadOnlyObservableCollection<IActionsEditorWrite> Writes => writesReadOnly;
	internal string BaselineName => baselineName;
	internal IReadOnlyList<ActionWrite> BaselineWrites => baselineWrites;
	/// <summary>
	/// Mutable collection behind the read-only Writes view; changes made here show up through
	/// Writes.
	/// </summary>
	internal ObservableCollection<IActionsEditorWrite> WritesCollection => writes;

	/// <summary>
	/// An action as stored, or created in the editor.
	/// </summary>
	internal FolioActionsEditorAction(FolioActionsEditor editor, Guid id, string name, IEntityScope scope, ActionTarget target, IFormulaNode? predicate, IReadOnlyList<ActionWrite> writes, bool isCreated)
	{
		this.editor = editor;
		this.id = id;
		this.isCreated = isCreated;
		this.scope = scope;
		targetKind = target.Kind;
		baselineName = currentName = this.name = name;
		baselineWrites = currentWrites = writes;
		currentScope = scope;
		// A created action has no stored counterpart, so it starts with no current target kind.
		currentTargetKind = isCreated ? null : target.Kind;
		targetSubject = editor.TargetSubjectOf(scope, target);
		// The predicate is checked against bool and is not required, so a null predicate stays
		// valid.
		folioPredicate = new(editor, predicate, typeof(bool), false, isCreated);
		// The target formula is checked against the scope's entity type and is required only for
		// the Formula target kind, so other kinds accept a null formula.
		folioTargetFormula = new(editor, target.Formula, DynamoEntityLookupExtensions.EntityTypeOf(scope), target.Kind is ActionTargetKind.Formula, isCreated);
		// Writes of a loaded action are marked stored, so a stored write with a null value starts
		// out clearing the trait.
		this.writes = [.. writes.Select(write => new FolioActionsEditorWrite(editor, this, write.TraitId, write.Value, !isCreated))];
		writesReadOnly = new(this.writes);
	}

	/// <summary>
	/// Works out whether the action is changed, conflicted and valid.
	/// </summary>
	internal void UpdateState()
	{
		// Recalculation goes through the editor rather than calling Update directly.
		editor.UpdateState();
	}

	internal void Update(IFormulaCheckingContext context)
	{
		folioPredicate.Update(context);
		folioTargetFormula.Update(context);
		// Each write's value is rechecked before write.Update, so the write's validity reads the
		// fresh formula result.
		foreach (var write in FolioWrites)
		{
			write.FolioValue.Update(context);
			write.Update();
		}
		var editedWrites = FolioWrites.Select(write => write.ToActionWrite()).ToList();
		// Writes are compared by position, so reordering counts as a change: for example, baseline
		// [A, B] against edited [B, A] differs at the first pair, and edited [A] against baseline
		// [A, B] differs by count.
		IsWritesChanged = editedWrites.Count != baselineWrites.Count || editedWrites.Zip(baselineWrites).Any(pair => pair.First.TraitId != pair.Second.TraitId || !FormulaNodeEqualityComparer.Instance.Equals(pair.First.Value, pair.Second.Value));
		// A created or deleted action always counts as changed.
		IsChanged = IsCreated || IsDeleted || Name != baselineName || folioPredicate.IsChanged || folioTargetFormula.IsChanged || IsWritesChanged;
		// Being deleted elsewhere is always a conflict; otherwise only a loaded action can
		// conflict, when its stored name, formulas or writes drift from the baseline.
		IsConflicted = IsDeletedElsewhere || !IsCreated && (CurrentName != baselineName || folioPredicate.IsConflicted || folioTargetFormula.IsConflicted || !CurrentWrites.SequenceEqual(baselineWrites));
		// A deleted action is valid whatever it holds; otherwise the name must be non-blank, both
		// formulas must be valid and every write must be valid.
		IsValid = IsDeleted || !string.IsNullOrWhiteSpace(Name) && folioPredicate.IsValid && folioTargetFormula.IsValid && FolioWrites.All(write => write.IsValid);
	}

	/// <summary>
	/// Takes the action as stored now.
	/// </summary>
	internal void SetCurrent(Services.Actions.IAction? stored)
	{
		// A missing stored action only means deletion elsewhere for a loaded action; a created one
		// has simply not been saved yet. No state update is triggered here.
		if (stored is null)
			IsDeletedElsewhere = !IsCreated;
		else
		{
			CurrentName = stored.Name;
			CurrentScope = stored.Scope;
			CurrentTargetKind = stored.Target.Kind;
			CurrentWrites = stored.Writes;
			folioPredicate.SetCurrent(stored.Predicate);
			folioTargetFormula.SetCurrent(stored.Target.Formula);
		}
	}

	internal void RemoveWrite(FolioActionsEditorWrite write)
	{
		// After the write is removed, the flags are recalculated.
		writes.Remove(write);
		UpdateState();
	}

	/// <summary>
	/// Scope and target kind come from construction, not from the current stored values; clearing
	/// writes are emitted with a null value.
	/// </summary>
	internal ActionDefinition ToDefinition() => new()
	{
		Id = id,
		Name = Name,
		Scope = scope,
		Target = new() { Kind = targetKind, Formula = folioTargetFormula.Value },
		Predicate = folioPredicate.Value,
		Writes = [.. FolioWrites.Select(write => write.ToActionWrite())]
	};

	/// <inheritdoc/>
	public void Apply(Services.Actions.IActionPatternApplication application)
	{
		// Assigning the field bypasses the Name setter's own UpdateState, so the state is
		// recalculated once, after the writes are rebuilt.
		name = application.Name;
		folioPredicate.Value = application.Predicate;
		writes.Clear();
		foreach (var write in application.Writes)
			writes.Add(new FolioActionsEditorWrite(editor, this, write.TraitId, write.Value, false));
		OnPropertyChanged(nameof(Name));
		UpdateState();
	}

	/// <inheritdoc/>
	public bool CanCreateWrite(Guid traitId) => !FolioWrites.Any(write => write.TraitId == traitId) && editor.IsTraitOf(traitId, targetSubject);

	/// <inheritdoc/>
	public IActionsEditorWrite CreateWrite(Guid traitId, IFormulaNode value)
	{
		// A new write is not stored, so it starts non-clearing and its formula counts as created.
		var write = new FolioActionsEditorWrite(editor, this, traitId, value, false);
		writes.Add(write);
		UpdateState();
		return write;
	}

	/// <inheritdoc/>
	public void Delete()
	{
		// Only the flag is set; name and writes are kept, so Reset can undo the deletion.
		IsDeleted = true;
		UpdateState();
	}

	/// <inheritdoc/>
	public Services.Actions.IActionPatternApplication Recognize() => editor.Recognize(this);

	/// <inheritdoc/>
	public void Reset()
	{
		IsDeleted = false;
		// This mirrors Apply and bypasses the setter. Writes are rebuilt from the baseline with
		// the same stored flag the constructor used. IsDeletedElsewhere and the current values are
		// left as they are.
		name = baselineName;
		folioPredicate.Reset();
		folioTargetFormula.Reset();
		writes.Clear();
		foreach (var write in baselineWrites)
			writes.Add(new FolioActionsEditorWrite(editor, this, write.TraitId, write.Value, !isCreated));
		OnPropertyChanged(nameof(Name));
		UpdateState();
	}
}
