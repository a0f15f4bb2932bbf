using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Epiforge.Extensions.Components;

namespace Tachyon.Services.Folios.Editors;

/// <summary>
/// A one-editor view editor. An <see cref="IViewEditor"/> for a <see cref="IWorkingFolio"/>, providing member-level
/// staleness detection: the editor remembers, per editable member, the value it was loaded from, and at
/// <see cref="CommitAsync"/> any member whose value has changed since load is evaluated against the live folio — a
/// difference that is compatible is taken over, a conflicting one is surfaced.
/// </summary>
public partial class FolioViewEditor : SyncDisposable, IViewEditor
{
    private bool baselineIsAlertingByDefault;
    private string? baselineName;
    private readonly ObservableCollection<IViewEditorColumn> columns = [];
    private bool? currentIsAlertingByDefault;
    private string? currentName;
    /// <summary>
    /// Set only in Duplicate mode, where initialization dereferences it without checking.
    /// </summary>
    readonly Guid? duplicateViewId;
    private readonly IDynamoCore dynamoCore;
    private readonly IFormulaChecker formulaChecker;
    private readonly IFormulaPatterns formulaPatterns;
    private readonly Lock gate = new();
    private bool isAlertingByDefault;
    private bool isChanged;
    private bool isCommitted;
    private bool isCommitting;
    private bool isConflicted;
    private bool isDeletedElsewhere;
    private bool isNameChanged;
    private bool isNameConflicted;
    private bool isValid;
    /// <summary>
    /// Weakly keyed for the same reason as in the timing formulas editor: dropped applications are
    /// not materialized.
    /// </summary>
    private readonly ConditionalWeakTable<IFormulaPatternApplication, IssuedApplication> issuedApplications = [];
    private readonly ILifetimeScope lifetimeScope;
    private string? name;
    private readonly ObservableCollection<IViewEditorParameter> parameters = [];
    private readonly FolioViewEditorFormula predicate;
    private readonly IRuntimeFormulaTranscoder runtimeFormulaTranscoder;
    /// <summary>
    /// Tracked so the handlers attached to live columns and parameters can later be found and
    /// detached.
    /// </summary>
    private readonly HashSet<INotifyPropertyChanged> subscribedViewColumns = [];
    private readonly HashSet<IViewParameter> subscribedViewParameters = [];
    OneOf<UserViewKind, SelectionViewKind, TraitSubjectViewKind, ActiveAssignmentsViewKind> kind;
    IFolioView? view;
    private readonly IViewManager viewManager;
    private readonly FolioViewEditorFormula visibility;

    IEnumerable<FolioViewEditorColumn> FolioColumns => columns.OfType<FolioViewEditorColumn>();

    IEnumerable<FolioViewEditorParameter> FolioParameters => parameters.OfType<FolioViewEditorParameter>();

    /// <summary>
    /// The predicate and visibility always come first, followed by one formula per folio column.
    /// </summary>
    IEnumerable<FolioViewEditorFormula> Formulas => [predicate, visibility, .. Columns.OfType<FolioViewEditorColumn>().Select(column => column.FolioFormula)];

