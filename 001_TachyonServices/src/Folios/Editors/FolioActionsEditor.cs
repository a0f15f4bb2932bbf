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
    IDisposable? actionsObservation;
    readonly IDynamoCore dynamoCore;
    readonly IFormulaChecker formulaChecker;
    /// <summary>
    /// Guards the state flags below, which can be read and changed from different threads.
    /// </summary>
    readonly Lock gate = new();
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
    readonly List<(FolioActionsEditorValue Value, IEntityScope Scope)> targetFormulas = [];

    public ReadOnlyObservableCollection<IActionsEditorAction> Actions { get; }
    /// <summary>
    /// Only actions of the folio type; any other action implementation in the collection is
    /// skipped.
    /// </summary>
    IEnumerable<FolioActionsEditorAction> FolioActions => actions.OfType<FolioActionsEditorAction>();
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
}
