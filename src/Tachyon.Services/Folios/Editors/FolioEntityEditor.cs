/*
 * Edits one or more entities of a scope, or creates them, through a list of fields. The
 * constructor looks up which requested entities exist, which decides between modifying and
 * creating. It then starts InitializeAsync, which resolves the name, field-name and display-order
 * traits and builds the intrinsic fields, then the trait fields. Each field's PropertyChanged, and
 * the deletion of an edited entity, reruns Update, which recomputes IsChanged, IsConflicted and
 * IsValid. CommitAsync either hands trait values to a staging callback or applies change sets in
 * one transaction, then passes created ids to the requesting field or editor.
 */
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
	/// <summary>
	/// The field of another editor that receives the first created id after a successful creating
	/// commit.
	/// </summary>
	readonly IEntityEditorField? choiceFor;
	readonly IClientSession clientSession;
	readonly List<Guid> createdTraitIds;
	readonly IReadOnlyDictionary<IntrinsicValue, object?> defaults;
	readonly IDynamoCore dynamoCore;
	/// <summary>
	/// The requested entities found in the scope at construction; it is empty in creating mode.
	/// </summary>
	IReadOnlyList<IDynamoEntity> entities;
	/// <summary>
	/// Set once any edited entity is deleted. From then on the editor stays conflicted and invalid.
	/// </summary>
	bool entityDeleted;
	readonly IReadOnlyList<Guid> entityIds;
	IReadOnlyDictionary<ITraitSubject, long> fieldDisplayOrderMaximumsBySubject;
	readonly Guid? fieldDisplayOrderTraitId;
	IDynamoTrait? fieldNameTrait;
	readonly Guid? fieldNameTraitId;
	readonly Lock gate;
	bool isChanged;
	bool isCommitted;
	bool isConflicted;
	bool isValid;
	IReadOnlyList<IViewEntry> latestTraitEntries;
	readonly ILifetimeScope lifetimeScope;
	readonly EntityEditorMode mode;
	IReadOnlyList<IViewEntry> pendingTraitEntries;
	/// <summary>
	/// Only presets with a non-null value are kept.
	/// </summary>
	readonly IReadOnlyDictionary<IntrinsicValue, object> presets;
	readonly IEntityScope scope;
	IViewEntry? scopeEntry;
	IViewPerspectivePager? scopeSelectionPager;
	IDisposable? scopeSelectionPagerEntriesObservation;
	/// <summary>
	/// One selection pager per choice scope, shared by every field choosing from that scope and
	/// disposed with the editor.
	/// </summary>
	readonly Dictionary<IEntityScope, IViewPerspectivePager> selectionPagers;
	readonly AsyncLock selectionPagersLock;
	/// <summary>
	/// When set, a commit passes the trait values to this callback instead of writing them, and no
	/// intrinsic fields are built.
	/// </summary>
	readonly Action<IReadOnlyDictionary<Guid, StagedTraitValue>> stage;
	readonly ITraitSubject subject;
	/// <summary>
	/// The editor that gets a field for each trait this editor creates.
	/// </summary>
	readonly IEntityEditor? traitFor;
	/// <summary>
	/// The last queued trait-field synchronization; CommitAsync awaits it so no field is missing.
	/// </summary>
	Task? traitFieldsSynchronization;
	IViewPerspectivePager? traitSubjectPager;
	IDisposable? traitSubjectPagerEntriesObservation;
	/// <summary>
	/// Seed values for trait fields, by trait id.
	/// </summary>
	readonly IReadOnlyDictionary<Guid, object?> traitValues;
	readonly IViewManager viewManager;
	readonly IDataStore dataStore;
	IDynamoTrait? fieldDisplayOrderTrait;
	IDynamoTrait? nameTrait;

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

	/// <summary>
	/// Edits the entities of the options' scope: modifies them when they exist, creates them (one new
	/// entity when no id is given) when they do not.
	/// </summary>
	public FolioEntityEditor(EntityEditorOptions options, IDynamoCore dynamoCore, IDataStore dataStore, ILifetimeScope lifetimeScope)
	{
		this.dynamoCore = dynamoCore;
		this.dataStore = dataStore;
		this.lifetimeScope = lifetimeScope;
		clientSession = lifetimeScope.Resolve<IClientSession>();
		viewManager = lifetimeScope.Resolve<IViewManager>();
		choiceFor = options.ChoiceFor;
		defaults = options.Defaults ?? new Dictionary<IntrinsicValue, object?>();
		fieldDisplayOrderTraitId = options.FieldDisplayOrderTraitId;
		fieldNameTraitId = options.FieldNameTraitId;
		presets = (options.Presets ?? new Dictionary<IntrinsicValue, object?>()).Where(preset => preset.Value is not null).ToDictionary(preset => preset.Key, preset => preset.Value!);
		scope = options.Scope;
		stage = options.Stage!;
		traitFor = options.TraitFor;
		traitValues = options.TraitValues ?? new Dictionary<Guid, object?>();
		// Ids not found in the scope are dropped. For example, with three ids of which one exists,
		// entities holds one entity and the mode is Modifying.
		entities = dynamoCore.Read(() => options.EntityIds.Select(id => dynamoCore.TryGetEntity(scope, id)).OfType<IDynamoEntity>().ToList());
		mode = entities.Count == 0 ? EntityEditorMode.Creating : EntityEditorMode.Modifying;
		// In creating mode, the given ids become the new entities' ids, and an empty list yields
		// one fresh id. In modifying mode, only the found ids are kept.
		entityIds = mode is EntityEditorMode.Modifying ? [.. entities.Select(entity => entity.Id)] : options.EntityIds.Count == 0 ? [Guid.NewGuid()] : options.EntityIds;
		// Only built-in and trait entity scopes have a subject; any other scope throws.
		subject = scope switch
		{
			BuiltInEntityScope { BuiltInType: var builtInType } => new BuiltInTraitSubject(builtInType),
			TraitEntityScope { TraitId: var traitId } => new TraitTraitSubject(traitId),
			_ => throw new ArgumentOutOfRangeException(nameof(options))
		};
		gate = new();
		createdTraitIds = [];
		latestTraitEntries = [];
		pendingTraitEntries = [];
		selectionPagers = [];
		selectionPagersLock = new();
		fieldDisplayOrderMaximumsBySubject = new Dictionary<ITraitSubject, long>();
		intrinsicFields = [];
		intrinsicFieldsReadOnly = new(intrinsicFields);
		traitFields = [];
		traitFieldsMirror = new(traitFields, null);
		traitFieldsReadOnly = traitFieldsMirror.Collection;
		traitFieldsSynchronization = Task.CompletedTask;
		// The editor counts as valid until the first Update runs.
		isValid = true;
		// The editor subscribes before initialization so a deletion during it is not missed;
		// Dispose unsubscribes.
		dynamoCore.EntityDeleted += HandleEntityDeleted;
		// Started here and exposed so callers, and CommitAsync, can await the fields being ready.
		Initialization = InitializeAsync();
	}

	/// <summary>
	/// The intrinsic values that entities of the scope are made with (none when only trait values are
	/// staged).
	/// </summary>
	IReadOnlyList<IntrinsicValue> IntrinsicValues => stage is not null ? [] : scope switch
	{
		BuiltInEntityScope { BuiltInType: BuiltInType.Assignment } => [IntrinsicValue.AssignmentPerson, IntrinsicValue.AssignmentWorkItem],
		BuiltInEntityScope { BuiltInType: BuiltInType.TimeSlice } => [IntrinsicValue.TimeSliceAssignment, IntrinsicValue.TimeSliceRange],
		BuiltInEntityScope { BuiltInType: BuiltInType.Trait } => [IntrinsicValue.TraitSubject, IntrinsicValue.TraitDataType],
		_ => []
	};

	/// <summary>
	/// The workspace's trait naming the entities of the scope, which they must have.
	/// </summary>
	WorkspaceMetadatumKey? NameTraitKey => scope switch
	{
		BuiltInEntityScope { BuiltInType: BuiltInType.Person } => WorkspaceMetadatumKey.PersonNameTraitId,
		BuiltInEntityScope { BuiltInType: BuiltInType.WorkItem } => WorkspaceMetadatumKey.WorkItemNameTraitId,
		BuiltInEntityScope { BuiltInType: BuiltInType.Trait } => WorkspaceMetadatumKey.TraitFieldNameTraitId,
		TraitEntityScope => WorkspaceMetadatumKey.TraitSelectionNameTraitId,
		_ => null
	};

	async Task InitializeAsync()
	{
		// There is no name trait when the scope has no name key or the workspace has no such
		// metadatum.
		var nameTraitId = NameTraitKey is { } nameTraitKey ? await dataStore.TryGetWorkspaceGuidMetadatum(nameTraitKey).ConfigureAwait(false) : null;
		// Ids from the options take precedence over the workspace metadata.
		var resolvedFieldNameTraitId = fieldNameTraitId ?? await dataStore.TryGetWorkspaceGuidMetadatum(WorkspaceMetadatumKey.TraitFieldNameTraitId).ConfigureAwait(false);
		var resolvedFieldDisplayOrderTraitId = fieldDisplayOrderTraitId ?? await dataStore.TryGetWorkspaceGuidMetadatum(WorkspaceMetadatumKey.TraitFieldDisplayOrderTraitId).ConfigureAwait(false);
		dynamoCore.Read(() =>
		{
			nameTrait = nameTraitId is { } id ? dynamoCore.TryGetTrait(id) : null;
			fieldNameTrait = resolvedFieldNameTraitId is { } nameId ? dynamoCore.TryGetTrait(nameId) : null;
			fieldDisplayOrderTrait = resolvedFieldDisplayOrderTraitId is { } orderId ? dynamoCore.TryGetTrait(orderId) : null;
		});
		var createField = lifetimeScope.Resolve<Func<EntityEditorFieldOptions, FolioEntityEditorField>>();
		// Intrinsic fields follow the order of IntrinsicValues and are all required. Each one
		// awaits its choices pager in turn.
		foreach (var intrinsicValue in IntrinsicValues)
			intrinsicFields.Add(Observe(createField(new()
			{
				Editor = this,
				Entities = entities,
				Source = intrinsicValue,
				Default = defaults.GetValueOrDefault(intrinsicValue),
				Preset = presets.GetValueOrDefault(intrinsicValue),
				ChoicesPager = await OpenChoicesPagerAsync(intrinsicValue).ConfigureAwait(false),
				IsRequired = true
			})));
		// Trait fields come after intrinsic ones. The final Update sets the initial state, since
		// fields only trigger Update when a property changes later.
		await SynchronizeTraitFieldsAsync().ConfigureAwait(false);
		Update();
	}

	/// <summary>
	/// Adds a field for each trait describing the scope's entities that has none yet, in display
	/// order, and drops the fields of traits deleted since.
	/// </summary>
	async Task SynchronizeTraitFieldsAsync()
	{
		// All traits are read in one pass and kept only when their subject matches this editor's
		// subject.
		var traits = await dynamoCore.ReadAsync(() =>
		{
			using var query = dynamoCore.QueryEntities(new BuiltInEntityScope(BuiltInType.Trait));
			return query.OfType<IDynamoTrait>().Where(IsAboutSubject).ToList();
		}).ConfigureAwait(false);
		var createField = lifetimeScope.Resolve<Func<EntityEditorFieldOptions, FolioEntityEditorField>>();
		var fields = traitFields.OfType<FolioEntityEditorField>().ToList();
		var choicesPagers = new Dictionary<IDynamoTrait, IViewPerspectivePager?>();
		// Pagers are opened up front, only for traits without a field, because the Select below
		// cannot await.
		foreach (var trait in traits.Where(trait => !fields.Any(field => field.RuntimeSource.IsT1 && field.RuntimeSource.AsT1.Equals(trait))))
			choicesPagers[trait] = await OpenChoicesPagerAsync(OneOf.OneOf<IntrinsicValue, IDynamoTrait>.FromT1(trait)).ConfigureAwait(false);
		// An existing field for a trait is reused, so edits survive a resync. Only the name
		// trait's field is required. Fields sort by display order, then by name in the current
		// culture.
		var next = traits.Select(trait => fields.FirstOrDefault(field => field.RuntimeSource.IsT1 && field.RuntimeSource.AsT1.Equals(trait)) ?? Observe(createField(new()
		{
			Editor = this,
			Entities = entities,
			Source = OneOf.OneOf<IntrinsicValue, IDynamoTrait>.FromT1(trait),
			NameTrait = fieldNameTrait,
			HasSeed = traitValues.ContainsKey(trait.Id),
			Seed = traitValues.GetValueOrDefault(trait.Id),
			ChoicesPager = choicesPagers[trait],
			IsRequired = nameTrait is not null && trait.Equals(nameTrait)
		}))).OrderBy(field => DisplayOrderOf(field.RuntimeSource.AsT1)).ThenBy(field => field.Name, StringComparer.CurrentCulture).Cast<IEntityEditorField>().ToList();
		// Fields whose trait is no longer listed are disposed before the collection is replaced.
		foreach (var departed in traitFields.Except(next).ToList())
			departed.Dispose();
		traitFields.Reset(next);
		Update();
	}

	/// <summary>
	/// The selection pager of the scope whose entities are the values of a field of the source, opened once for the
	/// editor as the running session opens selection pagers, so that the field's choices carry their names (the first
	/// column of that scope's selection view); none when that scope has no selection view.
	/// </summary>
	async Task<IViewPerspectivePager?> OpenChoicesPagerAsync(OneOf.OneOf<IntrinsicValue, IDynamoTrait> source)
	{
		// A trait's subject names a list's values by its list trait, as the trait selection view names it.
		if ((FolioEntityEditorField.ChoiceScopeOf(source) ?? (source.IsT0 && source.AsT0 is IntrinsicValue.TraitSubject ? new BuiltInEntityScope(BuiltInType.Trait) : null)) is not { } choiceScope || clientSession.PerspectivePersonId == Guid.Empty
			|| !viewManager.Views.Any(view => view.Kind.Value is SelectionViewKind { EntityScope: var viewScope } && viewScope.Equals(choiceScope)))
			return null;
		// Reaching here means there is a choice scope, a perspective person and a selection view
		// for that scope. The lock makes concurrent callers for one scope share a single opened
		// pager.
		using (await selectionPagersLock.LockAsync().ConfigureAwait(false))
		{
			if (!selectionPagers.TryGetValue(choiceScope, out var pager))
				selectionPagers[choiceScope] = pager = await clientSession.OpenViewPerspectivePagerForSelectionAsync(choiceScope).ConfigureAwait(false);
			return pager;
		}
	}

	/// <summary>
	/// Reads the trait's first TraitSubject value; a value that is not an ITraitSubject is compared
	/// as null.
	/// </summary>
	bool IsAboutSubject(IDynamoTrait trait)
	{
		using var subjectQuery = dynamoCore.QueryIntrinsicValue(trait, IntrinsicValue.TraitSubject, scalarMode: QueryScalarMode.First);
		return subject.Equals(subjectQuery.Value as ITraitSubject);
	}

	/// <summary>
	/// Without a display-order trait, every trait gets 0 and the name decides the order. A trait
	/// without a long order sorts last. For example, orders 2, none and 1 sort as 1, 2, none.
	/// </summary>
	long DisplayOrderOf(IDynamoTrait trait)
	{
		if (fieldDisplayOrderTrait is null)
			return 0;
		using var orderQuery = dynamoCore.QueryTraitValue(trait, fieldDisplayOrderTrait, scalarMode: QueryScalarMode.First);
		return orderQuery.Value is long order ? order : long.MaxValue;
	}

	/// <summary>
	/// Every field goes through here, so any change to it reruns Update; Dispose removes the
	/// handler.
	/// </summary>
	FolioEntityEditorField Observe(FolioEntityEditorField field)
	{
		field.PropertyChanged += HandleFieldPropertyChanged;
		return field;
	}

	void HandleFieldPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) => Update();

	void HandleEntityDeleted(object? sender, DynamoCoreEntityEventArgs e)
	{
		// Deletions of entities this editor does not edit are ignored.
		if (!entityIds.Contains(e.Entity.Id))
			return;
		entityDeleted = true;
		Update();
	}

	void Update()
	{
		var fields = Fields.ToList();
		IsChanged = fields.Any(field => field.IsChanged);
		// A conflicted field counts only when it is also changed, so a stored value that moved
		// under an untouched field does not block commit.
		IsConflicted = entityDeleted || fields.Any(field => field.IsConflicted && field.IsChanged);
		// With no fields the editor is valid unless an edited entity was deleted.
		IsValid = !entityDeleted && fields.All(field => field.Invalidity is EntityEditorFieldInvalidity.None);
	}

	/// <inheritdoc/>
	public async Task<IReadOnlyList<Guid>> CommitAsync(string? reason = null)
	{
		// Both waits come first, so the field list is complete before the checks below.
		await Initialization.ConfigureAwait(false);
		await traitFieldsSynchronization!.ConfigureAwait(false);
		if (IsCommitted)
			throw new InvalidOperationException("The entity editor has already committed.");
		if (!IsValid)
			throw new InvalidOperationException("The entity editor cannot commit while a field is invalid.");
		var fields = Fields.ToList();
		// Only changed trait fields are written.
		var traitFieldsToWrite = fields.Where(field => field.RuntimeSource.IsT1 && field.IsChanged).ToList();
		if (stage is not null)
		{
			// Staging passes every trait field, changed or not, with its value, baseline and
			// current value. It writes nothing and returns no ids.
			stage(fields.Where(field => field.RuntimeSource.IsT1).ToDictionary(field => field.RuntimeSource.AsT1.Id, field => new StagedTraitValue { Value = field.Value, Baseline = field.InitialValue, Current = field.CurrentValue }));
			IsCommitted = true;
			return [];
		}
		var changeSets = mode is EntityEditorMode.Creating ? CreationChangeSets(fields, traitFieldsToWrite) : ModificationChangeSets(fields, traitFieldsToWrite);
		// No transaction is applied when nothing changed; a missing reason becomes an empty
		// string.
		if (changeSets.Count > 0)
			await dynamoCore.ApplyTransactionAsync(new DynamoTransaction(changeSets, reason ?? string.Empty, null)).ConfigureAwait(false);
		IsCommitted = true;
		if (mode is not EntityEditorMode.Creating)
			return [];
		// After a creation, the first new id becomes the value of the field that asked for the
		// choice.
		if (choiceFor is FolioEntityEditorField choiceField)
			choiceField.Value = entityIds[0];
		// Each created trait is handed to the owning editor in turn, and each queues a
		// synchronization of its trait fields.
		if (traitFor is FolioEntityEditor traitOwner)
			foreach (var entityId in entityIds)
				await traitOwner.AcceptCreatedTraitAsync(entityId).ConfigureAwait(false);
		return entityIds;
	}

	/// <summary>
	/// Builds one change set that creates every id with the same values. For example, two ids in a
	/// person scope give one CreatePeople holding two Person records.
	/// </summary>
	List<IDynamoChangeSet> CreationChangeSets(IReadOnlyList<FolioEntityEditorField> fields, IReadOnlyList<FolioEntityEditorField> traitFieldsToWrite)
	{
		// Takes the value of the first intrinsic field for the given source; the cast to the
		// entity's type follows.
		object intrinsic(IntrinsicValue intrinsicValue) => fields.First(field => field.RuntimeSource.IsT0 && field.RuntimeSource.AsT0 == intrinsicValue).Value!;
		IReadOnlyDictionary<Guid, ITraitValue> values() => traitFieldsToWrite.ToDictionary(field => field.RuntimeSource.AsT1.Id, field => TraitValueConversions.TraitValueOf(field.DataType, field.Value!));
		return [scope switch
		{
			BuiltInEntityScope { BuiltInType: BuiltInType.Person } => new CreatePeople([.. entityIds.Select(id => new Person(id, values()))]),
			BuiltInEntityScope { BuiltInType: BuiltInType.WorkItem } => new CreateWorkItems([.. entityIds.Select(id => new WorkItem(id, values()))]),
			BuiltInEntityScope { BuiltInType: BuiltInType.Assignment } => new CreateAssignments([.. entityIds.Select(id => new Assignment(id, (Guid)intrinsic(IntrinsicValue.AssignmentWorkItem), (Guid)intrinsic(IntrinsicValue.AssignmentPerson), values()))], []),
			BuiltInEntityScope { BuiltInType: BuiltInType.TimeSlice } => new CreateTimeSlices([.. entityIds.Select(id => new TimeSlice(id, (Guid)intrinsic(IntrinsicValue.TimeSliceAssignment), (DateTimeOffsetRange)intrinsic(IntrinsicValue.TimeSliceRange), values()))]),
			BuiltInEntityScope { BuiltInType: BuiltInType.Trait } => new CreateTraits([.. entityIds.Select(id => new Trait(id, (ITraitSubject)intrinsic(IntrinsicValue.TraitSubject), (DataType)intrinsic(IntrinsicValue.TraitDataType), values()))]),
			TraitEntityScope { TraitId: var traitId } => new CreateListValues([.. entityIds.Select(id => new ListValue(id, traitId, values()))]),
			_ => throw new NotSupportedException()
		}];
	}

	/// <summary>
	/// Builds, per edited entity, one trait update when trait fields changed, plus updates for a
	/// changed time-slice range or assignment.
	/// </summary>
	List<IDynamoChangeSet> ModificationChangeSets(IReadOnlyList<FolioEntityEditorField> fields, IReadOnlyList<FolioEntityEditorField> traitFieldsToWrite)
	{
		var changeSets = new List<IDynamoChangeSet>();
		// Currents are taken once, and each field's list is indexed in step with entities.
		var currentsByField = fields.ToDictionary(field => field, field => field.Currents);
		for (var index = 0; index < entities.Count; ++index)
		{
			var entityId = entities[index].Id;
			var changes = new Dictionary<Guid, ITraitValueChange>();
			foreach (var field in traitFieldsToWrite)
				changes[field.RuntimeSource.AsT1.Id] = TraitValueConversions.TraitValueChangeOf(field.DataType, currentsByField[field][index], field.Value);
			if (changes.Count > 0)
				changeSets.Add(scope switch
				{
					BuiltInEntityScope { BuiltInType: BuiltInType.Person } => new UpdatePersonTraitValues(entityId, changes),
					BuiltInEntityScope { BuiltInType: BuiltInType.WorkItem } => new UpdateWorkItemTraitValues(entityId, changes),
					BuiltInEntityScope { BuiltInType: BuiltInType.Assignment } => new UpdateAssignmentTraitValues(entityId, changes),
					BuiltInEntityScope { BuiltInType: BuiltInType.TimeSlice } => new UpdateTimeSliceTraitValues(entityId, changes),
					BuiltInEntityScope { BuiltInType: BuiltInType.Trait } => new UpdateTraitTraitValues(entityId, changes),
					_ => new UpdateListValueTraitValues(entityId, changes)
				});
			// Only the time-slice range and assignment produce change sets, and only when both the
			// current and new values have the expected type. Other changed intrinsic values add
			// nothing.
			foreach (var field in fields.Where(field => field.RuntimeSource.IsT0 && field.IsChanged))
			{
				var current = currentsByField[field][index];
				if (field.RuntimeSource.AsT0 is IntrinsicValue.TimeSliceRange && current is DateTimeOffsetRange from && field.Value is DateTimeOffsetRange to)
					changeSets.Add(new UpdateTimeSliceRange(entityId, from.Start, from.End, to.Start, to.End));
				else if (field.RuntimeSource.AsT0 is IntrinsicValue.TimeSliceAssignment && current is Guid fromAssignmentId && field.Value is Guid toAssignmentId)
					changeSets.Add(new UpdateTimeSlicesAssignment([entityId], fromAssignmentId, toAssignmentId));
			}
		}
		return changeSets;
	}

	/// <inheritdoc/>
	public async ValueTask<IEntityEditor?> StartCreatingChoiceAsync(IEntityEditorField field)
	{
		// No editor is started unless the field allows creating a choice and has a choice scope.
		if (!field.CanCreateChoice || field is not FolioEntityEditorField { ChoiceScope: { } choiceScope })
			return null;
		// With no ids the new editor creates one entity. ChoiceFor makes its commit set this
		// field's value.
		var editor = lifetimeScope.Resolve<Func<EntityEditorOptions, IEntityEditor>>()(new() { EntityIds = [], Scope = choiceScope, ChoiceFor = field, FieldNameTraitId = fieldNameTraitId, FieldDisplayOrderTraitId = fieldDisplayOrderTraitId });
		await editor.Initialization.ConfigureAwait(false);
		return editor;
	}

	/// <inheritdoc/>
	public async ValueTask<IEntityEditor?> StartCreatingTraitAsync()
	{
		// The trait subject is preset to this editor's subject, so the new trait describes these
		// entities. TraitFor makes its commit add a field here.
		var editor = lifetimeScope.Resolve<Func<EntityEditorOptions, IEntityEditor>>()(new()
		{
			EntityIds = [],
			Scope = new BuiltInEntityScope(BuiltInType.Trait),
			TraitFor = this,
			Presets = new Dictionary<IntrinsicValue, object?> { [IntrinsicValue.TraitSubject] = subject },
			FieldNameTraitId = fieldNameTraitId,
			FieldDisplayOrderTraitId = fieldDisplayOrderTraitId
		});
		await editor.Initialization.ConfigureAwait(false);
		return editor;
	}

	/// <summary>
	/// Unhooks the deletion handler, unhooks and disposes each current field, then disposes the
	/// mirror and every opened selection pager.
	/// </summary>
	protected override bool Dispose(bool disposing)
	{
		if (disposing)
		{
			dynamoCore.EntityDeleted -= HandleEntityDeleted;
			foreach (var field in Fields.ToList())
			{
				field.PropertyChanged -= HandleFieldPropertyChanged;
				field.Dispose();
			}
			traitFieldsMirror.Dispose();
			foreach (var pager in selectionPagers.Values)
				pager.Dispose();
		}
		return true;
	}
}
