/*
 * Edits the status manager's statuses as a list of FolioStatusesEditorStatus wrappers.
 * Initialization copies each stored status, then observes the manager so each later stored version
 * reaches its wrapper's SetCurrent for conflict tracking. Statuses and their formula values call
 * back here: Update rolls their flags into IsChanged, IsConflicted and IsValid, and Materialize
 * checks formulas against a context read from the core. CommitAsync sorts the wrappers into
 * created, changed and deleted lists and passes them to the manager in one call.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Autofac;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;
using Tachyon.Services.Statuses;

namespace Tachyon.Services.Folios.Editors;

/// <summary>Folio-backed <see cref="IStatusesEditor"/>.</summary>
public partial class FolioStatusesEditor : SyncDisposable, IStatusesEditor
{
    readonly IDynamoCore dynamoCore;

    readonly IFormulaChecker formulaChecker;

    readonly IFormulaPatterns formulaPatterns;

    readonly Lock gate = new();

    bool isChanged;

    bool isCommitted;

    bool isCommitting;

    bool isConflicted;

    /// <summary>
    /// Set when disposal starts so late status notifications are ignored.
    /// </summary>
    bool isDisposing;

    /// <summary>
    /// Update and HandleStatuses do nothing until the initial load has finished, including the
    /// Update calls made by the loaded statuses' constructors.
    /// </summary>
    bool isInitialized;

    bool isValid;

    /// <summary>
    /// Maps a pattern application to the status created from it and that status's name at the time;
    /// entries do not keep the application alive.
    /// </summary>
    readonly ConditionalWeakTable<IFormulaPatternApplication, IssuedApplication> issuedApplications = [];

    readonly ILifetimeScope lifetimeScope;

    readonly IRuntimeFormulaTranscoder runtimeFormulaTranscoder;

    readonly ObservableCollection<IStatusesEditorStatus> statuses;

    IDisposable? statusesObservation;

    readonly IStatusManager statusManager;

    /// <inheritdoc />
    public bool IsChanged { get => isChanged; private set => SetProperty(ref isChanged, value); }

    /// <inheritdoc />
    public bool IsCommitted { get => isCommitted; private set => SetProperty(ref isCommitted, value); }

    /// <inheritdoc />
    public bool IsConflicted { get => isConflicted; private set => SetProperty(ref isConflicted, value); }

    /// <inheritdoc />
    public bool IsValid { get => isValid; private set => SetProperty(ref isValid, value); }

    /// <inheritdoc />
    public IReadOnlyList<FormulaPattern> Patterns { get; }

    /// <summary>
    /// Every item is a FolioStatusesEditorStatus, since only this class adds statuses.
    /// </summary>
    IEnumerable<FolioStatusesEditorStatus> FolioStatuses => Statuses.Cast<FolioStatusesEditorStatus>();

    /// <inheritdoc />
    public Task Initialization { get; }

    /// <inheritdoc />
    public ReadOnlyObservableCollection<IStatusesEditorStatus> Statuses { get; }

    /// <summary>
    /// What CreateStatus recorded for an application.
    /// </summary>
    sealed record IssuedApplication
    {
        /// <summary>The status the application was issued for</summary>
        public FolioStatusesEditorStatus Status
        {
            get;
            init;
        }

        /// <summary>The status's name when the application was issued</summary>
        public string? InitialName
        {
            get;
            init;
        }
    }

    /// <summary>
    /// Edits the statuses of the options' status manager, committing them through its apply.
    /// </summary>
    public FolioStatusesEditor(StatusesEditorOptions options, IDynamoCore dynamoCore, IFormulaChecker formulaChecker, IFormulaPatterns formulaPatterns, ILifetimeScope lifetimeScope, IRuntimeFormulaTranscoder runtimeFormulaTranscoder)
    {
        statusManager = options.StatusManager;
        this.dynamoCore = dynamoCore;
        this.formulaChecker = formulaChecker;
        this.formulaPatterns = formulaPatterns;
        this.lifetimeScope = lifetimeScope;
        this.runtimeFormulaTranscoder = runtimeFormulaTranscoder;
        statuses = [];
        Statuses = new(statuses);
        // Patterns offered are those for person-subject formulas.
        Patterns = formulaPatterns.GetPatterns(BuiltInType.Person);
        Initialization = InitializeAsync();
    }

    async Task InitializeAsync()
    {
        // The manager must finish its own initialization before its statuses are read.
        await statusManager.Initialization.ConfigureAwait(false);
        // Loaded statuses are not created here, so their current values start equal to their
        // baselines.
        foreach (var status in statusManager.Statuses.ToList())
            statuses.Add(new FolioStatusesEditorStatus(this, status.Id, status.Name, status.Formula, status.Visibility, status.IsAlertingByDefault, false));
        // Observation starts only after the statuses are loaded.
        statusesObservation = await statusManager.ObserveStatusesAsync(HandleStatuses).ConfigureAwait(false);
        // Set last, so the first roll-up sees every loaded status.
        isInitialized = true;
        Update();
    }

    void HandleStatuses(IReadOnlyList<Tachyon.Services.Statuses.IStatus> stored)
    {
        // Ignored until initialized and once disposing has begun.
        if (!isInitialized || isDisposing)
            return;
        // Each wrapper gets the stored status with its id, or null when that status is gone;
        // stored statuses not in the list are not added.
        foreach (var status in FolioStatuses.ToList())
            status.SetCurrent(stored.FirstOrDefault(storedStatus => storedStatus.Id == status.Id));
    }

    /// <summary>
    /// Rolls up the statuses: changed or conflicted if any status is; valid only if all are, so an
    /// empty list is valid.
    /// </summary>
    internal void Update()
    {
        if (!isInitialized)
            return;
        var folioStatuses = FolioStatuses.ToList();
        IsChanged = folioStatuses.Any(status => status.IsChanged);
        IsConflicted = folioStatuses.Any(status => status.IsConflicted);
        IsValid = folioStatuses.All(status => status.IsValid);
    }

    /// <summary>
    /// Told of every assignment of a formula value.
    /// </summary>
    internal void UpdateStatusesOf(FolioStatusesEditorValue value)
    {
        // Refreshes every status whose formula or visibility is the value that was assigned.
        foreach (var status in FolioStatuses.Where(status => status.FolioFormula == value || status.FolioVisibility == value).ToList())
            status.Update();
    }

    /// <summary>
    /// A fresh checking context is read from the core on each use.
    /// </summary>
    IFormulaCheckingContext Context => dynamoCore.Read(() => dynamoCore.CheckingContextOf());

    /// <summary>
    /// Checks a formula value, and gives its runtime form when it is valid.
    /// </summary>
    internal IRuntimeFormulaNode? Materialize(FolioStatusesEditorValue value, IFormulaNode? formula)
    {
        // A missing formula is valid only when not required; a status's visibility is optional,
        // while its formula is required.
        if (formula is null)
        {
            value.IsValid = !value.IsRequired;
            return null;
        }
        // The check result is kept on the value, and a runtime form is produced only for a valid
        // formula.
        value.Check = formulaChecker.Check(formula, Context);
        value.IsValid = value.Check.IsValid;
        return value.IsValid ? runtimeFormulaTranscoder.Materialize(formula) : null;
    }

    internal IFormulaBuilder StartBuilding(IFormulaNode? formula, bool isRequired) =>
        lifetimeScope.Resolve<Func<FormulaBuilderOptions, IFormulaBuilder>>()(new() { Context = Context, Formula = formula, IsRequired = isRequired, Parameters = new Dictionary<Guid, DataType>() });

    internal IFormulaText StartTyping(IFormulaTextNames names, bool isRequired) =>
        lifetimeScope.Resolve<Func<FormulaTextOptions, IFormulaText>>()(new() { Context = Context, IsRequired = isRequired, Names = names, Parameters = new Dictionary<Guid, DataType>() });

    /// <summary>
    /// Person-subject formulas are recognized with no parameters.
    /// </summary>
    internal IFormulaPatternApplication? Recognize(FolioStatusesEditorStatus status) =>
        formulaPatterns.TryRecognize(status.Formula.Value, BuiltInType.Person, Context, new Dictionary<Guid, DataType>());

    /// <inheritdoc />
    public IStatusesEditorStatus CreateStatus(string name, IFormulaNode formula)
    {
        // A new status gets a fresh id, no visibility and no default alerting, and is marked
        // created.
        var status = new FolioStatusesEditorStatus(this, Guid.NewGuid(), name, formula, null, false, true);
        statuses.Add(status);
        Update();
        return status;
    }

    /// <inheritdoc />
    public IStatusesEditorStatus CreateStatus(IFormulaPatternApplication application)
    {
        // Named by the application if it has a name, otherwise by its pattern.
        var status = (FolioStatusesEditorStatus)CreateStatus(application.Name ?? application.Pattern.Name, application.Formula!);
        // AddOrUpdate replaces any earlier record for the same application.
        issuedApplications.AddOrUpdate(application, new IssuedApplication { Status = status, InitialName = status.Name });
        return status;
    }

    /// <inheritdoc />
    public IFormulaPatternApplication StartApplyingPattern(FormulaPattern pattern) =>
        formulaPatterns.StartApplying(pattern, Context, new Dictionary<Guid, DataType>(), subject: BuiltInType.Person);

    /// <inheritdoc />
    public IFormulaPatternDraft StartDraftingPattern(IStatusesEditorStatus status) =>
        formulaPatterns.StartDrafting(status.Formula.Value, status.Name, BuiltInType.Person, Context, new Dictionary<Guid, string>());

    /// <inheritdoc />
    public async Task<bool> CommitAsync()
    {
        // Waits for initialization; the gate lets the commit run at most once at a time and never
        // again after success.
        await Initialization.ConfigureAwait(false);
        using (gate.EnterScope())
        {
            if (isCommitting || isCommitted)
                throw new InvalidOperationException("The statuses have already been committed.");
            isCommitting = true;
        }
        try
        {
            var folioStatuses = FolioStatuses.ToList();
            // Created and not deleted become creations; stored, changed and not deleted become
            // updates; stored and deleted become deletions. A status created and then deleted here
            // is sent nowhere.
            var changes = new StatusChanges(
                [.. folioStatuses.Where(status => status.IsCreated && !status.IsDeleted).Select(status => status.ToDefinition())],
                [.. folioStatuses.Where(status => !status.IsCreated && !status.IsDeleted && status.IsChanged).Select(status => status.ToDefinition())],
                [.. folioStatuses.Where(status => !status.IsCreated && status.IsDeleted).Select(status => status.Id)]);
            var applied = await statusManager.ApplyStatusChangesAsync(changes).ConfigureAwait(false);
            // A false result leaves IsCommitted false, so the commit can be tried again.
            IsCommitted = applied;
            return applied;
        }
        finally
        {
            using (gate.EnterScope())
                isCommitting = false;
        }
    }

    protected override bool Dispose(bool disposing)
    {
        if (disposing)
        {
            // Set before the observation is disposed, so a late callback returns without touching
            // statuses.
            isDisposing = true;
            statusesObservation?.Dispose();
            foreach (var status in FolioStatuses.ToList())
                status.Dispose();
        }
        return true;
    }
}
