using System.Collections.ObjectModel;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Editors;

namespace Tachyon.Services.Folios.Editors;

/// <summary>
/// A <see cref="IActionsEditorAction"/> implementation for <see cref="FolioActionsEditor"/>.
/// </summary>
public partial class FolioActionsEditorAction : SyncDisposable, IActionsEditorAction
{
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
}
