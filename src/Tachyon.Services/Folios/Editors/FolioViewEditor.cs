/*
 * Edits one view held by the view manager. The view is either a stored one (Modifying) or a new
 * one (Creating), and a new view can be seeded as a copy of another. Initialization waits for the
 * manager and copies the source when duplicating. It then loads the stored view's columns,
 * parameters, formulas, name and alerting default as baselines and subscribes to the manager's
 * view collection and to the view, its parameters and its column definitions. Every edit and every
 * store notification goes through ObserveChanges, which under one lock reads the stored state
 * again and recomputes the changed, conflicted and valid flags. CommitAsync either creates the
 * view and then applies its columns, or applies a change set to the stored view.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Specialized;
using Autofac;
using Epiforge.Extensions.Components;
using Microsoft.Extensions.Logging;
using OneOf;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Editors;

/// <summary>
/// A one-editor view editor. An <see cref="IViewEditor"/> for a <see cref="IWorkingFolio"/>, providing member-level
/// staleness detection: the editor remembers, per editable member, the value it was loaded from, and at
/// <see cref="CommitAsync"/> any member whose value has changed since load is evaluated against the live folio — a
/// difference that is compatible is taken over, a conflicting one is surfaced.
/// </summary>
public partial class FolioViewEditor : SyncDisposable, IViewEditor
{
    /// <summary>
    /// The value loaded from a stored view. It stays false when creating.
    /// </summary>
    private bool baselineIsAlertingByDefault;
    private string? baselineName;
    private readonly ObservableCollection<IViewEditorColumn> columns = [];
    /// <summary>
    /// Null until a stored view is loaded.
    /// </summary>
    private bool? currentIsAlertingByDefault;
    private string? currentName;
    /// <summary>
    /// The view to copy for a new view, taken from the options.
    /// </summary>
    readonly Guid? duplicateViewId;
    private readonly IDynamoCore dynamoCore;
    private readonly IFormulaChecker formulaChecker;
    private readonly IFormulaPatterns formulaPatterns;
    private readonly Lock gate = new();
    private bool isAlertingByDefault;
    private bool isChanged;
    private bool isCommitted;
    /// <summary>
    /// Set under the gate while a commit runs. An initialization that reaches its locked part
    /// during a commit stops without loading.
    /// </summary>
    private bool isCommitting;
    private bool isConflicted;
    private bool isDeletedElsewhere;
    private bool isNameChanged;
    private bool isNameConflicted;
    private bool isValid;
    /// <summary>
    /// Column formulas created from pattern applications. At commit each application still listed
    /// has its formula as it stands then written into its column. Setting a formula by hand removes
    /// its entry.
    /// </summary>
    private readonly ConditionalWeakTable<IFormulaPatternApplication, IssuedApplication> issuedApplications = [];
    private readonly ILifetimeScope lifetimeScope;
    private string? name;
    private readonly ObservableCollection<IViewEditorParameter> parameters = [];
    private readonly FolioViewEditorFormula predicate;
    private readonly IRuntimeFormulaTranscoder runtimeFormulaTranscoder;
    /// <summary>
    /// Notifying column definitions that received a handler during initialization.
    /// </summary>
    private readonly HashSet<INotifyPropertyChanged> subscribedViewColumns = [];
    private readonly HashSet<IViewParameter> subscribedViewParameters = [];
    /// <summary>
    /// Which of the four view kinds this is. Creation reads the entity scope through AsT0, so it
    /// expects the user-view case.
    /// </summary>
    OneOf<UserViewKind, SelectionViewKind, TraitSubjectViewKind, ActiveAssignmentsViewKind> kind;
    /// <summary>
    /// The stored view. It is null when creating, or when the view to modify was missing at load.
    /// </summary>
    IView? view;
    private readonly IViewManager viewManager;
    private readonly FolioViewEditorFormula visibility;

    IEnumerable<FolioViewEditorColumn> FolioColumns => columns.OfType<FolioViewEditorColumn>();

    IEnumerable<FolioViewEditorParameter> FolioParameters => parameters.OfType<FolioViewEditorParameter>();

    /// <summary>
    /// The predicate, the visibility and the formula of every column, deleted ones included, in
    /// that order. Every status pass and the parameter reference lists walk this sequence.
    /// </summary>
    IEnumerable<FolioViewEditorFormula> Formulas => [predicate, visibility, .. Columns.OfType<FolioViewEditorColumn>().Select(column => column.FolioFormula)];

    /// <inheritdoc/>
    public IReadOnlyList<FormulaPattern> ColumnPatterns => formulaPatterns.GetPatterns(RequireResolvedKind());

    private readonly ReadOnlyObservableCollection<IViewEditorColumn> _Columns;
    /// <inheritdoc/>
    public ReadOnlyObservableCollection<IViewEditorColumn> Columns => _Columns;

    /// <inheritdoc/>
    public bool? CurrentIsAlertingByDefault { get => currentIsAlertingByDefault; private set => SetBackedProperty(ref currentIsAlertingByDefault, in value); }

    /// <inheritdoc/>
    public string? CurrentName { get => currentName; private set => SetBackedProperty(ref currentName, in value); }

    /// <inheritdoc/>
    public Task Initialization { get; }

    /// <inheritdoc/>
    public bool IsAlertingByDefault { get => isAlertingByDefault; set { if (SetBackedProperty(ref isAlertingByDefault, in value)) ObserveChanges(); } }

    /// <inheritdoc/>
    public bool IsChanged { get => isChanged; private set => SetBackedProperty(ref isChanged, in value); }

    /// <inheritdoc/>
    public bool IsCommitted { get => isCommitted; private set => SetBackedProperty(ref isCommitted, in value); }

    /// <inheritdoc/>
    public bool IsConflicted { get => isConflicted; private set => SetBackedProperty(ref isConflicted, in value); }

    /// <inheritdoc/>
    public bool IsDeletedElsewhere { get => isDeletedElsewhere; private set => SetBackedProperty(ref isDeletedElsewhere, in value); }

    /// <inheritdoc/>
    public bool IsNameChanged { get => isNameChanged; private set => SetBackedProperty(ref isNameChanged, in value); }

    /// <inheritdoc/>
    public bool IsNameConflicted { get => isNameConflicted; private set => SetBackedProperty(ref isNameConflicted, in value); }

    /// <inheritdoc/>
    public bool IsValid { get => isValid; private set => SetBackedProperty(ref isValid, in value); }

    /// <inheritdoc/>
    public ViewEditorMode Mode { get; }

    /// <inheritdoc/>
    public OneOf<UserViewKind, SelectionViewKind, TraitSubjectViewKind, ActiveAssignmentsViewKind> Kind { get => kind; private set => SetBackedProperty(ref kind, in value); }

    /// <inheritdoc/>
    public string? Name { get => name; set { if (SetBackedProperty(ref name, in value)) ObserveChanges(); } }

    private readonly ReadOnlyObservableCollection<IViewEditorParameter> _Parameters;
    /// <inheritdoc/>
    public ReadOnlyObservableCollection<IViewEditorParameter> Parameters => _Parameters;

    /// <inheritdoc/>
    public IViewEditorFormula Predicate => predicate;

    private readonly Guid _ViewId;
    /// <inheritdoc/>
    public Guid ViewId => _ViewId;

    /// <inheritdoc/>
    public IViewEditorFormula Visibility => visibility;

    /// <inheritdoc/>
    public async Task<bool> CommitAsync()
    {
        ThrowIfDisposalStartedOrCompleted();
        using (gate.EnterScope())
        {
            // An invalid editor returns false without calling the manager.
            if (!isValid)
                return false;
            // Set under the gate, so an initialization still running sees the commit and stops.
            isCommitting = true;
            // Each tracked application's formula is read out before being written into its column
            // formula.
            var materialized = issuedApplications.Select(kvp => (kvp.Value, kvp.Key.Formula)).ToList();
            foreach (var (issuedApplication, materializedValue) in materialized)
                issuedApplication.Formula.Value = materializedValue;
        }
        try
        {
            // A new view is created with its formulas and parameters first; its columns follow in
            // the view manager's apply.
            if ((Mode is ViewEditorMode.Modifying || await viewManager.CreateUserViewAsync(ViewId, kind.AsT0.EntityScope, name!, predicate.Value!, visibility.Value!, FolioParameters.Where(parameter => !parameter.IsDeleted).ToDictionary(parameter => parameter.Id, parameter => (parameter.Name, parameter.DataType, parameter.TraitId))).ConfigureAwait(false))
                && await viewManager.ApplyViewChangesAsync(CreateChanges()).ConfigureAwait(false))
            {
                IsCommitted = true;
                return true;
            }
        }
        finally
        {
            // The gate is entered again because isCommitting is only read and written under it.
            using (gate.EnterScope())
                isCommitting = false;
        }
        return false;
    }

    /// <summary>
    /// Asynchronous only while waiting for the manager and the duplicate copy; everything after
    /// that runs under the gate.
    /// </summary>
    async Task InitializeAsync()
    {
        await viewManager.Initialization.ConfigureAwait(false);
        if (duplicateViewId is not null)
            await InitializeDuplicateAsync(duplicateViewId!.Value).ConfigureAwait(false);
        using (gate.EnterScope())
        {
            // A commit that has already started or finished leaves the editor as it is.
            if (isCommitted || isCommitting)
                return;
            // A view to modify that is missing at load is marked deleted elsewhere and stays
            // empty, which makes the editor conflicted and invalid.
            if (Mode is not ViewEditorMode.Creating && TryGetView(ViewId) is null)
            {
                IsDeletedElsewhere = true;
                UpdateUnderGate();
                return;
            }
            var freshView = TryGetView(ViewId);
            // A view not yet stored starts from a predicate and visibility that are always true
            // (unless duplicated), with a name not yet taken for its kind.
            if (freshView is null)
            {
                // When duplicating, the copy has already set the kind, name and formulas, so only
                // the status pass remains.
                if (duplicateViewId is null)
                {
                    // A plain new view takes its entity scope from the options.
                    SetKindUnderGate(new UserViewKind { EntityScope = scope! }, runInGate: false);
                    predicate.Value = new FormulaBooleanNode(true);
                    visibility.Value = new FormulaBooleanNode(true);
                    // Set through the setter, whose ObserveChanges recomputes status; for a view
                    // not yet stored the refresh does nothing.
                    Name = ComputeAvailableName(kind);
                }
                UpdateUnderGate();
                return;
            }
            view = freshView;
            SetKindUnderGate(view.Kind, runInGate: false);
            // Each stored column becomes a bound editor column that keeps the stored definition
            // for change notifications.
            foreach (var freshColumn in view.Columns.Values.Select(column => new FolioViewEditorColumn(this, new ViewColumnDefinition(column.Id, column.Name, column.Display), BindingKind.Bound) { Definition = column }))
            {
                // The baseline is taken from the values the column formula holds after
                // construction.
                freshColumn.FolioFormula.InitializeBaseline(freshColumn.FolioFormula.CurrentValue!, freshColumn.FolioFormula.RuntimeValue);
                columns.Add(freshColumn);
            }
            foreach (var freshParameter in view.Parameters.Values.Select(parameter => new FolioViewEditorParameter(this, new ViewParameterDefinition(parameter.Id, parameter.Name, parameter.DataType, parameter.TraitId), BindingKind.Bound) { ViewParameter = parameter }))
                parameters.Add(freshParameter);
            // Only Modifying loads the stored predicate, visibility, name and alerting flag as
            // baselines.
            switch (Mode)
            {
                case ViewEditorMode.Modifying:
                    // A formula with no stored value gets no runtime form.
                    predicate.InitializeBaseline(view.Predicate, view.Predicate is null ? null : runtimeFormulaTranscoder.Materialize(view.Predicate));
                    visibility.InitializeBaseline(view.Visibility, view.Visibility is null ? null : runtimeFormulaTranscoder.Materialize(view.Visibility));
                    // The edited, baseline and current names start equal, so neither a name change
                    // nor a name conflict shows.
                    Name = baselineName = currentName = view.Name;
                    CurrentIsAlertingByDefault = baselineIsAlertingByDefault = isAlertingByDefault = view.IsAlertingByDefault;
                    break;
            }
            ((INotifyCollectionChanged)viewManager.Views).CollectionChanged += HandleViewManagerChanged;
            view.PropertyChanged += HandleViewPropertyChanged;
            foreach (var parameter in FolioParameters)
            {
                if (parameter.ViewParameter is INotifyPropertyChanged notifyParameter)
                {
                    subscribedViewParameters.Add(parameter.ViewParameter);
                    notifyParameter.PropertyChanged += HandleViewParameterPropertyChanged;
                }
            }
            // Column definitions that raise notifications get a handler bound to their column id.
            foreach (var subscription in from column in FolioColumns
                                         where column.Definition is INotifyPropertyChanged
                                         let notifyDefinition = (INotifyPropertyChanged)column.Definition
                                         select (notifyDefinition, id: column.Id))
            {
                _ = subscribedViewColumns.Add(subscription.notifyDefinition);
                subscription.notifyDefinition.PropertyChanged += (_, _) => HandleViewColumnPropertyChanged(subscription.id);
            }
            // The edited flag defaults to the stored one, or to false when none was read.
            IsAlertingByDefault = CurrentIsAlertingByDefault ?? false;
            RefreshCurrentUnderGate();
            UpdateUnderGate();
        }
    }

    /// <summary>
    /// Runs the copy under the gate and clears existing columns and parameters first.
    /// </summary>
    Task InitializeDuplicateAsync(Guid sourceViewId)
    {
        using (gate.EnterScope())
            PopulateFromSourceUnderGate(sourceViewId, clean: true);
        return Task.CompletedTask;
    }

    sealed record IssuedApplication(FolioViewEditorFormula Formula, string InitialName);

    /// <summary>
    /// Entity scope used for a plain new view.
    /// </summary>
    readonly IEntityScope? scope;
    readonly ILogger<FolioViewEditor> logger;
    /// <summary>
    /// The gate under which the status of columns, formulas and parameters is worked out again.
    /// </summary>
    internal readonly Lock? statusGate;

    /// <summary>
    /// Edits a view of the view manager: the one with the options' id, or a new one (for the options'
    /// scope, or a copy of the view to duplicate), committing it through the view manager's apply.
    /// </summary>
    public FolioViewEditor(ViewEditorOptions options, IViewManager viewManager, IDynamoCore dynamoCore, IFormulaChecker formulaChecker, IFormulaPatterns formulaPatterns, ILifetimeScope lifetimeScope, IRuntimeFormulaTranscoder runtimeFormulaTranscoder, ILogger<FolioViewEditor> logger)
    {
        // Mode is Modifying exactly when the options give an id. A new view gets a fresh id at
        // this point, so commit can create it under that id.
        this.viewManager = viewManager;
        this.dynamoCore = dynamoCore;
        this.formulaChecker = formulaChecker;
        this.formulaPatterns = formulaPatterns;
        this.lifetimeScope = lifetimeScope;
        this.runtimeFormulaTranscoder = runtimeFormulaTranscoder;
        this.logger = logger;
        // The status gate is the same lock as the editor's gate.
        statusGate = gate;
        TaskManager = new(logger);
        Mode = options.ViewId is null ? ViewEditorMode.Creating : ViewEditorMode.Modifying;
        _ViewId = options.ViewId ?? Guid.NewGuid();
        duplicateViewId = options.DuplicateViewId;
        scope = options.Scope;
        _Columns = new(columns);
        _Parameters = new(parameters);
        predicate = new(this, ViewEditorFormulaRole.Predicate);
        visibility = new(this, ViewEditorFormulaRole.Visibility);
        // Started last, after every field it reads is set. It may complete after the constructor
        // returns, since it awaits the manager's initialization.
        Initialization = InitializeAsync();
    }

    /// <summary>
    /// Reports the faults of the edits applied in the background.
    /// </summary>
    internal EditorTaskManager TaskManager { get; }

    /// <summary>
    /// Logs the fault of an edit that ran in the background.
    /// </summary>
    internal sealed class EditorTaskManager(ILogger logger)
    {
        public void ObserveException(AggregateException exception) => logger.LogError(exception, "An edit of a view failed.");
    }

    /// <summary>
    /// Linear search of the manager's views by id; null when no view has that id.
    /// </summary>
    IView? TryGetView(Guid viewId) => viewManager.Views.FirstOrDefault(view => view.Id == viewId);

    /// <summary>
    /// The entity type the view's rows are, which its formulas start from.
    /// </summary>
    BuiltInType RequireResolvedKind() => kind.Match(user => user.EntityScope, selection => selection.EntityScope, _ => new BuiltInEntityScope(BuiltInType.ListValue), _ => new BuiltInEntityScope(BuiltInType.Assignment)) switch
    {
        BuiltInEntityScope { BuiltInType: var builtInType } => builtInType,
        _ => BuiltInType.ListValue
    };

    /// <summary>
    /// Only undeleted parameters are included, so a deleted parameter drops out of checking,
    /// builders and pattern tools.
    /// </summary>
    IReadOnlyDictionary<Guid, DataType> ParameterDataTypes => FolioParameters.Where(parameter => !parameter.IsDeleted).ToDictionary(parameter => parameter.Id, parameter => parameter.DataType);

    /// <summary>
    /// Fetched through the core's Read on every access, with the current parameter types.
    /// </summary>
    IFormulaCheckingContext Context => dynamoCore.Read(() => dynamoCore.CheckingContextOf(ParameterDataTypes));

    /// <summary>
    /// The status pass runs only when asked, since callers in initialization run their own pass
    /// afterwards.
    /// </summary>
    void SetKindUnderGate(OneOf<UserViewKind, SelectionViewKind, TraitSubjectViewKind, ActiveAssignmentsViewKind> kind, bool runInGate)
    {
        Kind = kind;
        if (runInGate)
            UpdateUnderGate();
    }

    /// <summary>
    /// The name given, or the first of it numbered that no view has yet.
    /// </summary>
    string ComputeAvailableName(string name)
    {
        // Names are compared ignoring case in the current culture. Example: with "New view" and
        // "new view 2" taken, "New view" tries "New view 2", finds it taken and returns "New view
        // 3".
        var names = viewManager.Views.Select(view => view.Name).ToHashSet(StringComparer.CurrentCultureIgnoreCase);
        var available = name;
        for (var number = 2; names.Contains(available); ++number)
            available = $"{name} {number}";
        return available;
    }

    /// <summary>
    /// A user view with a built-in scope gets the type's name, as in "New Person view"; every other
    /// kind gets "New view".
    /// </summary>
    string ComputeAvailableName(OneOf<UserViewKind, SelectionViewKind, TraitSubjectViewKind, ActiveAssignmentsViewKind> kind) =>
        ComputeAvailableName(kind.IsT0 && kind.AsT0.EntityScope is BuiltInEntityScope { BuiltInType: var builtInType } ? $"New {builtInType} view" : "New view");

    /// <summary>
    /// Copies the source view into this editor as a new view: its kind, a name not yet taken, its
    /// formulas, and its columns and parameters (all to be created).
    /// </summary>
    void PopulateFromSourceUnderGate(Guid sourceViewId, bool clean)
    {
        // A missing source leaves the editor as it is.
        if (TryGetView(sourceViewId) is not { } source)
            return;
        SetKindUnderGate(source.Kind, runInGate: false);
        // The fields are set directly, which skips the setters' ObserveChanges; the caller already
        // holds the gate.
        name = ComputeAvailableName(source.Name);
        isAlertingByDefault = source.IsAlertingByDefault;
        if (clean)
        {
            columns.Clear();
            parameters.Clear();
        }
        // The copy's parameters get ids of their own, and its formulas read them.
        var parameterIds = source.Parameters.Values.ToDictionary(parameter => parameter.Id, _ => Guid.NewGuid());
        // Copied parameters must be created at commit.
        foreach (var parameter in source.Parameters.Values)
            parameters.Add(new FolioViewEditorParameter(this, new ViewParameterDefinition(parameterIds[parameter.Id], parameter.Name, parameter.DataType, parameter.TraitId), BindingKind.CreationRequired));
        // Each copied column gets a new id, and its display formula is repointed to the new
        // parameter ids.
        foreach (var column in source.Columns.Values)
            columns.Add(new FolioViewEditorColumn(this, new ViewColumnDefinition(Guid.NewGuid(), column.Name, Repoint(column.Display, parameterIds)!), BindingKind.CreationRequired));
        predicate.Value = Repoint(source.Predicate, parameterIds);
        visibility.Value = Repoint(source.Visibility, parameterIds);
    }

    /// <summary>
    /// The formula reading the parameters of the new ids in place of those of the old.
    /// </summary>
    static IFormulaNode? Repoint(IFormulaNode? node, IReadOnlyDictionary<Guid, Guid> parameterIds) => node switch
    {
        FormulaFunctionCallNode { FormulaFunction: FormulaFunction.DateTimeParameter or FormulaFunction.GuidParameter or FormulaFunction.StringParameter, Parameters: [FormulaGuidNode { Guid: var id } guid] } call when parameterIds.TryGetValue(id, out var newId) => new FormulaFunctionCallNode(call.FormulaFunction, [new FormulaGuidNode(guid.BuiltInType, newId)]),
        FormulaFunctionCallNode call => new FormulaFunctionCallNode(call.FormulaFunction, [.. call.Parameters.Select(argument => Repoint(argument, parameterIds)!)]),
        FormulaFormulaNode formula => new FormulaFormulaNode(Repoint(formula.Value, parameterIds)!),
        _ => node
    };

    /// <summary>
    /// Takes the view as stored now; anything stored other than what was loaded is a conflict.
    /// </summary>
    void RefreshCurrentUnderGate()
    {
        // There is nothing to refresh for a view not yet stored.
        if (view is null)
            return;
        CurrentName = view.Name;
        CurrentIsAlertingByDefault = view.IsAlertingByDefault;
        predicate.SetCurrent(view.Predicate);
        visibility.SetCurrent(view.Visibility);
        // Only columns loaded from the store are matched. One that is no longer stored is marked
        // deleted elsewhere.
        foreach (var column in FolioColumns.Where(column => !column.IsCreated))
        {
            if (view.Columns.TryGetValue(column.Id, out var viewColumn))
            {
                column.CurrentName = viewColumn.Name;
                column.FolioFormula.SetCurrent(viewColumn.Display);
            }
            else
                column.IsDeletedElsewhere = true;
        }
        // Parameters are matched the same way as columns, but only by name.
        foreach (var parameter in FolioParameters.Where(parameter => !parameter.IsCreated))
        {
            if (view.Parameters.TryGetValue(parameter.Id, out var viewParameter))
                parameter.CurrentName = viewParameter.Name;
            else
                parameter.IsDeletedElsewhere = true;
        }
    }

    /// <summary>
    /// Checks every formula and works out whether the view, its columns and its parameters are
    /// changed, conflicted and valid.
    /// </summary>
    void UpdateUnderGate()
    {
        // The context is built once per pass from the undeleted parameters.
        var context = Context;
        // Each formula computes its own check and flags first, so the column and view flags below
        // read fresh values.
        foreach (var formula in Formulas)
            formula.Update(context);
        foreach (var column in FolioColumns)
        {
            column.IsChanged = column.IsCreated || column.IsDeleted || column.Name != column.BaselineName || column.FolioFormula.IsChanged;
            // A created column can conflict only by being deleted elsewhere. A loaded column also
            // conflicts when its stored name or formula differs from what was loaded.
            column.IsConflicted = column.IsDeletedElsewhere || !column.IsCreated && (column.CurrentName != column.BaselineName || column.FolioFormula.IsConflicted);
            // A deleted column is valid whatever it holds; otherwise it needs a non-blank name and
            // a valid formula.
            column.IsValid = column.IsDeleted || !string.IsNullOrWhiteSpace(column.Name) && column.FolioFormula.IsValid;
        }
        var formulas = Formulas.ToList();
        foreach (var parameter in FolioParameters)
        {
            parameter.IsChanged = parameter.IsCreated || parameter.IsDeleted || parameter.Name != parameter.BaselineName;
            parameter.IsConflicted = parameter.IsDeletedElsewhere || !parameter.IsCreated && parameter.CurrentName != parameter.BaselineName;
            parameter.IsValid = parameter.IsDeleted || !string.IsNullOrWhiteSpace(parameter.Name);
            // Lists the formulas that read this parameter, found by walking each formula tree with
            // Refers; formulas of deleted columns still count.
            parameter.References = [.. formulas.Where(formula => Refers(formula.Value, parameter.Id))];
        }
        // A new view always counts as renamed, so IsChanged holds for it from the start.
        IsNameChanged = Mode is ViewEditorMode.Creating || name != baselineName;
        // A name conflict is possible only for a stored view whose stored name has moved from the
        // loaded one.
        IsNameConflicted = Mode is ViewEditorMode.Modifying && currentName != baselineName;
        IsChanged = IsNameChanged || isAlertingByDefault != baselineIsAlertingByDefault || formulas.Any(formula => formula.IsChanged) || FolioColumns.Any(column => column.IsChanged) || FolioParameters.Any(parameter => parameter.IsChanged);
        // Only the predicate and visibility are checked here directly; conflicts in column
        // formulas reach the view through the columns' flags.
        IsConflicted = IsDeletedElsewhere || IsNameConflicted || predicate.IsConflicted || visibility.IsConflicted || FolioColumns.Any(column => column.IsConflicted) || FolioParameters.Any(parameter => parameter.IsConflicted);
        // A view deleted elsewhere is never valid. Otherwise validity needs a non-blank name, a
        // valid predicate and visibility, and every column and parameter valid.
        IsValid = !IsDeletedElsewhere && !string.IsNullOrWhiteSpace(name) && predicate.IsValid && visibility.IsValid && FolioColumns.All(column => column.IsValid) && FolioParameters.All(parameter => parameter.IsValid);
    }

    /// <summary>
    /// True when any call in the tree that reads a parameter has this id as its single argument.
    /// Example: Equal(display, StringParameter(p)) refers to p through the nested call.
    /// </summary>
    static bool Refers(IFormulaNode? node, Guid parameterId) => node switch
    {
        FormulaFunctionCallNode { FormulaFunction: FormulaFunction.DateTimeParameter or FormulaFunction.GuidParameter or FormulaFunction.StringParameter, Parameters: [FormulaGuidNode { Guid: var id }] } => id == parameterId,
        FormulaFunctionCallNode { Parameters: var arguments } => arguments.Any(argument => Refers(argument, parameterId)),
        FormulaFormulaNode { Value: var value } => Refers(value, parameterId),
        _ => false
    };

    /// <summary>
    /// The changes a commit sends: for a new view (created with its formulas and parameters), its
    /// columns; for a stored one, what changed.
    /// </summary>
    ViewChanges CreateChanges()
    {
        // Built under the gate, so every list comes from one consistent state.
        using (gate.EnterScope())
        {
            // When creating, the view already exists with its name, formulas and parameters. The
            // name, predicate, visibility and created-parameter slots are therefore left out,
            // while created columns and the alerting flag are always sent.
            var isCreating = Mode is ViewEditorMode.Creating;
            return new(ViewId,
                null,
                !isCreating && name != baselineName ? name : null,
                !isCreating && predicate.IsChanged, predicate.Value,
                !isCreating && visibility.IsChanged, visibility.Value,
                [.. FolioParameters.Where(parameter => !isCreating && parameter.IsCreated && !parameter.IsDeleted).Select(parameter => new ViewParameterDefinition(parameter.Id, parameter.Name, parameter.DataType, parameter.TraitId))],
                FolioParameters.Where(parameter => !parameter.IsCreated && !parameter.IsDeleted && parameter.Name != parameter.BaselineName).ToDictionary(parameter => parameter.Id, parameter => parameter.Name),
                [.. FolioParameters.Where(parameter => !parameter.IsCreated && parameter.IsDeleted).Select(parameter => parameter.Id)],
                [.. FolioColumns.Where(column => column.IsCreated && !column.IsDeleted).Select(column => new ViewColumnDefinition(column.Id, column.Name, column.FolioFormula.Value!))],
                [.. FolioColumns.Where(column => !column.IsCreated && !column.IsDeleted && column.IsChanged).Select(column => new ViewColumnDefinition(column.Id, column.Name, column.FolioFormula.Value!))],
                [.. FolioColumns.Where(column => !column.IsCreated && column.IsDeleted).Select(column => column.Id)],
                isCreating || isAlertingByDefault != baselineIsAlertingByDefault ? isAlertingByDefault : null);
        }
    }

    /// <summary>
    /// A view to modify that disappears from the manager's collection is marked deleted elsewhere;
    /// the check waits until a stored view was loaded.
    /// </summary>
    void HandleViewManagerChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        using (gate.EnterScope())
        {
            if (Mode is ViewEditorMode.Modifying && view is not null && TryGetView(ViewId) is null)
                IsDeletedElsewhere = true;
            UpdateUnderGate();
        }
    }

    /// <summary>
    /// Any change to the stored view triggers a full refresh and status pass.
    /// </summary>
    void HandleViewPropertyChanged(object? sender, PropertyChangedEventArgs e) => ObserveChanges();

    void HandleViewParameterPropertyChanged(object? sender, PropertyChangedEventArgs e) => ObserveChanges();

    void HandleViewColumnPropertyChanged(Guid columnId) => ObserveChanges();

    /// <summary>
    /// Works out the status of the editor again against the view as stored now.
    /// </summary>
    internal void ObserveChanges()
    {
        // The common entry point for edits and store notifications. Calls that arrive after
        // disposal are ignored.
        using (gate.EnterScope())
        {
            if (IsDisposed)
                return;
            RefreshCurrentUnderGate();
            UpdateUnderGate();
        }
    }

    /// <summary>
    /// Recomputes status under the lock passed in.
    /// </summary>
    internal void ObserveColumnsStatus(Lock statusGate)
    {
        using (statusGate.EnterScope())
            UpdateUnderGate();
    }

    internal void ObserveFormulaStatus(Lock statusGate) => ObserveColumnsStatus(statusGate);

    internal void ObserveParametersStatus(Lock statusGate) => ObserveColumnsStatus(statusGate);

    /// <summary>
    /// Renames the column, then refreshes against the store and recomputes status; it completes
    /// synchronously.
    /// </summary>
    internal ValueTask SetColumnNameAsync(FolioViewEditorColumn column, string value)
    {
        column.SetName(value);
        ObserveChanges();
        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// A formula set by hand stops tracking its pattern application, so commit does not overwrite
    /// it.
    /// </summary>
    internal ValueTask SetFormulaValueAsync(FolioViewEditorFormula formula, IFormulaNode? value)
    {
        formula.SetPendingValue(value);
        ForgetIssuedApplications(formula);
        ObserveChanges();
        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// A formula set by hand no longer takes the formula of the pattern application its column was
    /// created from.
    /// </summary>
    void ForgetIssuedApplications(FolioViewEditorFormula formula)
    {
        // Keys are gathered into a list before removal, so the table is not changed while it is
        // enumerated.
        foreach (var application in issuedApplications.Where(kvp => kvp.Value.Formula == formula).Select(kvp => kvp.Key).ToList())
            issuedApplications.Remove(application);
    }

    internal ValueTask SetViewParameterNameAsync(FolioViewEditorParameter parameter, string value)
    {
        parameter.SetName(value);
        ObserveChanges();
        return ValueTask.CompletedTask;
    }

    internal FormulaCheck CheckFormula(IFormulaNode formula, IFormulaCheckingContext context) => formulaChecker.Check(formula, context);

    /// <summary>
    /// Builders get the types of the undeleted parameters and an optional root type.
    /// </summary>
    internal IFormulaBuilder StartBuilding(IFormulaNode? formula, bool isRequired, Type? rootType) =>
        lifetimeScope.Resolve<Func<FormulaBuilderOptions, IFormulaBuilder>>()(new() { Context = Context, Formula = formula, IsRequired = isRequired, Parameters = ParameterDataTypes, RootType = rootType });

    internal IFormulaText StartTyping(IFormulaTextNames names, bool isRequired, Type? rootType) =>
        lifetimeScope.Resolve<Func<FormulaTextOptions, IFormulaText>>()(new() { Context = Context, IsRequired = isRequired, Names = names, Parameters = ParameterDataTypes, RootType = rootType });

    /// <summary>
    /// A null formula is never recognized.
    /// </summary>
    internal IFormulaPatternApplication? Recognize(IFormulaNode? formula) =>
        formula is null ? null : formulaPatterns.TryRecognize(formula, RequireResolvedKind(), Context, ParameterDataTypes);

    /// <inheritdoc/>
    public IViewEditorColumn CreateColumn(string name, IFormulaNode display)
    {
        // A new column gets a fresh id and must be created at commit.
        var column = new FolioViewEditorColumn(this, new ViewColumnDefinition(Guid.NewGuid(), name, display), BindingKind.CreationRequired);
        columns.Add(column);
        ObserveChanges();
        return column;
    }

    /// <inheritdoc/>
    public IViewEditorColumn CreateColumn(IFormulaPatternApplication application)
    {
        // The parameters the application creates are added before the column, so its formula can
        // already refer to them when it is first checked.
        foreach (var parameter in application.CreatedParameters)
            parameters.Add(new FolioViewEditorParameter(this, parameter, BindingKind.CreationRequired));
        var column = (FolioViewEditorColumn)CreateColumn(application.Name ?? application.Pattern.Name, application.Formula!);
        // Tracks the column's formula, so commit takes the application's formula as it stands
        // then.
        issuedApplications.AddOrUpdate(application, new IssuedApplication(column.FolioFormula, column.Name));
        return column;
    }

    /// <inheritdoc/>
    public IViewEditorParameter CreateParameter(string name, DataType dataType, Guid? traitId)
    {
        var parameter = new FolioViewEditorParameter(this, new ViewParameterDefinition(Guid.NewGuid(), name, dataType, traitId), BindingKind.CreationRequired);
        parameters.Add(parameter);
        ObserveChanges();
        return parameter;
    }

    /// <inheritdoc/>
    public IViewEditorParameter LetViewersChooseEntity(IEntityScope scope) => scope switch
    {
        BuiltInEntityScope { BuiltInType: var builtInType } => CreateParameter(builtInType.ToString(), builtInType switch
        {
            BuiltInType.Person => DataType.Person,
            BuiltInType.WorkItem => DataType.WorkItem,
            BuiltInType.Assignment => DataType.Assignment,
            BuiltInType.TimeSlice => DataType.TimeSlice,
            BuiltInType.Trait => DataType.Trait,
            _ => DataType.ListValue
        }, null),
        TraitEntityScope { TraitId: var traitId } => CreateParameter("Choice", DataType.ListValue, traitId),
        _ => throw new ArgumentOutOfRangeException(nameof(scope))
    };

    /// <inheritdoc/>
    public void ResetName() => Name = Mode is ViewEditorMode.Modifying ? baselineName : ComputeAvailableName(kind);

    /// <inheritdoc/>
    public IFormulaPatternApplication StartApplyingColumnPattern(FormulaPattern pattern)
    {
        // Patterns apply to the view's row type, with the undeleted parameters available.
        return formulaPatterns.StartApplying(pattern, Context, ParameterDataTypes, subject: RequireResolvedKind());
    }

    /// <inheritdoc/>
    public IFormulaPatternDraft StartDraftingColumnPattern(IViewEditorColumn column) =>
        formulaPatterns.StartDrafting(column.Display.Value, column.Name ?? string.Empty, RequireResolvedKind(), Context, FolioParameters.ToDictionary(parameter => parameter.Id, parameter => parameter.Name));

    /// <summary>
    /// The condition a column's example value gives for the filter, with the parameters it lets
    /// viewers choose created; the predicate then also requires it.
    /// </summary>
    internal IReadOnlyList<IViewEditorParameter> AddExampleFilter(FolioViewEditorColumn column, IViewEntryValue example, ViewEditorExampleFilter filter)
    {
        // Builds a condition on the column's display formula from an example value, then adds it
        // to the predicate. An entity example is compared by its id.
        var display = column.FolioFormula.Value!;
        var value = example is ViewEntryEntityValue entity ? entity.Id : example.AsObject;
        var created = new List<IViewEditorParameter>();
        IFormulaNode call(FormulaFunction function, params IFormulaNode[] arguments) => new FormulaFunctionCallNode(function, arguments);
        // Creates a parameter whose type follows the example: a date gives a date-time parameter,
        // an id an id parameter, anything else single-line text. Each created parameter is
        // returned to the caller.
        IFormulaNode parameterOf(string parameterName)
        {
            var (dataType, function) = value switch
            {
                DateTimeOffset => (DataType.DateTime, FormulaFunction.DateTimeParameter),
                Guid => (DataType.Id, FormulaFunction.GuidParameter),
                _ => (DataType.SingleLineText, FormulaFunction.StringParameter)
            };
            var parameter = CreateParameter(parameterName, dataType, null);
            created.Add(parameter);
            return call(function, new FormulaGuidNode(null, parameter.Id));
        }
        // Only the four filters that compare with the example use the literal; the two choice
        // filters use parameters instead.
        var literal = LiteralOf(value);
        // "At least" is written as not less than and "at most" as not greater than. The fallback
        // case is the range choice. Example: a date column named Due gets parameters "Due from"
        // and "Due to" and requires the value to lie between them.
        var condition = filter switch
        {
            ViewEditorExampleFilter.Like => call(FormulaFunction.Equal, display, literal!),
            ViewEditorExampleFilter.Unlike => call(FormulaFunction.Not, call(FormulaFunction.Equal, display, literal!)),
            ViewEditorExampleFilter.AtLeast => call(FormulaFunction.Not, call(FormulaFunction.LessThan, display, literal!)),
            ViewEditorExampleFilter.AtMost => call(FormulaFunction.Not, call(FormulaFunction.GreaterThan, display, literal!)),
            ViewEditorExampleFilter.LetViewersChoose => call(FormulaFunction.Equal, display, parameterOf(column.Name)),
            _ => call(FormulaFunction.And, call(FormulaFunction.Not, call(FormulaFunction.LessThan, display, parameterOf($"{column.Name} from"))), call(FormulaFunction.Not, call(FormulaFunction.GreaterThan, display, parameterOf($"{column.Name} to"))))
        };
        // An empty or constant-true predicate is replaced by the condition; any other predicate is
        // combined with it using And, so repeated filters accumulate.
        predicate.Value = predicate.Value is null or FormulaBooleanNode { Value: true } ? condition : call(FormulaFunction.And, predicate.Value, condition);
        return created;
    }

    /// <summary>
    /// The filters a column's example value can give: equal or not for any value, at least and at
    /// most for ordered ones, and a choice left to viewers for text, ids and dates (and a range of
    /// dates).
    /// </summary>
    internal static IReadOnlyList<ViewEditorExampleFilter> GetExampleFilters(IViewEntryValue example)
    {
        // Example: a long gives Like, Unlike, AtLeast and AtMost; a DateTimeOffset gives all six
        // filters; a bool gives only Like and Unlike.
        var value = example is ViewEntryEntityValue entity ? entity.Id : example.AsObject;
        // A value with no literal form gets no filters.
        if (LiteralOf(value) is null)
            return [];
        List<ViewEditorExampleFilter> filters = [ViewEditorExampleFilter.Like, ViewEditorExampleFilter.Unlike];
        if (value is long or double or decimal or DateTimeOffset or TimeSpan)
            filters.AddRange([ViewEditorExampleFilter.AtLeast, ViewEditorExampleFilter.AtMost]);
        if (value is string or Guid or DateTimeOffset)
            filters.Add(ViewEditorExampleFilter.LetViewersChoose);
        if (value is DateTimeOffset)
            filters.Add(ViewEditorExampleFilter.LetViewersChooseRange);
        return filters;
    }

    /// <summary>
    /// Maps each supported runtime type to its literal node; any other type gives null.
    /// </summary>
    static IFormulaNode? LiteralOf(object? value) => value switch
    {
        string text => new FormulaStringNode(text),
        long number => new FormulaLongNode(number),
        double number => new FormulaDoubleNode(number),
        decimal number => new FormulaDecimalNode(number),
        DateTimeOffset dateTime => new FormulaDateTimeNode(dateTime),
        TimeSpan timeSpan => new FormulaTimeSpanNode(timeSpan),
        bool boolean => new FormulaBooleanNode(boolean),
        Guid id => new FormulaGuidNode(null, id),
        _ => null
    };

    /// <summary>
    /// Removes the collection, view and parameter handlers attached at initialization.
    /// </summary>
    protected override bool Dispose(bool disposing)
    {
        if (disposing)
        {
            ((INotifyCollectionChanged)viewManager.Views).CollectionChanged -= HandleViewManagerChanged;
            if (view is not null)
                view.PropertyChanged -= HandleViewPropertyChanged;
            foreach (var parameter in FolioParameters)
                if (parameter.ViewParameter is INotifyPropertyChanged notifyParameter)
                    notifyParameter.PropertyChanged -= HandleViewParameterPropertyChanged;
        }
        return true;
    }
}
