using System.Collections.ObjectModel;
using Autofac;
using Epiforge.Extensions.Components;
using Humanizer;
using Microsoft.Extensions.Logging;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Editors;

/// <summary>Folio-backed <see cref="IGapFiller"/>.</summary>
public partial class FolioGapFiller : SyncDisposable, IGapFiller, ISubjectChoices
{
    /// <summary>
    /// One scope is shared across all instances; being static and readonly, it is set once at type
    /// initialization.
    /// </summary>
    static readonly BuiltInEntityScope timeSliceScope;

    bool areTraitValuesChanged;

    readonly FolioSubjectChoices choices;

    readonly IClientSession clientSession;

    readonly IDynamoCore dynamoCore;

    readonly IGapDetector gapDetector;

    /// <summary>
    /// Protects isCommitting and isCommitted so that two commits cannot run over each other on
    /// different threads.
    /// </summary>
    readonly Lock gate = new();

    bool isCommitted;

    bool isCommitting;

    readonly ILifetimeScope lifetimeScope;

    /// <summary>
    /// Keyed by trait Guid; a null value in the map is a legitimate entry distinct from a missing
    /// key.
    /// </summary>
    IReadOnlyDictionary<Guid, object?>? pendingTraitValues;

    /// <summary>
    /// Nullable because no subject may be chosen yet; keep it in step with subjectScope.
    /// </summary>
    Guid? subjectId;

    IEntityScope? subjectScope;

    /// <inheritdoc />
    public bool AreTraitValuesChanged { get; private set; }

    /// <inheritdoc />
    public ReadOnlyObservableCollection<IViewEntry> AssignmentChoices { get; }

    /// <inheritdoc />
    public IReadOnlyList<DetectedGap> Gaps { get; }

    /// <inheritdoc />
    public Task Initialization { get; }

    /// <inheritdoc />
    public bool IsCommitted { get; private set; }

    /// <inheritdoc />
    public Guid PersonId { get; }

    /// <inheritdoc />
    public Guid? SubjectId { get; private set; }

    /// <inheritdoc />
    public IEntityScope? SubjectScope { get; private set; }

    /// <inheritdoc />
    public ReadOnlyObservableCollection<IViewEntry> WorkItemChoices { get; }
}
