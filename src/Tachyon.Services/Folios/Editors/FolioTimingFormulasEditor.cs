/*
 * Keeps an editable copy of the stored timing formulas and of the default formula for each kind,
 * and turns the edits into one change set at commit. Initialization loads a snapshot from the
 * timing formula manager into rows and takes its defaults as the baseline. It then subscribes to
 * the manager's Changed event, so store changes arrive through RefreshCurrentUnderGate followed by
 * UpdateUnderGate. Row edits call back into Update or MakeDefault. All of these run under one lock
 * and recompute the changed, conflicted and valid flags of every row and of the editor.
 * CommitAsync builds created, modified and deleted lists plus the pending defaults and hands them
 * to the supplied apply delegate.
 */
using System.Collections.Frozen;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Autofac;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios.Editors;

/// <summary>
/// A <see cref="ITimingFormulasEditor"/> for a <see cref="IWorkingFolio"/>, providing commit-time staleness detection
/// at the row level.
/// </summary>
public partial class FolioTimingFormulasEditor : SyncDisposable, ITimingFormulasEditor
{
    /// <summary>
    /// Receives the change set at commit. A true result marks the editor committed and empties the
    /// issued pattern applications. A false result leaves the rows and flags as they were.
    /// </summary>
    private readonly Func<TimingFormulaChanges, Task<bool>> applyChangesAsync;
    /// <summary>
    /// The defaults as loaded. They are compared with pendingDefaults to flag a row whose default
    /// status moved, and with currentDefaults to flag a conflict.
    /// </summary>
    private IReadOnlyDictionary<TimingFormulaKind, Guid>? baselineDefaults;
    /// <summary>
    /// The defaults as stored now, replaced on every store change; any difference from
    /// baselineDefaults makes the whole editor conflicted.
    /// </summary>
    private IReadOnlyDictionary<TimingFormulaKind, Guid>? currentDefaults;
    private readonly IDynamoCore dynamoCore;
    private readonly IFormulaChecker formulaChecker;
    private readonly IFormulaPatterns formulaPatterns;
    /// <summary>
    /// Backing list behind the read-only Formulas. This class only ever adds to it, on load and in
    /// CreateFormula; a deleted row stays in the list with IsDeleted set, so Reset can undo it and
    /// commit can send its id.
    /// </summary>
    private readonly ObservableCollection<ITimingFormulasEditorFormula> formulas = [];
    /// <summary>
    /// Serializes initialization, store-change handling, row updates, MakeDefault and the commit
    /// snapshot, so no status pass interleaves with another or with the building of a change set.
    /// </summary>
    private readonly Lock gate = new();
    private bool isChanged;
    private bool isCommitted;
    private bool isCommitting;
    private bool isConflicted;
    private bool isSubscribed;
    private bool isValid;
    /// <summary>
    /// Pattern applications that created rows, keyed weakly on the application. At commit each
    /// application's formula as it stands then is copied into its row, so the committed value
    /// follows the application rather than the value taken at creation.
    /// </summary>
    private readonly ConditionalWeakTable<IFormulaPatternApplication, IssuedApplication> issuedApplications = [];
    private readonly ILifetimeScope lifetimeScope;
    /// <summary>
    /// The defaults as they will be committed. They are seeded from the loaded defaults and
    /// overwritten for one kind by each MakeDefault call, so they hold at most one formula id per
    /// kind.
    /// </summary>
    private readonly Dictionary<TimingFormulaKind, Guid> pendingDefaults = [];
    private readonly IRuntimeFormulaTranscoder runtimeFormulaTranscoder;
    private readonly ITimingFormulaManager timingFormulas;

