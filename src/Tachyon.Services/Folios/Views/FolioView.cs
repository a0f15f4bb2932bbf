/*
 * Represents one folio view as a disposable, observable object that holds its columns, parameters,
 * predicate, visibility, perspectives and visibility faults, along with the queries and queues it
 * uses to track people and deleted entities. Each mutable scalar property raises changing and
 * changed notifications through Set and has its own async lock. The view's Kind is a four-way
 * union, and each case is routed to a kind-specific initializer defined at the end of the class.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using Autofac;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable;
using Epiforge.Extensions.Expressions.Observable.Query;
using Nito.AsyncEx;
using OneOf;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Views;

public partial class FolioView : SyncDisposable, IFolioView
{
	/// <summary>
	/// These event-argument objects are static, so every instance reuses the same args on each Set
	/// call instead of allocating new ones per change.
	/// </summary>
	static readonly PropertyChangedEventArgs isAlertingByDefaultPropertyChangedEventArgs;
	static readonly PropertyChangingEventArgs isAlertingByDefaultPropertyChangingEventArgs;
	static readonly PropertyChangedEventArgs namePropertyChangedEventArgs;
	static readonly PropertyChangingEventArgs namePropertyChangingEventArgs;
	static readonly Expression<Func<IViewParameter, IComparable>> parameterNameSelector;
	static readonly PropertyChangedEventArgs predicatePropertyChangedEventArgs;
	static readonly PropertyChangingEventArgs predicatePropertyChangingEventArgs;
	static readonly PropertyChangedEventArgs runtimePredicatePropertyChangedEventArgs;
	static readonly PropertyChangingEventArgs runtimePredicatePropertyChangingEventArgs;
	static readonly PropertyChangedEventArgs runtimeVisibilityPropertyChangedEventArgs;
	static readonly PropertyChangingEventArgs runtimeVisibilityPropertyChangingEventArgs;
	static readonly PropertyChangedEventArgs visibilityPropertyChangedEventArgs;
	static readonly PropertyChangingEventArgs visibilityPropertyChangingEventArgs;

	readonly ICollectionObserver collectionObserver;
	/// <summary>
	/// The writable dictionaries are kept private, while the public surface exposes them only
	/// through the ReadOnlyObservableRangeDictionary properties.
	/// </summary>
	readonly ObservableDictionary<Guid, IViewColumn> columns;
	readonly AsyncReaderWriterLock collectionSynchronizationReaderWriterLock;
	readonly AsyncLock columnsLock;
	readonly ClientDictionaryMirror<Guid, IViewColumn> columnsMirror;
	readonly bool createInStore;
	readonly IDataStore dataStore;
	readonly IDynamoCore dynamoCore;
	/// <summary>
	/// Deleted entities are handed over through this producer-consumer queue so they can be taken
	/// off asynchronously in arrival order, and the reset event next to it is kept with it as a
	/// pair.
	/// </summary>
	readonly AsyncProducerConsumerQueue<IDynamoEntity> dynamoCoreEntityDeletedQueue;
	readonly AsyncManualResetEvent dynamoCoreEntityDeletedQueueTerminated;
	readonly IExpressionObserver expressionObserver;
	readonly IFormulaChecker formulaChecker;
	/// <summary>
	/// Code that needs the Id can await this event, because Id has a private setter and is assigned
	/// after construction rather than fixed at creation.
	/// </summary>
	readonly AsyncManualResetEvent idDetermined;
	/// <summary>
	/// Each entry pairs a column id and name with a runtime display formula.
	/// </summary>
	readonly IReadOnlyList<(Guid Id, string Name, IRuntimeFormulaNode Display)> initialColumns;
	bool isAlertingByDefault;
	/// <summary>
	/// Separate locks for each property mean that an update to one property never waits on a lock
	/// held for another.
	/// </summary>
	readonly AsyncLock isAlertingByDefaultLock;
	readonly ILifetimeScope lifetimeScope;
	string name;
	readonly AsyncLock nameLock;
	readonly ObservableDictionary<Guid, IViewParameter> parameters;
	readonly AsyncLock parametersLock;
	readonly ClientDictionaryMirror<Guid, IViewParameter> parametersMirror;
	readonly IObservableDictionaryQuery<Guid, IViewParameter> parametersQuery;
	readonly IObservableCollectionQuery<IDynamoEntity> peopleAsEntitiesQuery;
	readonly IObservableCollectionQuery<IDynamoPerson> peopleQuery;
	/// <summary>
	/// A task source rather than a reset event, so it completes once and its Task can be awaited by
	/// any number of callers.
	/// </summary>
	readonly TaskCompletionSource peopleInitialized;
	readonly AsyncProducerConsumerQueue<object?> peopleQueryCollectionChangeQueue;
	readonly AsyncManualResetEvent peopleQueryCollectionChangeQueueTerminated;
	readonly IObservableExpression<IObservableCollectionQuery<IDynamoPerson>> visibilityQueryExpression;
	/// <summary>
	/// Note the crossed naming: predicate holds the runtime node behind RuntimePredicate, while
	/// predicateFormula backs Predicate. The visibility fields follow the same split.
	/// </summary>
	IRuntimeFormulaNode? predicate;
	IFormulaNode? predicateFormula;
	readonly AsyncLock predicateLock;
	readonly IRuntimeFormulaTranscoder runtimeFormulaTranscoder;
	readonly SynchronizationContext synchronizationContext;
	readonly ObservableRangeCollection<IViewPerspective> viewPerspectives;
	IRuntimeFormulaNode? visibility;
	readonly ObservableDictionary<Guid, string> visibilityFaults;
	readonly ClientDictionaryMirror<Guid, string> visibilityFaultsMirror;
	IFormulaNode? visibilityFormula;
	readonly AsyncLock visibilityLock;

	public ReadOnlyObservableRangeDictionary<Guid, IViewColumn> Columns { get; }

	public Guid Id { get; private set; }

	public Task Initialization { get; }

	/// <summary>
	/// Only this class can change the value, and Set receives both cached args so that listeners
	/// are notified before and after the change.
	/// </summary>
	public bool IsAlertingByDefault { get => isAlertingByDefault; private set => Set(isAlertingByDefaultPropertyChangingEventArgs, isAlertingByDefaultPropertyChangedEventArgs, ref isAlertingByDefault, value); }

	public (IFormulaNode Formula, bool Descending) InitialOrdering { get; }

	/// <summary>
	/// Exactly one of the four view kinds is present, and each one maps to a matching
	/// Initialize…KindAsync method below.
	/// </summary>
	public OneOf<UserViewKind, SelectionViewKind, TraitSubjectViewKind, ActiveAssignmentsViewKind> Kind { get; }

	public string Name { get => name; private set => Set(namePropertyChangingEventArgs, namePropertyChangedEventArgs, ref name, value); }

	public ReadOnlyObservableRangeDictionary<Guid, IViewParameter> Parameters { get; }

	public IFormulaNode? Predicate { get => predicateFormula; private set => Set(predicatePropertyChangingEventArgs, predicatePropertyChangedEventArgs, ref predicateFormula, value); }

	public ReadOnlyObservableRangeDictionary<Guid, IViewColumn> RuntimeColumns { get; }

	public ReadOnlyObservableRangeDictionary<Guid, IViewParameter> RuntimeParameters { get; }

	public IRuntimeFormulaNode? RuntimePredicate { get => predicate; private set => Set(runtimePredicatePropertyChangingEventArgs, runtimePredicatePropertyChangedEventArgs, ref predicate, value); }

	public IRuntimeFormulaNode? RuntimeVisibility { get => visibility; private set => Set(runtimeVisibilityPropertyChangingEventArgs, runtimeVisibilityPropertyChangedEventArgs, ref visibility, value); }

	public IViewManager ViewManager { get; }

	public ReadOnlyObservableCollection<IViewPerspective> ViewPerspectives { get; }

	public IFormulaNode? Visibility { get => visibilityFormula; private set => Set(visibilityPropertyChangingEventArgs, visibilityPropertyChangedEventArgs, ref visibilityFormula, value); }

	public ReadOnlyObservableRangeDictionary<Guid, string> VisibilityFaults { get; }

	Task InitializeUserKindAsync(UserViewKind user) => InitializeUserAsync(user.EntityScope);

	/// <summary>
	/// Selection and trait-subject views share InitializeSystemAsync and differ only in whether
	/// they pass the entity scope or the trait subject.
	/// </summary>
	Task InitializeSelectionKindAsync(SelectionViewKind selection) => InitializeSystemAsync(selection.EntityScope);

	Task InitializeTraitSubjectKindAsync(TraitSubjectViewKind traitSubject) => InitializeSystemAsync(traitSubject.TraitSubject);

	/// <summary>
	/// The activeAssignments argument is not read, because this kind needs no per-view data to
	/// initialize.
	/// </summary>
	Task InitializeActiveAssignmentsKindAsync(ActiveAssignmentsViewKind activeAssignments) => InitializeActiveAssignmentsAsync();
}
