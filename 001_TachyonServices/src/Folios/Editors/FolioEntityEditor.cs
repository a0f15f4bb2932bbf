using Autofac;
using Epiforge.Extensions.Components;
using Nito.AsyncEx;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Editors;

/// <summary>
/// A <see cref="IEntityEditor"/> implementation for entity properties in <see cref="FolioManager"/>.
/// </summary>
public partial class FolioEntityEditor : SyncDisposable, IEntityEditor
{
	readonly IEntityEditorField? choiceFor;
	readonly IClientSession clientSession;
	readonly List<Guid> createdTraitIds;
	readonly IReadOnlyDictionary<IntrinsicValue, object?> defaults;
	readonly IDynamoCore dynamoCore;
	IReadOnlyList<IDynamoEntity> entities;
	bool entityDeleted;
	readonly IReadOnlyList<Guid> entityIds;
	IReadOnlyDictionary<ITraitSubject, long> fieldDisplayOrderMaximumsBySubject;
	readonly Guid? fieldDisplayOrderTraitId;
	IDynamoTrait? fieldNameTrait;
	readonly Guid? fieldNameTraitId;
	/// <summary>
	/// Guards the trait-queue state (createdTraitIds, pending entries and the synchronization
	/// chain).
	/// </summary>
	readonly Lock gate;
	bool isChanged;
	bool isCommitted;
	bool isConflicted;
	bool isValid;
	IReadOnlyList<IViewEntry> latestTraitEntries;
	readonly ILifetimeScope lifetimeScope;
	readonly EntityEditorMode mode;
	/// <summary>
	/// Entries waiting for the next trait-field synchronization, set from latestTraitEntries.
	/// </summary>
	IReadOnlyList<IViewEntry> pendingTraitEntries;
	readonly IReadOnlyDictionary<IntrinsicValue, object> presets;
	readonly IEntityScope scope;
	IViewEntry? scopeEntry;
	IViewPerspectivePager? scopeSelectionPager;
	IDisposable? scopeSelectionPagerEntriesObservation;
	readonly Dictionary<IEntityScope, IViewPerspectivePager> selectionPagers;
	/// <summary>
	/// Async lock for selectionPagers, so the pager map can be guarded across awaits, which the
	/// synchronous gate cannot.
	/// </summary>
	readonly AsyncLock selectionPagersLock;
	readonly Action<IReadOnlyDictionary<Guid, StagedTraitValue>> stage;
	readonly ITraitSubject subject;
	readonly IEntityEditor? traitFor;
	/// <summary>
	/// Tail of the trait-field synchronization chain; each new request continues from it.
	/// </summary>
	Task? traitFieldsSynchronization;
	IViewPerspectivePager? traitSubjectPager;
	IDisposable? traitSubjectPagerEntriesObservation;
	readonly IReadOnlyDictionary<Guid, object?> traitValues;
	readonly IViewManager viewManager;

	/// <inheritdoc/>
	public Task Initialization { get; }
	/// <inheritdoc/>
	public bool IsChanged { get => isChanged; private set => SetProperty(ref isChanged, value); }
	/// <inheritdoc/>
	public bool IsCommitted { get => isCommitted; private set => SetProperty(ref isCommitted, value); }
	/// <inheritdoc/>
	public bool IsConflicted { get => isConflicted; private set => SetProperty(ref isConflicted, value); }
	/// <inheritdoc/>
	public bool IsValid { get => isValid; private set => SetProperty(ref isValid, value); }
	/// <inheritdoc/>
	public EntityEditorMode Mode => mode;
	/// <inheritdoc/>
	public IEntityScope Scope => scope;
	/// <inheritdoc/>
	public IViewEntry? ScopeEntry { get => scopeEntry; private set => SetProperty(ref scopeEntry, value); }
}