    /// <inheritdoc/>
    public IReadOnlyList<FormulaPattern> ColumnPatterns => formulaPatterns.GetForScope(RequireResolvedKind().Scope).ToArray();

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
    public bool IsAlertingByDefault { get => isAlertingByDefault; set => SetBackedProperty(ref isAlertingByDefault, in value); }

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
    public string? Name { get => name; set => SetBackedProperty(ref name, in value); }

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
            // An invalid editor refuses to commit and reports failure without changing any state.
            if (!isValid)
                return false;
            // Set under the gate so an initialization still in progress stops instead of
            // overwriting the values being committed.
            isCommitting = true;
            var materialized = issuedApplications.Select(kvp => (kvp.Value, kvp.Key.Materialize())).ToList();
            foreach (var (issuedApplication, materializedValue) in materialized)
                issuedApplication.Formula.Value = materializedValue;
        }
        return false;
    }

    async Task InitializeAsync()
    {
        if (Mode is ViewEditorMode.Duplicate)
            await InitializeDuplicateAsync(duplicateViewId!.Value).ConfigureAwait(false);
        using (gate.EnterScope())
        {
            // A commit that began while the duplicate source was loading wins; initialization then
            // leaves the state alone.
            if (isCommitted || isCommitting)
                return;
            // Create mode has no stored view yet, so only the other modes can discover that the
            // view was deleted elsewhere.
            if (Mode is not ViewEditorMode.Create && viewManager.TryGetUnauthorizedView(ViewId) is null)
            {
                IsDeletedElsewhere = true;
                UpdateUnderGate();
                return;
            }
            var freshView = viewManager.TryGetFolioView(ViewId, out var v) ? v : null;
            // A view that exists but is not available as a folio view leaves the editor empty,
            // though still updated.
            if (freshView is null)
            {
                UpdateUnderGate();
                return;
            }
            view = freshView;
            // The kind is set before columns are built because the column patterns depend on its
            // scope.
            SetKindUnderGate(view.Kind, runInGate: false);
            foreach (var freshColumn in view.Definition.Columns.Select(columnDefinition => new FolioViewEditorColumn(this, columnDefinition.Id, columnDefinition.Definition, columnDefinition.IsAlertingByDefault)))
            {
                // A column's baseline is its own freshly built value, so a newly loaded column
                // begins unchanged.
                freshColumn.FolioFormula.InitializeBaseline(freshColumn.FolioFormula.CurrentValue!, freshColumn.FolioFormula.RuntimeValue);
                columns.Add(freshColumn);
            }
            // Only folio parameters can be edited here; user view parameters are dropped.
            foreach (var freshParameter in view.Parameters.Select(definition
                => definition.Kind.Match(
                    (FolioParameter folioParameter) => new FolioViewEditorParameter(this, folioParameter.Id, folioParameter.Type, null, folioParameter.Name),
                    (UserViewParameter _) => (FolioViewEditorParameter?)null)).ExceptNull())
                parameters.Add(freshParameter);
            switch (Mode)
            {
                case ViewEditorMode.Edit:
                    predicate.InitializeBaseline(view.Definition.Predicate, runtimeFormulaTranscoder.Materialize(view.Definition.Predicate));
                    visibility.InitializeBaseline(view.Definition.Visibility, runtimeFormulaTranscoder.Materialize(view.Definition.Visibility));
                    baselineName = currentName = view.Name;
                    CurrentIsAlertingByDefault = baselineIsAlertingByDefault = isAlertingByDefault = view.IsAlertingByDefault;
                    break;
                case ViewEditorMode.Duplicate:
                    // Duplicate mode's baseline was already filled from the source view before the
                    // gate was taken.
                    break;
                default:
                    predicate.InitializeBaseline(ResultNode.True, predicate.RuntimeValue);
                    visibility.InitializeBaseline(ResultNode.True, visibility.RuntimeValue);
                    // A new view gets a name not yet taken for its kind instead of copying the
                    // source's name.
                    CurrentName = ComputeAvailableName(view.Kind);
                    break;
            }
            viewManager.Changed += HandleViewManagerChanged;
            viewManager.ParametersChanged += HandleViewManagerParametersChanged;
            foreach (var formula in from column in Columns.OfType<FolioViewEditorColumn>() select column.FolioFormula)
                _ = formula.Changed.Subscribe(HandleFormulaChanged);
            foreach (var parameter in FolioParameters)
            {
                _ = parameter.Changed.Subscribe(HandleParameterChanged);
                if (parameter.ViewParameter is INotifyPropertyChanged notifyParameter)
                {
                    subscribedViewParameters.Add(parameter.ViewParameter);
                    notifyParameter.PropertyChanged += HandleViewParameterPropertyChanged;
                }
            }
            foreach (var subscription in from column in FolioColumns
                                         where column.Definition is INotifyPropertyChanged
                                         let notifyDefinition = (INotifyPropertyChanged)column.Definition
                                         select (notifyDefinition, id: column.Id))
            {
                _ = subscribedViewColumns.Add(subscription.notifyDefinition);
                // Captures the column id instead of the column, so the handler finds the column by
                // id when the event fires.
                subscription.notifyDefinition.PropertyChanged += (_, _) => HandleViewColumnPropertyChanged(subscription.id);
            }
            // With no known alerting default, as in Create mode where none was read, the editor
            // starts with alerting off.
            IsAlertingByDefault = CurrentIsAlertingByDefault ?? false;
            if (Mode is ViewEditorMode.Create)
            {
                IsChanged = false;
                foreach (var column in Columns.OfType<FolioViewEditorColumn>())
                {
                    column.FolioFormula.IsChanged = false;
                    // A new view's columns start from a formula that is always true, and that
                    // value counts as unchanged.
                    column.FolioFormula.Value = ResultNode.True;
                }
                // In Create mode a formula counts as changed only when it differs from the
                // always-true starting value.
                predicate.IsChanged = predicate.CurrentValue is not ResultNode(true);
                visibility.IsChanged = visibility.CurrentValue is not ResultNode(true);
            }
            else
                RefreshCurrentUnderGate();
            UpdateUnderGate();
        }
    }

    Task InitializeDuplicateAsync(Guid sourceViewId)
    {
        // The source view is read under the same gate so a concurrent commit cannot see it half
        // copied.
        using (gate.EnterScope())
            PopulateFromSourceUnderGate(sourceViewId, clean: true);
        return Task.CompletedTask;
    }

    sealed record IssuedApplication(FolioViewEditorFormula Formula, string InitialName);
}
