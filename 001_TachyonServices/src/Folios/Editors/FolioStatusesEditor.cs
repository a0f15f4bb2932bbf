using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Autofac;
using Epiforge.Extensions.Components;
using Tachyon.Data;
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
    /// Lets handlers that run during disposal skip work on statuses that are being torn down.
    /// </summary>
    bool isDisposing;

    /// <summary>
    /// Guards against treating change notifications as edits before Initialization completes.
    /// </summary>
    bool isInitialized;

    bool isValid;

    /// <summary>
    /// Entries do not keep their application keys alive, so a dropped application loses its record
    /// without any explicit removal.
    /// </summary>
    readonly ConditionalWeakTable<IFormulaPatternApplication, IssuedApplication> issuedApplications = [];

    readonly ILifetimeScope lifetimeScope;

    readonly IRuntimeFormulaTranscoder runtimeFormulaTranscoder;

    readonly ObservableCollection<IStatusesEditorStatus> statuses;

    IDisposable? statusesObservation;

    readonly IStatusManager statusManager;

    /// <inheritdoc />
    public bool IsChanged { get; private set; } = false;

    /// <inheritdoc />
    public bool IsCommitted { get; private set; }

    /// <inheritdoc />
    public bool IsConflicted { get; private set; } = false;

    /// <inheritdoc />
    public bool IsValid { get; private set; } = false;

    /// <inheritdoc />
    public IReadOnlyList<FormulaPattern> Patterns { get; }

    /// <summary>
    /// The cast throws if Statuses ever holds an item that is not a FolioStatusesEditorStatus, so
    /// only instances of that type may be added.
    /// </summary>
    IEnumerable<FolioStatusesEditorStatus> FolioStatuses => Statuses.Cast<FolioStatusesEditorStatus>();

    /// <inheritdoc />
    public Task Initialization { get; }

    /// <inheritdoc />
    public ReadOnlyObservableCollection<IStatusesEditorStatus> Statuses { get; }

    /// <summary>
    /// Init-only and sealed, so a record cannot be changed after it is issued.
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
            // Captured at issue time, so a later rename of the status can be noticed by comparing
            // against it.
            get;
            init;
        }
    }
}