    /// <summary>
    /// Checks every dependency for null, then starts loading at once. InitializeAsync does all its
    /// work synchronously, so Initialization has already completed when the constructor returns,
    /// and a failure while loading is thrown from the constructor itself.
    /// </summary>
    internal FolioTimingFormulasEditor(
        ITimingFormulaManager timingFormulas,
        Func<TimingFormulaChanges, Task<bool>> applyChangesAsync,
        ILifetimeScope lifetimeScope,
        IDynamoCore dynamoCore,
        IFormulaChecker formulaChecker,
        IFormulaPatterns formulaPatterns,
        IRuntimeFormulaTranscoder runtimeFormulaTranscoder)
    {
        ArgumentNullException.ThrowIfNull(timingFormulas);
        ArgumentNullException.ThrowIfNull(applyChangesAsync);
        ArgumentNullException.ThrowIfNull(lifetimeScope);
        ArgumentNullException.ThrowIfNull(dynamoCore);
        ArgumentNullException.ThrowIfNull(formulaChecker);
        ArgumentNullException.ThrowIfNull(formulaPatterns);
        ArgumentNullException.ThrowIfNull(runtimeFormulaTranscoder);
        this.timingFormulas = timingFormulas;
        this.applyChangesAsync = applyChangesAsync;
        this.lifetimeScope = lifetimeScope;
        this.dynamoCore = dynamoCore;
        this.formulaChecker = formulaChecker;
        this.formulaPatterns = formulaPatterns;
        this.runtimeFormulaTranscoder = runtimeFormulaTranscoder;
        // Wraps the same list, so consumers see rows as they are added.
        _Formulas = new(formulas);
        Initialization = InitializeAsync();
    }

    /// <summary>
    /// Every row cast to the concrete type. Only that type is ever added, so the filter drops
    /// nothing.
    /// </summary>
    private IEnumerable<FolioTimingFormulasEditorFormula> FolioFormulas => formulas.OfType<FolioTimingFormulasEditorFormula>();

    private readonly ReadOnlyObservableCollection<ITimingFormulasEditorFormula> _Formulas;
    /// <inheritdoc/>
    public ReadOnlyObservableCollection<ITimingFormulasEditorFormula> Formulas => _Formulas;

    /// <inheritdoc/>
    public Task Initialization { get; }

    /// <inheritdoc/>
    public bool IsChanged { get => isChanged; private set => SetBackedProperty(ref isChanged, in value); }

    /// <inheritdoc/>
    public bool IsCommitted { get => isCommitted; private set => SetBackedProperty(ref isCommitted, in value); }

    /// <inheritdoc/>
    public bool IsConflicted { get => isConflicted; private set => SetBackedProperty(ref isConflicted, in value); }

    /// <inheritdoc/>
    public bool IsValid { get => isValid; private set => SetBackedProperty(ref isValid, in value); }

    /// <inheritdoc/>
    public IReadOnlyList<FormulaPattern> Patterns => formulaPatterns.Patterns;

