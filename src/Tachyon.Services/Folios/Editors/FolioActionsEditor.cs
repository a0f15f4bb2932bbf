/*
 * Edits a working copy of an action manager's actions and commits the result back to it.
 * InitializeAsync waits for the manager, wraps each stored action in a FolioActionsEditorAction,
 * subscribes to later stored changes, and only then marks the editor initialized. From then on,
 * HandleActions and every edit call UpdateState, which rechecks every action and target formula
 * and derives the changed, conflicted and valid flags under the gate. Actions come from the store,
 * from CreateAction, or from a pattern application that StartApplyingPattern issued earlier.
 * CommitAsync sorts the actions into created, updated and deleted sets and applies them in one
 * call.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Autofac;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Actions;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios.Editors;

public partial class FolioActionsEditor : SyncDisposable, IActionsEditor
{
    readonly IActionManager actionManager;
    readonly IActionPatterns actionPatterns;
    readonly ObservableCollection<IActionsEditorAction> actions = [];
    readonly ReadOnlyObservableCollection<IActionsEditorAction> readOnlyActions;
    /// <summary>
    /// Stays null until InitializeAsync finishes subscribing, which is why Dispose uses a
    /// null-conditional call.
    /// </summary>
    IDisposable? actionsObservation;
    readonly IDynamoCore dynamoCore;
    readonly IFormulaChecker formulaChecker;
    /// <summary>
    /// Guards the state flags below, which can be read and changed from different threads.
    /// </summary>
    readonly Lock gate = new();
    /// <summary>
    /// isCommitting blocks a second CommitAsync while one is running, and isCommitted blocks it
    /// after one succeeds; isInitialized makes HandleActions and UpdateState do nothing until
    /// loading is done.
    /// </summary>
    bool isChanged = false;
    bool isCommitted = false;
    bool isCommitting = false;
    bool isConflicted = false;
    bool isDisposing = false;
    bool isInitialized = false;
    bool isValid = false;
    /// <summary>
    /// Weak keys let an issued application and its record be collected once the caller drops the
    /// application.
    /// </summary>
    readonly ConditionalWeakTable<IActionPatternApplication, IssuedApplication> issuedApplications = [];
    readonly ILifetimeScope lifetimeScope;
    /// <summary>
    /// Each formula from CreateTargetFormula, paired with its scope; UpdateState rechecks these
    /// formulas, but only the actions decide isValid.
    /// </summary>
    readonly List<(FolioActionsEditorValue Value, IEntityScope Scope)> targetFormulas = [];

    public ReadOnlyObservableCollection<IActionsEditorAction> Actions { get; }
    /// <summary>
    /// Only actions of the folio type; any other action implementation in the collection is
    /// skipped.
    /// </summary>
    IEnumerable<FolioActionsEditorAction> FolioActions => actions.OfType<FolioActionsEditorAction>();
    /// <summary>
    /// The task InitializeAsync started in the constructor; CommitAsync awaits it before reading
    /// the actions.
    /// </summary>
    public Task Initialization { get; }
    /// <summary>
    /// Every state flag reads as false once disposal has begun, whatever its stored value.
    /// </summary>
    public bool IsChanged => !isDisposing && isChanged;
    public bool IsCommitted => !isDisposing && isCommitted;
    public bool IsConflicted => !isDisposing && isConflicted;
    public bool IsValid => !isDisposing && isValid;

    public partial Task<bool> CommitAsync();

    private partial Task InitializeAsync();

    /// <summary>
    /// Snapshot taken when an application is issued: its action, the starting name, scope and
    /// target.
    /// </summary>
    sealed record IssuedApplication(FolioActionsEditorAction Action, string InitialName, IEntityScope Scope, ActionTarget Target);

    /// <summary>
    /// Edits the actions of the options' action manager, committing them through its apply.
    /// </summary>
    public FolioActionsEditor(ActionsEditorOptions options, IActionPatterns actionPatterns, IDynamoCore dynamoCore, IFormulaChecker formulaChecker, ILifetimeScope lifetimeScope)
    {
        actionManager = options.ActionManager;
        this.actionPatterns = actionPatterns;
        this.dynamoCore = dynamoCore;
        this.formulaChecker = formulaChecker;
        this.lifetimeScope = lifetimeScope;
        // Wraps the same collection, so actions added later also appear through Actions.
        readOnlyActions = new(actions);
        Actions = readOnlyActions;
        // Started last, because InitializeAsync runs synchronously up to its first await and needs
        // every field already assigned.
        Initialization = InitializeAsync();
    }

    internal IFormulaChecker FormulaChecker => formulaChecker;

    /// <summary>
    /// Each access builds a fresh checking context inside a read, so UpdateState reads it once and
    /// shares it across all its checks.
    /// </summary>
    internal IFormulaCheckingContext Context => dynamoCore.Read(() => dynamoCore.CheckingContextOf());

    private partial async Task InitializeAsync()
    {
        await actionManager.Initialization.ConfigureAwait(false);
        // Iterates a snapshot of the stored actions; the final false marks each as not created,
        // which CommitAsync uses to send it as an update or deletion rather than a creation.
        foreach (var action in actionManager.Actions.ToList())
            actions.Add(new FolioActionsEditorAction(this, action.Id, action.Name, action.Scope, action.Target, action.Predicate, action.Writes, false));
        // Subscribes only after loading; HandleActions ignores any callback that arrives before
        // isInitialized is set.
        actionsObservation = await actionManager.ObserveActionsAsync(HandleActions).ConfigureAwait(false);
        using (gate.EnterScope())
            isInitialized = true;
        UpdateState();
    }

    void HandleActions(IReadOnlyList<IAction> stored)
    {
        if (!isInitialized || isDisposing)
            return;
        foreach (var action in FolioActions.ToList())
            action.SetCurrent(stored.FirstOrDefault(storedAction => storedAction.Id == action.Id));
        UpdateState();
    }

    /// <summary>
    /// Checks every formula and works out whether the actions are changed, conflicted and valid.
    /// </summary>
    internal void UpdateState()
    {
        if (!isInitialized)
            return;
        var context = Context;
        foreach (var action in FolioActions.ToList())
            action.Update(context);
        foreach (var (value, _) in targetFormulas)
            value.Update(context);
        // Taken after the updates so that the flags reflect rechecked actions. With no actions,
        // Any gives false and All gives true, so an empty editor counts as valid and unchanged.
        var folioActions = FolioActions.ToList();
        using (gate.EnterScope())
        {
            isChanged = folioActions.Any(action => action.IsChanged);
            isConflicted = folioActions.Any(action => action.IsConflicted);
            isValid = folioActions.All(action => action.IsValid);
        }
        // Raised after the lock is released.
        OnPropertyChanged(nameof(IsChanged));
        OnPropertyChanged(nameof(IsConflicted));
        OnPropertyChanged(nameof(IsValid));
    }

    /// <summary>
    /// The subject of the entities an action writes to: the rows' (for the scope), the person's
    /// assignment, or the target formula's entities.
    /// </summary>
    internal ITraitSubject TargetSubjectOf(IEntityScope scope, ActionTarget target)
    {
        // The person's own assignment takes precedence over the scope.
        if (target.Kind is ActionTargetKind.MyAssignment)
            return new BuiltInTraitSubject(BuiltInType.Assignment);
        // A formula target counts only when the checker reports a result entity type; otherwise
        // the scope's subject is used.
        if (target is { Kind: ActionTargetKind.Formula, Formula: { } formula } && formulaChecker.Check(formula, Context).ResultEntityType is { } entityType)
            return new BuiltInTraitSubject(entityType);
        return DynamoEntityLookupExtensions.TraitSubjectOf(scope);
    }

    internal bool IsTraitOf(Guid traitId, ITraitSubject subject) =>
        dynamoCore.Read(() => dynamoCore.TryGetTrait(traitId) is { } trait && IsAbout(trait, subject));

    bool IsAbout(IDynamoTrait trait, ITraitSubject subject)
    {
        using var subjectQuery = dynamoCore.QueryIntrinsicValue(trait, IntrinsicValue.TraitSubject, scalarMode: QueryScalarMode.First);
        return subject.Equals(subjectQuery.Value as ITraitSubject);
    }

    internal IFormulaBuilder StartBuilding(IFormulaNode? formula, bool isRequired, Type rootType) =>
        lifetimeScope.Resolve<Func<FormulaBuilderOptions, IFormulaBuilder>>()(new() { Context = Context, Formula = formula, IsRequired = isRequired, Parameters = new Dictionary<Guid, DataType>(), RootType = rootType });

    internal IFormulaText StartTyping(IFormulaTextNames names, bool isRequired, Type rootType) =>
        lifetimeScope.Resolve<Func<FormulaTextOptions, IFormulaText>>()(new() { Context = Context, IsRequired = isRequired, Names = names, Parameters = new Dictionary<Guid, DataType>(), RootType = rootType });

    /// <summary>
    /// Expects the action's predicate to already have a value.
    /// </summary>
    internal IActionPatternApplication Recognize(FolioActionsEditorAction action) =>
        actionPatterns.TryRecognize(action.Predicate.Value!, [.. action.FolioWrites.Select(write => write.ToActionWrite())], action.TargetSubject, Context);

    public IActionsEditorAction CreateAction(string name, IEntityScope scope, ActionTarget target)
    {
        // A fresh id, no predicate, no writes, and created set to true.
        var action = new FolioActionsEditorAction(this, Guid.NewGuid(), name, scope, target, null, [], true);
        actions.Add(action);
        UpdateState();
        return action;
    }

    public IActionsEditorAction CreateAction(IActionPatternApplication application)
    {
        // Only applications issued by StartApplyingPattern on this editor are accepted.
        var issued = issuedApplications.TryGetValue(application, out var record) ? record : throw new ArgumentException("The application was not started by this editor.", nameof(application));
        var action = new FolioActionsEditorAction(this, Guid.NewGuid(), application.Name, issued.Scope, issued.Target, application.Predicate, application.Writes, true);
        // Stores a copy of the record that now points to the action built from the application.
        issuedApplications.AddOrUpdate(application, issued with { Action = action });
        actions.Add(action);
        UpdateState();
        return action;
    }

    public IEditorFormula CreateTargetFormula(IEntityScope scope)
    {
        var value = new FolioActionsEditorValue(this, null, DynamoEntityLookupExtensions.EntityTypeOf(scope), true, true);
        targetFormulas.Add((value, scope));
        return value;
    }

    public IReadOnlyList<ActionPattern> GetPatterns(IEntityScope scope, ActionTarget target) =>
        TargetSubjectOf(scope, target) is BuiltInTraitSubject { BuiltInType: var builtInType } ? actionPatterns.GetPatterns(builtInType) : [];

    public IActionPatternApplication StartApplyingPattern(ActionPattern pattern, IEntityScope scope, ActionTarget target)
    {
        var application = actionPatterns.StartApplying(pattern, TargetSubjectOf(scope, target), Context);
        // No action exists yet; CreateAction records it when the application is turned into an
        // action.
        issuedApplications.AddOrUpdate(application, new IssuedApplication(null!, pattern.Name, scope, target));
        return application;
    }

    public IActionPatternDraft StartDraftingPattern(IActionsEditorAction action) =>
        actionPatterns.StartDrafting(action.Predicate.Value!, [.. ((FolioActionsEditorAction)action).FolioWrites.Select(write => write.ToActionWrite())], action.Name, action.TargetSubject is BuiltInTraitSubject { BuiltInType: var builtInType } ? builtInType : BuiltInType.ListValue, Context);

    public partial async Task<bool> CommitAsync()
    {
        await Initialization.ConfigureAwait(false);
        using (gate.EnterScope())
        {
            // Check and set share one lock scope, so two concurrent commits cannot both get past
            // this point.
            if (isCommitting || isCommitted)
                throw new InvalidOperationException("The actions have already been committed.");
            isCommitting = true;
        }
        try
        {
            // Example: a created action that is later deleted is sent nowhere; a stored and
            // deleted one sends only its id; a stored, undeleted and unchanged one is left out.
            var folioActions = FolioActions.ToList();
            var applied = await actionManager.ApplyActionChangesAsync(new()
            {
                CreatedActions = [.. folioActions.Where(action => action.IsCreated && !action.IsDeleted).Select(action => action.ToDefinition())],
                UpdatedActions = [.. folioActions.Where(action => !action.IsCreated && !action.IsDeleted && action.IsChanged).Select(action => action.ToDefinition())],
                DeletedActionIds = [.. folioActions.Where(action => !action.IsCreated && action.IsDeleted).Select(action => action.Id)]
            }).ConfigureAwait(false);
            using (gate.EnterScope())
                isCommitted = applied;
            OnPropertyChanged(nameof(IsCommitted));
            return applied;
        }
        finally
        {
            // Cleared even when the apply throws, so a failed commit can be retried.
            using (gate.EnterScope())
                isCommitting = false;
        }
    }

    protected override bool Dispose(bool disposing)
    {
        if (disposing)
        {
            // Set first, so that HandleActions stops and every state property reads false while
            // the actions are being torn down.
            isDisposing = true;
            actionsObservation?.Dispose();
            foreach (var action in FolioActions.ToList())
                action.Dispose();
        }
        return true;
    }
}
