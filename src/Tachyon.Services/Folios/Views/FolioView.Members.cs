/*
 * Builds and runs one view: its definition (name, predicate, visibility, default alerting,
 * parameters and columns) and one perspective per person of the people query. The constructor
 * fixes Kind from the options and starts Initialization for that kind. The helpers here read or
 * create the view in the data store, load its definition, then open perspectives, after which
 * queued people-query changes drive SynchronizePerspectivesAsync one pass at a time.
 * ApplyChangesAsync applies a change set to the in-memory definition under per-part async locks
 * and refreshes every perspective. TerminateAsync stops the queue and terminates perspectives and
 * columns, once.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Autofac;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Expressions.Observable;
using Epiforge.Extensions.Expressions.Observable.Query;
using Nito.AsyncEx;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Views;

public partial class FolioView
{
	/// <summary>
	/// The parameters a user view is created with; the other kinds read theirs from the store.
	/// </summary>
	readonly IReadOnlyDictionary<Guid, (string Name, DataType DataType, Guid? TraitId)> initialParameters = new Dictionary<Guid, (string Name, DataType DataType, Guid? TraitId)>();
	/// <summary>
	/// The parameters kept in name order for <see cref="ObserveParametersOrderedByName"/>.
	/// </summary>
	readonly ObservableRangeCollection<IViewParameter> parametersByName = [];
	/// <summary>
	/// The perspectives created in the store by this view (for people who had none), which start from another
	/// perspective's ordering, parameter values and chart.
	/// </summary>
	readonly HashSet<Guid> createdPerspectiveIds = [];
	/// <summary>
	/// The task of the people-change loop, null until perspectives are first initialized.
	/// TerminateAsync awaits it so that no synchronization pass runs while perspectives are being
	/// terminated.
	/// </summary>
	Task? peopleQueryCollectionChangeQueueProcessing;
	/// <summary>
	/// 0 or 1; it is set only through Interlocked.Exchange in TerminateAsync and read with
	/// Volatile.Read.
	/// </summary>
	int isTerminated;

	/// <summary>
	/// Event args and the name selector are created once and shared by every view.
	/// </summary>
	static FolioView()
	{
		isAlertingByDefaultPropertyChangedEventArgs = new(nameof(IsAlertingByDefault));
		isAlertingByDefaultPropertyChangingEventArgs = new(nameof(IsAlertingByDefault));
		namePropertyChangedEventArgs = new(nameof(Name));
		namePropertyChangingEventArgs = new(nameof(Name));
		parameterNameSelector = parameter => parameter.Name;
		predicatePropertyChangedEventArgs = new(nameof(Predicate));
		predicatePropertyChangingEventArgs = new(nameof(Predicate));
		runtimePredicatePropertyChangedEventArgs = new(nameof(RuntimePredicate));
		runtimePredicatePropertyChangingEventArgs = new(nameof(RuntimePredicate));
		runtimeVisibilityPropertyChangedEventArgs = new(nameof(RuntimeVisibility));
		runtimeVisibilityPropertyChangingEventArgs = new(nameof(RuntimeVisibility));
		visibilityPropertyChangedEventArgs = new(nameof(Visibility));
		visibilityPropertyChangingEventArgs = new(nameof(Visibility));
	}

	/// <summary>
	/// A user view (<see cref="UserViewOptions"/>), the selection view of an entity scope
	/// (<see cref="EntityScopeViewOptions"/>), the view of a trait subject (<see cref="TraitSubjectViewOptions"/>), or
	/// the active assignments view (plain <see cref="ViewOptions"/>). A user view is read from the store unless
	/// <see cref="UserViewOptions.CreateInStore"/> asks for it to be created there; it has one perspective for each
	/// person of <see cref="ViewOptions.PeopleQuery"/>.
	/// </summary>
	public FolioView(ViewOptions options, IViewManager viewManager, ILifetimeScope lifetimeScope, IDataStore dataStore, IDynamoCore dynamoCore, ICollectionObserver collectionObserver, IExpressionObserver expressionObserver, IFormulaChecker formulaChecker, IRuntimeFormulaTranscoder runtimeFormulaTranscoder)
	{
		ViewManager = viewManager;
		this.lifetimeScope = lifetimeScope;
		this.dataStore = dataStore;
		this.dynamoCore = dynamoCore;
		this.collectionObserver = collectionObserver;
		this.expressionObserver = expressionObserver;
		this.formulaChecker = formulaChecker;
		this.runtimeFormulaTranscoder = runtimeFormulaTranscoder;
		synchronizationContext = lifetimeScope.ResolveOptional<SynchronizationContext>() ?? new SynchronizationContext();
		collectionSynchronizationReaderWriterLock = options.CollectionSynchronizationReaderWriterLock;
		peopleQuery = options.PeopleQuery;
		columns = [];
		// The public and runtime collections are the same read-only wrapper over the dictionary,
		// so both show its current contents.
		Columns = RuntimeColumns = columns.AsReadOnly();
		parameters = [];
		Parameters = RuntimeParameters = parameters.AsReadOnly();
		visibilityFaults = [];
		VisibilityFaults = visibilityFaults.AsReadOnly();
		viewPerspectives = [];
		ViewPerspectives = viewPerspectives.AsReadOnly();
		(columnsLock, isAlertingByDefaultLock, nameLock, parametersLock, predicateLock, visibilityLock) = (new(), new(), new(), new(), new(), new());
		// Set at once for user views, and after the store read for the other kinds.
		idDetermined = new();
		dynamoCoreEntityDeletedQueue = new();
		dynamoCoreEntityDeletedQueueTerminated = new();
		peopleInitialized = new();
		peopleQueryCollectionChangeQueue = new();
		peopleQueryCollectionChangeQueueTerminated = new();
		name = string.Empty;
		initialColumns = [];
		InitialOrdering = (null!, false);
		if (options is UserViewOptions user)
		{
			Id = user.Id;
			// A user view's id comes from its options, so it is known before any store access.
			idDetermined.Set();
			createInStore = user.CreateInStore;
			name = user.Name;
			isAlertingByDefault = user.IsAlertingByDefault;
			(predicate, predicateFormula) = (user.Predicate, user.Predicate is null ? null : runtimeFormulaTranscoder.Dematerialize(user.Predicate));
			(visibility, visibilityFormula) = (user.Visibility, user.Visibility is null ? null : runtimeFormulaTranscoder.Dematerialize(user.Visibility));
			initialColumns = user.Columns;
			initialParameters = user.Parameters;
		}
		// UserViewOptions is matched first. Options of any type not listed make an active
		// assignments view.
		Kind = options switch
		{
			UserViewOptions userView => new UserViewKind { EntityScope = userView.EntityScope },
			EntityScopeViewOptions entityScope => new SelectionViewKind { EntityScope = entityScope.EntityScope },
			TraitSubjectViewOptions traitSubject => new TraitSubjectViewKind { TraitSubject = traitSubject.TraitSubject },
			_ => new ActiveAssignmentsViewKind()
		};
		// Initialization starts here in the constructor, by the branch matching Kind. Its failures
		// are seen only by code that awaits Initialization.
		Initialization = Kind.Match(InitializeUserKindAsync, InitializeSelectionKindAsync, InitializeTraitSubjectKindAsync, InitializeActiveAssignmentsKindAsync);
	}

	/// <summary>
	/// The scope of the entities the view's perspectives show.
	/// </summary>
	public IEntityScope EntityScope => Kind.Match<IEntityScope>(user => user.EntityScope, selection => selection.EntityScope, _ => new BuiltInEntityScope(BuiltInType.Trait), _ => new BuiltInEntityScope(BuiltInType.Assignment));

	async Task InitializeUserAsync(IEntityScope entityScope)
	{
		// Creating in the store writes the view itself, then one change set that creates its
		// parameters and columns and sets default alerting. Only after both writes are these added
		// in memory, so a failed write leaves none of them here.
		if (createInStore)
		{
			await dataStore.CreateUserViewAsync(Id, entityScope, name, predicateFormula!, visibilityFormula!).ConfigureAwait(false);
			var createdParameters = initialParameters.Select(parameter => new ViewParameterDefinition(parameter.Key, parameter.Value.Name, parameter.Value.DataType, parameter.Value.TraitId)).ToList();
			var createdColumns = initialColumns.Select(column => new ViewColumnDefinition(column.Id, column.Name, runtimeFormulaTranscoder.Dematerialize(column.Display))).ToList();
			await dataStore.ApplyViewChangesAsync(new ViewChanges(Id, null, null, false, null, false, null, createdParameters, null, null, createdColumns, null, null, isAlertingByDefault), new Dictionary<Guid, IFormulaNode>()).ConfigureAwait(false);
			foreach (var parameter in createdParameters)
				AddParameter(parameter);
			// Columns keep the runtime displays from the options as given; only the stored copies
			// were dematerialized.
			foreach (var (id, columnName, display) in initialColumns)
				AddColumn(id, columnName, display);
		}
		else
		{
			// A stored view's name, formulas and alerting replace whatever the options carried.
			var (storedName, storedPredicate, storedVisibility, storedParameters) = await dataStore.GetUserViewAsync(Id).ConfigureAwait(false);
			await InitializeDefinitionAsync(storedName, storedPredicate, storedVisibility).ConfigureAwait(false);
			foreach (var (id, parameterName, dataType, traitId) in storedParameters)
				AddParameter(new ViewParameterDefinition(id, parameterName, dataType, traitId));
		}
		// Perspectives open only after the definition is loaded.
		await InitializePerspectivesAsync().ConfigureAwait(false);
	}

	/// <summary>
	/// Each system kind supplies how to read its view and how to create it; InitializeSystemAsync
	/// tries the read first.
	/// </summary>
	Task InitializeSystemAsync(IEntityScope entityScope) =>
		InitializeSystemAsync(() => dataStore.GetSystemViewAsync(entityScope), id => dataStore.CreateSystemViewAsync(id, entityScope, SystemViewName(entityScope)));

	Task InitializeSystemAsync(ITraitSubject traitSubject) =>
		InitializeSystemAsync(() => dataStore.GetSystemViewAsync(traitSubject), id => dataStore.CreateSystemViewAsync(id, traitSubject, SystemViewName(traitSubject)));

	/// <summary>
	/// The active assignments view is created with the fixed name Active assignments.
	/// </summary>
	Task InitializeActiveAssignmentsAsync() =>
		InitializeSystemAsync(dataStore.GetActiveAssignmentsViewAsync, id => dataStore.CreateActiveAssignmentsViewAsync(id, "Active assignments"));

	/// <summary>
	/// A system view is named for the built-in type or the trait of its scope or subject; the view of a subject's traits
	/// says so, lest it share its name with the selection view of the same type.
	/// </summary>
	static string SystemViewName(object scopeOrSubject) => scopeOrSubject switch
	{
		BuiltInEntityScope builtIn => builtIn.BuiltInType.ToString(),
		BuiltInTraitSubject builtIn => $"{builtIn.BuiltInType} traits",
		TraitEntityScope trait => trait.TraitId.ToString(),
		TraitTraitSubject trait => $"{trait.TraitId} traits",
		_ => string.Empty
	};

	/// <summary>
	/// A system view is read from the store, and created there the first time it is needed.
	/// </summary>
	async Task InitializeSystemAsync(Func<ValueTask<(Guid Id, string Name, IFormulaNode Predicate, IFormulaNode Visibility)>> get, Func<Guid, ValueTask> create)
	{
		(Guid Id, string Name, IFormulaNode? Predicate, IFormulaNode? Visibility) stored;
		// Any failure to read is taken to mean the view doesn't exist yet, unless the view is
		// already disposed. The view is then created under a new id and read again, and a second
		// failure propagates.
		try
		{
			stored = await get().ConfigureAwait(false);
		}
		catch (Exception) when (!IsDisposed)
		{
			await create(Guid.NewGuid()).ConfigureAwait(false);
			stored = await get().ConfigureAwait(false);
		}
		// Id is only known now, so idDetermined is set here for system views.
		Id = stored.Id;
		idDetermined.Set();
		await InitializeDefinitionAsync(stored.Name, stored.Predicate, stored.Visibility).ConfigureAwait(false);
		await InitializePerspectivesAsync().ConfigureAwait(false);
	}

	/// <summary>
	/// Reads the stored name, formulas, default alerting and columns.
	/// </summary>
	async Task InitializeDefinitionAsync(string storedName, IFormulaNode? storedPredicate, IFormulaNode? storedVisibility)
	{
		// Predicate and visibility go through SetPredicate and SetVisibility, which keep their
		// stored and runtime forms in step.
		Name = storedName;
		SetPredicate(storedPredicate);
		SetVisibility(storedVisibility);
		IsAlertingByDefault = await dataStore.GetViewIsAlertingByDefaultAsync(Id).ConfigureAwait(false);
		// Each stored column display is materialized into a runtime formula as the column is read.
		await foreach (var (id, columnName, display) in dataStore.GetViewColumnsAsync(Id).ConfigureAwait(false))
			AddColumn(id, columnName, runtimeFormulaTranscoder.Materialize(display));
	}

	/// <summary>
	/// Opens a perspective for each person, and from then on follows the people as they come and go.
	/// </summary>
	async Task InitializePerspectivesAsync()
	{
		// Subscribing before the first synchronization queues any change made during it, and the
		// loop started below then resynchronizes. The change's contents are ignored, since each
		// pass compares against the whole current list.
		peopleQuery.CollectionChanged += (_, e) => peopleQueryCollectionChangeQueue.Enqueue(e);
		await SynchronizePerspectivesAsync().ConfigureAwait(false);
		// Completes after the first pass, even when the query holds no people.
		peopleInitialized.TrySetResult();
		peopleQueryCollectionChangeQueueProcessing = ProcessPeopleQueryCollectionChangeQueueAsync();
		// Entity deletions are followed only from here on.
		dynamoCore.EntityDeleted += DynamoCoreEntityDeleted;
	}

	async Task ProcessPeopleQueryCollectionChangeQueueAsync()
	{
		// Changes are handled one at a time, so synchronization passes never overlap.
		while (!peopleQueryCollectionChangeQueueTerminated.IsSet)
		{
			var dequeueTask = peopleQueryCollectionChangeQueue.DequeueAsync();
			// The wait races the next change against termination; when termination wins, the loop
			// stops without taking another change.
			if (dequeueTask != await Task.WhenAny(dequeueTask, peopleQueryCollectionChangeQueueTerminated.WaitAsync()).ConfigureAwait(false))
				break;
			_ = await dequeueTask.ConfigureAwait(false);
			await SynchronizePerspectivesAsync().ConfigureAwait(false);
		}
	}

	async Task SynchronizePerspectivesAsync()
	{
		// A snapshot of the people. A perspective whose person is gone leaves the list before it
		// is terminated.
		var people = peopleQuery.ToList();
		foreach (var gone in viewPerspectives.OfType<FolioViewPerspective>().Where(perspective => !people.Any(person => person.Id == perspective.PerspectivePersonId)).ToList())
		{
			viewPerspectives.Remove(gone);
			await gone.TerminateAsync().ConfigureAwait(false);
		}
		foreach (var person in people.Where(person => !viewPerspectives.Any(perspective => perspective.PerspectivePersonId == person.Id)))
		{
			// A new perspective is added before its initialization is awaited, so it is already
			// listed. GetAnyOtherPerspective skips it until that initialization completes.
			var perspective = await OpenPerspectiveAsync(person.Id).ConfigureAwait(false);
			viewPerspectives.Add(perspective);
			await perspective.Initialization.ConfigureAwait(false);
			// Columns changed while the perspective was being opened reach it only through a refresh.
			if (!perspective.RuntimeOrderedColumns.Select(column => column.Id).ToHashSet().SetEquals(columns.Keys))
				await perspective.RefreshAsync().ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Reads a person's perspective from the store, creating it there when the person has none yet.
	/// </summary>
	async Task<FolioViewPerspective> OpenPerspectiveAsync(Guid personId)
	{
		(Guid Id, IFormulaNode? OrderingFormula, bool OrderingDescending, IReadOnlyList<Guid> ColumnIds) stored;
		// Any failure to read, unless the view is disposed, creates an empty perspective: a new
		// id, no ordering, ascending, and no column order.
		try
		{
			stored = await dataStore.GetViewPerspectiveAsync(Id, personId).ConfigureAwait(false);
		}
		catch (Exception) when (!IsDisposed)
		{
			stored = (Guid.NewGuid(), null, false, []);
			await dataStore.CreateViewPerspectiveAsync(stored.Id, Id, personId).ConfigureAwait(false);
			// Remembered so that GetAnyOtherPerspective hands this perspective one other
			// perspective to start from, once.
			createdPerspectiveIds.Add(stored.Id);
		}
		// The person's alerting choices are keyed by view id. With no entry for this view, the
		// perspective gets null.
		var alerting = await dataStore.GetPersonViewAlertingAsync(personId).ConfigureAwait(false);
		var model = new WorkspaceSnapshotViewPerspective
		{
			Id = stored.Id,
			PersonId = personId,
			OrderingFormula = stored.OrderingFormula,
			OrderingDescending = stored.OrderingDescending,
			OrderedColumnIds = stored.ColumnIds,
			Chart = await dataStore.GetViewPerspectiveChartAsync(stored.Id).ConfigureAwait(false),
			ParameterValues = await dataStore.GetUserViewParameterValuesAsync(Id, personId).ConfigureAwait(false)
		};
		return new FolioViewPerspective(this, personId, model, alerting.TryGetValue(Id, out var isAlerting) ? isAlerting : null, lifetimeScope, dataStore, dynamoCore, expressionObserver, runtimeFormulaTranscoder);
	}

	/// <summary>
	/// Another perspective on this view for a perspective that was just created in the store, to start from.
	/// </summary>
	internal IFolioViewPerspective? GetAnyOtherPerspective(IFolioViewPerspective perspective) =>
		createdPerspectiveIds.Remove(perspective.Id) ? viewPerspectives.OfType<IFolioViewPerspective>().FirstOrDefault(other => other != perspective && other.Initialization.IsCompleted) : null;

	/// <summary>
	/// Removes a perspective from the list without terminating it.
	/// </summary>
	internal void ForgetPerspective(IViewPerspective perspective) =>
		viewPerspectives.Remove(perspective);

	/// <summary>
	/// Whether the view is being terminated or was.
	/// </summary>
	internal bool IsTerminated => Volatile.Read(ref isTerminated) == 1;

	internal void ThrowIfTerminatedOrDisposed() =>
		ThrowIfDisposalStartedOrCompleted();

	/// <summary>
	/// Takes each lock synchronously with Lock rather than LockAsync. Predicate and visibility are
	/// checked under separate locks, one after the other.
	/// </summary>
	void DynamoCoreEntityDeleted(object? sender, DynamoCoreEntityEventArgs e)
	{
		// A formula naming a deleted entity names its replacement from then on.
		using (predicateLock.Lock())
			if (predicate?.TryReplaceEntity(e.Entity, lifetimeScope, out var replaced) is true)
				SetPredicate(runtimeFormulaTranscoder.Dematerialize(replaced));
		using (visibilityLock.Lock())
			if (visibility?.TryReplaceEntity(e.Entity, lifetimeScope, out var replaced) is true)
				SetVisibility(runtimeFormulaTranscoder.Dematerialize(replaced));
	}

	/// <summary>
	/// Keeps the stored and runtime forms in step; null clears both.
	/// </summary>
	void SetPredicate(IFormulaNode? formula)
	{
		Predicate = formula;
		RuntimePredicate = formula is null ? null : runtimeFormulaTranscoder.Materialize(formula);
	}

	void SetVisibility(IFormulaNode? formula)
	{
		Visibility = formula;
		RuntimeVisibility = formula is null ? null : runtimeFormulaTranscoder.Materialize(formula);
	}

	/// <summary>
	/// The name-ordered list is re-sorted after every addition, by current-culture,
	/// case-insensitive name.
	/// </summary>
	void AddParameter(ViewParameterDefinition definition)
	{
		var parameter = new FolioViewParameter(definition, dataStore, this);
		parameters[definition.Id] = parameter;
		parametersByName.Add(parameter);
		parametersByName.SortInPlace(Comparer<IViewParameter>.Create((x, y) => StringComparer.CurrentCultureIgnoreCase.Compare(x.Name, y.Name)));
	}

	/// <summary>
	/// Columns are made through the container's factory, which receives the view itself in the
	/// options.
	/// </summary>
	void AddColumn(Guid id, string columnName, IRuntimeFormulaNode display) =>
		columns[id] = lifetimeScope.Resolve<Func<ViewColumnOptions, FolioViewColumn>>()(new() { Id = id, Name = columnName, Display = display, View = this });

	/// <summary>
	/// Throws ArgumentException when the person has no perspective on this view; the per-person
	/// methods below pass that on.
	/// </summary>
	FolioViewPerspective PerspectiveOf(Guid perspectivePersonId) =>
		viewPerspectives.OfType<FolioViewPerspective>().FirstOrDefault(perspective => perspective.PerspectivePersonId == perspectivePersonId)
		?? throw new ArgumentException($"View {Id} has no perspective for person {perspectivePersonId}", nameof(perspectivePersonId));

	/// <inheritdoc/>
	public async Task<bool> ApplyChangesAsync(ViewChanges changes)
	{
		// A change set for another view returns false and leaves this view unchanged.
		if (changes.ViewId != Id)
			return false;
		// Each part is applied under its own lock, which is released before the next lock is
		// taken.
		using (await nameLock.LockAsync().ConfigureAwait(false))
			if (changes.Name is not null)
				Name = changes.Name;
		using (await predicateLock.LockAsync().ConfigureAwait(false))
			if (changes.IsPredicateChanged)
				SetPredicate(changes.Predicate);
		using (await visibilityLock.LockAsync().ConfigureAwait(false))
			if (changes.IsVisibilityChanged)
				SetVisibility(changes.Visibility);
		using (await isAlertingByDefaultLock.LockAsync().ConfigureAwait(false))
			if (changes.IsAlertingByDefault is bool alertingByDefault)
				IsAlertingByDefault = alertingByDefault;
		using (await parametersLock.LockAsync().ConfigureAwait(false))
		{
			// Null collections in the change set count as empty. Parameters are deleted, renamed,
			// then created, and the name order is rebuilt at the end to take in renames.
			foreach (var id in changes.DeletedParameterIds ?? [])
				if (parameters.TryGetValue(id, out var parameter))
				{
					parameters.Remove(id);
					parametersByName.Remove(parameter);
				}
			foreach (var (id, parameterName) in changes.RenamedParameters ?? new Dictionary<Guid, string>())
				if (parameters.TryGetValue(id, out var parameter))
					((IFolioViewParameter)parameter).ApplyName(parameterName);
			foreach (var parameter in changes.CreatedParameters ?? [])
				AddParameter(parameter);
			parametersByName.SortInPlace(Comparer<IViewParameter>.Create((x, y) => StringComparer.CurrentCultureIgnoreCase.Compare(x.Name, y.Name)));
		}
		using (await columnsLock.LockAsync().ConfigureAwait(false))
		{
			// A deleted column leaves the dictionary before it is terminated and disposed.
			foreach (var id in changes.DeletedColumnIds ?? [])
				if (columns.TryGetValue(id, out var column))
				{
					columns.Remove(id);
					await column.TerminateAsync().ConfigureAwait(false);
					column.Dispose();
				}
			// Updates and deletions naming unknown ids are skipped.
			foreach (var updated in changes.UpdatedColumns ?? [])
				if (columns.TryGetValue(updated.Id, out var column))
					await ((IFolioViewColumn)column).ApplyAsync(updated.Name, runtimeFormulaTranscoder.Materialize(updated.Display)).ConfigureAwait(false);
			foreach (var created in changes.CreatedColumns ?? [])
				AddColumn(created.Id, created.Name, runtimeFormulaTranscoder.Materialize(created.Display));
		}
		// Every perspective is refreshed after any applied change set, even one that only renamed
		// the view. The list is copied because a synchronization pass can change it meanwhile.
		foreach (var perspective in viewPerspectives.OfType<FolioViewPerspective>().ToList())
			await perspective.RefreshAsync().ConfigureAwait(false);
		return true;
	}

	/// <inheritdoc/>
	public Task<bool> IsFormulaValidAsync(IFormulaNode formula) =>
		Task.FromResult(formulaChecker.Check(formula, new CheckingContext(this, dynamoCore)).IsValid);

	/// <inheritdoc/>
	public async Task<IDisposable> LockColumnsAsync() => await columnsLock.LockAsync().ConfigureAwait(false);

	/// <inheritdoc/>
	public async Task<IDisposable> LockPredicateAsync() => await predicateLock.LockAsync().ConfigureAwait(false);

	/// <inheritdoc/>
	public Task<bool> CreateColumnAsync(Guid id, string name, IFormulaNode display) => ViewManager.CreateColumnAsync(Id, id, name, display);

	/// <inheritdoc/>
	public Task<bool> CreateParameterAsync(Guid id, string name, DataType dataType, Guid? traitId) => ViewManager.CreateUserViewParameterAsync(Id, id, name, dataType, traitId);

	/// <inheritdoc/>
	public Task<bool> DeleteColumnAsync(Guid id) => ViewManager.DeleteColumnAsync(Id, id);

	/// <inheritdoc/>
	public Task<bool> DeleteParameterAsync(Guid id) => ViewManager.DeleteParameterAsync(Id, id);

	/// <inheritdoc/>
	public Task<bool> HasColumnAsync(Guid id) => Task.FromResult(columns.ContainsKey(id));

	/// <inheritdoc/>
	public Task<bool> MoveColumnAsync(Guid perspectivePersonId, Guid columnId, int order) =>
		columns.TryGetValue(columnId, out var column) ? PerspectiveOf(perspectivePersonId).MoveColumnAsync(column, order) : Task.FromResult(false);

	/// <inheritdoc/>
	public IObservableCollectionQuery<IViewParameter> ObserveParametersOrderedByName() => parametersByName.ToObservableCollectionQuery(expressionObserver);

	/// <inheritdoc/>
	public Task<IChart> OpenChartAsync(Guid perspectivePersonId, ChartDefinition definition) => PerspectiveOf(perspectivePersonId).OpenChartAsync(definition);

	/// <inheritdoc/>
	public Task<IViewPerspectivePager> OpenPagerAsync(Guid perspectivePersonId, bool isFirstColumnOnly, ViewPerspectivePagerPagination pagination) =>
		PerspectiveOf(perspectivePersonId).OpenPagerAsync(isFirstColumnOnly, pagination);

	/// <inheritdoc/>
	public Task<bool> SetAlertingByDefaultAsync(bool isAlertingByDefault) => ViewManager.SetViewAlertingByDefaultAsync(Id, isAlertingByDefault);

	/// <inheritdoc/>
	public Task<bool> SetParameterValueAsync(Guid perspectivePersonId, Guid parameterId, IViewEntryValue value) =>
		parameters.TryGetValue(parameterId, out var parameter) ? PerspectiveOf(perspectivePersonId).SetParameterValueAsync(parameter, value) : Task.FromResult(false);

	/// <inheritdoc/>
	public Task<bool> UpdateAsync(string name, IFormulaNode predicate, IFormulaNode visibility) => ViewManager.UpdateViewAsync(Id, name, predicate, visibility);

	/// <inheritdoc/>
	public Task<bool> UpdateColumnAsync(Guid id, string name, IFormulaNode display) => ViewManager.UpdateColumnAsync(Id, id, name, display);

	/// <inheritdoc/>
	public Task<bool> UpdateParameterAsync(Guid id, string name) => ViewManager.UpdateParameterAsync(Id, id, name);

	/// <inheritdoc/>
	public Task<bool> UpdatePerspectiveOrderingAsync(Guid perspectivePersonId, IFormulaNode formula, bool descending) =>
		PerspectiveOf(perspectivePersonId).UpdateOrderingAsync(formula, descending);

	/// <inheritdoc/>
	public async ValueTask TerminateAsync()
	{
		// Only the first call does the work. A concurrent second call returns at once, before the
		// first has finished.
		if (Interlocked.Exchange(ref isTerminated, 1) == 1)
			return;
		// Setting the termination event stops the people-change loop. The loop is then awaited so
		// that no pass opens perspectives while they are being terminated.
		peopleQueryCollectionChangeQueueTerminated.Set();
		dynamoCoreEntityDeletedQueueTerminated.Set();
		dynamoCore.EntityDeleted -= DynamoCoreEntityDeleted;
		if (peopleQueryCollectionChangeQueueProcessing is not null)
			await peopleQueryCollectionChangeQueueProcessing.ConfigureAwait(false);
		// Perspectives are terminated before columns, each from a copy of its list.
		foreach (var perspective in viewPerspectives.ToList())
			await perspective.TerminateAsync().ConfigureAwait(false);
		foreach (var column in columns.Values.ToList())
		{
			await column.TerminateAsync().ConfigureAwait(false);
			column.Dispose();
		}
	}

	protected override bool Dispose(bool disposing)
	{
		// Blocks on TerminateAsync; a failure there arrives wrapped in an AggregateException.
		if (disposing)
			TerminateAsync().AsTask().Wait();
		return true;
	}

	/// <summary>
	/// Checks a formula against a view's parameters and the graph's traits.
	/// </summary>
	internal sealed class CheckingContext(Func<Guid, DataType?> getParameterDataType, IDynamoCore dynamoCore) : IFormulaCheckingContext
	{
		/// <summary>
		/// A parameter the view lacks gives null, and GetTraitDataType likewise gives null for a
		/// trait the graph lacks.
		/// </summary>
		public CheckingContext(IView view, IDynamoCore dynamoCore) : this(parameterId => view.Parameters.TryGetValue(parameterId, out var parameter) ? parameter.DataType : null, dynamoCore)
		{
		}

		public DataType? GetParameterDataType(Guid parameterId) => getParameterDataType(parameterId);

		public DataType? GetTraitDataType(Guid traitId) => dynamoCore.TryGetTrait(traitId)?.DataType;
	}
}