    /// <inheritdoc/>
    public async Task<bool> CommitAsync()
    {
        ThrowIfDisposalStartedOrCompleted();
        TimingFormulaChanges changes;
        using (gate.EnterScope())
        {
            // Reads each tracked application's formula into a list before assigning anything, then
            // writes it into the row's value; each assignment that changes the value runs the
            // usual update.
            var materialized = issuedApplications.Select(kvp => (kvp.Value, kvp.Key.Formula)).ToList();
            foreach (var (issuedApplication, materializedValue) in materialized)
                issuedApplication.Formula.FolioFormula.Value = materializedValue;
            // Every row not marked deleted becomes a definition with its edited name and value.
            // Unchanged stored rows are included as well.
            var definitions = FolioFormulas.Where(formula => !formula.IsDeleted)
                .Select(formula => new TimingFormulaDefinition(formula.Id, formula.Kind, formula.Name!, formula.FolioFormula.Value!))
                .ToArray();
            // Only rows that came from the store are sent as deletions. A row created here and
            // then deleted falls out of every list.
            var deletedIds = FolioFormulas.Where(formula => !formula.IsCreated && formula.IsDeleted).Select(formula => formula.Id).ToArray();
            // The whole pending map is sent, not only the kinds whose default moved.
            var defaults = pendingDefaults.ToFrozenDictionary();
            // Splits the definitions by whether the row with that id was created in this editor.
            // Example: undeleted stored row A and created row B give created [B] and modified [A].
            changes = new([.. definitions.Where(definition => IsCreated(definition.Id))], [.. definitions.Where(definition => !IsCreated(definition.Id))], deletedIds, defaults);
        }
        // Awaited after the gate's scope has closed, because a Lock scope cannot be held across an
        // await.
        if (await applyChangesAsync(changes).ConfigureAwait(false))
        {
            // Emptying the table keeps a later commit from overwriting the rows with application
            // formulas again.
            issuedApplications.Clear();
            IsCommitted = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Loads the rows sorted by name in the current culture, then by id, so rows with equal names
    /// still keep a fixed order. The handler is attached only after the rows exist, and the refresh
    /// and update that follow give the status as stored at that moment.
    /// </summary>
    Task InitializeAsync()
    {
        using (gate.EnterScope())
        {
            var (definitions, defaults) = timingFormulas.GetSnapshot();
            foreach (var definition in definitions.OrderBy(definition => definition.Name, StringComparer.CurrentCulture).ThenBy(definition => definition.Id))
            {
                var formula = new FolioTimingFormulasEditorFormula(this, definition.Id, definition.Kind, definition.Name, false);
                // Stored rows start with their transcoded runtime form and are marked required, so
                // an emptied value makes the row invalid.
                formula.FolioFormula.InitializeBaseline(definition.Formula, runtimeFormulaTranscoder.Materialize(definition.Formula), isRequired: true);
                formulas.Add(formula);
            }
            // Baseline and current defaults start as the same snapshot, so the editor starts
            // unconflicted.
            baselineDefaults = currentDefaults = defaults;
            // The pending map is a separate copy, so MakeDefault never touches the baseline or
            // current defaults.
            foreach (var (kind, formulaId) in defaults)
                pendingDefaults[kind] = formulaId;
            timingFormulas.Changed += HandleTimingFormulasChanged;
            // Lets Dispose detach the handler only when it was attached.
            isSubscribed = true;
            RefreshCurrentUnderGate();
            UpdateUnderGate();
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// The row a pattern application created, together with the name that row was given at that
    /// point.
    /// </summary>
    sealed record IssuedApplication(FolioTimingFormulasEditorFormula Formula, string InitialName);

    /// <summary>
    /// Edits the timing formulas of the options' manager, committing them through the options' apply.
    /// </summary>
    public FolioTimingFormulasEditor(TimingFormulasEditorOptions options, ILifetimeScope lifetimeScope, IDynamoCore dynamoCore, IFormulaChecker formulaChecker, IFormulaPatterns formulaPatterns, IRuntimeFormulaTranscoder runtimeFormulaTranscoder)
        : this(options.TimingFormulas, options.ApplyChangesAsync, lifetimeScope, dynamoCore, formulaChecker, formulaPatterns, runtimeFormulaTranscoder)
    {
    }

    /// <summary>
    /// True only for a row added in this editor; the id of a stored row or an unknown id gives
    /// false.
    /// </summary>
    bool IsCreated(Guid id) => FolioFormulas.Any(formula => formula.IsCreated && formula.Id == id);

    /// <summary>
    /// Fetched through the core's Read on every access. Timing formulas have no view parameters, so
    /// no parameter types are passed.
    /// </summary>
    IFormulaCheckingContext Context => dynamoCore.Read(() => dynamoCore.CheckingContextOf());

    /// <summary>
    /// Handles the manager's Changed event. The disposed check inside the gate drops an event that
    /// arrives after teardown.
    /// </summary>
    void HandleTimingFormulasChanged(object? sender, EventArgs e)
    {
        using (gate.EnterScope())
        {
            if (IsDisposed)
                return;
            RefreshCurrentUnderGate();
            UpdateUnderGate();
        }
    }

    /// <summary>
    /// Takes the formulas and defaults as stored now.
    /// </summary>
    void RefreshCurrentUnderGate()
    {
        // Rows are matched to the stored definitions by id. A stored row that is missing from the
        // snapshot is marked deleted elsewhere. A created row is never in the store, so it takes
        // that branch and gets false.
        var (definitions, defaults) = timingFormulas.GetSnapshot();
        currentDefaults = defaults;
        foreach (var formula in FolioFormulas)
        {
            if (definitions.FirstOrDefault(definition => definition.Id == formula.Id) is { } definition)
            {
                formula.CurrentName = definition.Name;
                // Also sets the value's own conflict flag against its baseline.
                formula.FolioFormula.SetCurrent(definition.Formula);
            }
            else
                formula.IsDeletedElsewhere = !formula.IsCreated;
        }
    }

    /// <summary>
    /// Checks every formula and works out whether the formulas and defaults are changed, conflicted
    /// and valid.
    /// </summary>
    void UpdateUnderGate()
    {
        // The context is read once per pass, so every row is checked against the same context.
        var context = Context;
        foreach (var formula in FolioFormulas)
        {
            var value = formula.FolioFormula;
            // A null value keeps its previous Check; only a non-null node is checked again.
            if (value.Value is { } node)
                value.Check = formulaChecker.Check(node, context);
            // An empty value is valid only when it is not required. Every row here is required, so
            // an empty row is invalid.
            value.IsValid = value.Value is null ? !value.IsRequired : value.Check.IsValid;
            // Compared structurally, so entering a formula equal to the loaded one clears the
            // changed flag.
            value.IsChanged = !FormulaNodeEqualityComparer.Instance.Equals(value.Value, value.BaselineValue);
            formula.IsDefault = pendingDefaults.TryGetValue(formula.Kind, out var defaultId) && defaultId == formula.Id;
            // A moved default flags both rows. Example: kind K defaulted to A at load, then
            // MakeDefault on B: A now has IsDefault false against wasDefault true, B has true
            // against false, so both rows are changed.
            var wasDefault = baselineDefaults?.TryGetValue(formula.Kind, out var baselineDefaultId) == true && baselineDefaultId == formula.Id;
            formula.IsChanged = formula.IsCreated || formula.IsDeleted || formula.Name != formula.BaselineName || value.IsChanged || formula.IsDefault != wasDefault;
            // A created row can conflict only by being deleted elsewhere, which the refresh never
            // sets for it. A stored row conflicts when its stored name or value differs from what
            // was loaded.
            formula.IsConflicted = formula.IsDeletedElsewhere || !formula.IsCreated && (formula.CurrentName != formula.BaselineName || value.IsConflicted);
            // A deleted row is valid whatever its name or value, so deleting a broken row no
            // longer blocks validity.
            formula.IsValid = formula.IsDeleted || !string.IsNullOrWhiteSpace(formula.Name) && value.IsValid;
        }
        var formulas = FolioFormulas.ToList();
        IsChanged = formulas.Any(formula => formula.IsChanged);
        // The defaults conflict when the stored and loaded maps differ in any kind or id. Both
        // maps are ordered by kind so dictionary order does not matter, and a null map counts as
        // empty.
        IsConflicted = formulas.Any(formula => formula.IsConflicted) || !(currentDefaults ?? new Dictionary<TimingFormulaKind, Guid>()).OrderBy(pair => pair.Key).SequenceEqual((baselineDefaults ?? new Dictionary<TimingFormulaKind, Guid>()).OrderBy(pair => pair.Key));
        IsValid = formulas.All(formula => formula.IsValid);
    }

    /// <summary>
    /// Entry point for rows and their values after their own edits.
    /// </summary>
    internal void Update()
    {
        using (gate.EnterScope())
            UpdateUnderGate();
    }

    /// <summary>
    /// Replaces the pending default for that kind. The former default row is not touched directly;
    /// the update recomputes the flags of both rows.
    /// </summary>
    internal void MakeDefault(FolioTimingFormulasEditorFormula formula)
    {
        using (gate.EnterScope())
        {
            pendingDefaults[formula.Kind] = formula.Id;
            UpdateUnderGate();
        }
    }

    /// <summary>
    /// Resolves a builder factory from the lifetime scope on every call. Timing formulas get an
    /// empty parameter map.
    /// </summary>
    internal IFormulaBuilder StartBuilding(IFormulaNode? formula, bool isRequired) =>
        lifetimeScope.Resolve<Func<FormulaBuilderOptions, IFormulaBuilder>>()(new() { Context = Context, Formula = formula, IsRequired = isRequired, Parameters = new Dictionary<Guid, DataType>() });

    internal IFormulaText StartTyping(IFormulaTextNames names, bool isRequired) =>
        lifetimeScope.Resolve<Func<FormulaTextOptions, IFormulaText>>()(new() { Context = Context, IsRequired = isRequired, Names = names, Parameters = new Dictionary<Guid, DataType>() });

    /// <summary>
    /// Recognition uses time slices as the subject, with no parameters.
    /// </summary>
    internal IFormulaPatternApplication? Recognize(FolioTimingFormulasEditorFormula formula) =>
        formulaPatterns.TryRecognize(formula.Formula.Value, BuiltInType.TimeSlice, Context, new Dictionary<Guid, DataType>());

    /// <inheritdoc/>
    public ITimingFormulasEditorFormula CreateFormula(TimingFormulaKind kind, string name, IFormulaNode formula)
    {
        // A new row gets a fresh id, a null baseline and required status. It counts as changed
        // from the start and is valid only once it is named and holds a valid formula.
        var created = new FolioTimingFormulasEditorFormula(this, Guid.NewGuid(), kind, name, true);
        created.FolioFormula.InitializeBaseline(null, null, isRequired: true);
        using (gate.EnterScope())
        {
            formulas.Add(created);
            // Set after the row is in the list. The explicit update below still runs when the
            // setter raises nothing because the value equals the initial null.
            created.FolioFormula.Value = formula;
            UpdateUnderGate();
        }
        return created;
    }

    /// <inheritdoc/>
    public ITimingFormulasEditorFormula CreateFormula(TimingFormulaKind kind, IFormulaPatternApplication application)
    {
        // Named from the application, or from the pattern when the application gives no name. The
        // registration lets commit take the application's formula as it stands then.
        var created = (FolioTimingFormulasEditorFormula)CreateFormula(kind, application.Name ?? application.Pattern.Name, application.Formula!);
        issuedApplications.AddOrUpdate(application, new IssuedApplication(created, created.Name!));
        return created;
    }

    /// <inheritdoc/>
    public IFormulaPatternApplication StartApplyingPattern(FormulaPattern pattern) =>
        formulaPatterns.StartApplying(pattern, Context, new Dictionary<Guid, DataType>(), subject: BuiltInType.TimeSlice);

    /// <inheritdoc/>
    public IFormulaPatternDraft StartDraftingPattern(ITimingFormulasEditorFormula formula) =>
        formulaPatterns.StartDrafting(formula.Formula.Value, formula.Name, BuiltInType.TimeSlice, Context, new Dictionary<Guid, string>());

    /// <summary>
    /// Detaches only when the handler is attached, so disposing before subscription does nothing
    /// here.
    /// </summary>
    protected override bool Dispose(bool disposing)
    {
        if (disposing && isSubscribed)
        {
            timingFormulas.Changed -= HandleTimingFormulasChanged;
            isSubscribed = false;
        }
        return true;
    }
}
