/*
 * Fills a person's detected gaps with time for one subject, optionally carrying time-slice trait
 * values. Subject choices come from a FolioSubjectChoices initialized for the detector's person.
 * Trait values are edited in a separate entity editor whose Stage callback keeps them as pending.
 * CommitAsync hands gaps, subject and values to the gap detector; it needs SetSubject to have run
 * first and succeeds at most once.
 */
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
    /// Scope of the trait-value editor, created once by the static constructor.
    /// </summary>
    static readonly BuiltInEntityScope timeSliceScope;

    bool areTraitValuesChanged;

    readonly FolioSubjectChoices choices;

    readonly IClientSession clientSession;

    readonly IDynamoCore dynamoCore;

    readonly IGapDetector gapDetector;

    readonly Lock gate = new();

    bool isCommitted;

    bool isCommitting;

    readonly ILifetimeScope lifetimeScope;

    /// <summary>
    /// Values last staged by the trait editor, keyed by trait id; null until something is staged.
    /// </summary>
    IReadOnlyDictionary<Guid, object?>? pendingTraitValues;

    Guid? subjectId;

    IEntityScope? subjectScope;

    /// <inheritdoc />
    public bool AreTraitValuesChanged { get => areTraitValuesChanged; private set => SetProperty(ref areTraitValuesChanged, value); }

    /// <inheritdoc />
    public ReadOnlyObservableCollection<IViewEntry> AssignmentChoices { get; }

    /// <inheritdoc />
    public IReadOnlyList<DetectedGap> Gaps { get; }

    /// <inheritdoc />
    public Task Initialization { get; }

    /// <inheritdoc />
    public bool IsCommitted { get => isCommitted; private set => SetProperty(ref isCommitted, value); }

    /// <inheritdoc />
    public Guid PersonId { get; }

    /// <inheritdoc />
    public Guid? SubjectId { get => subjectId; private set => SetProperty(ref subjectId, value); }

    /// <inheritdoc />
    public IEntityScope? SubjectScope { get => subjectScope; private set => SetProperty(ref subjectScope, value); }

    /// <inheritdoc />
    public ReadOnlyObservableCollection<IViewEntry> WorkItemChoices { get; }

    static FolioGapFiller() => timeSliceScope = new(BuiltInType.TimeSlice);

    /// <summary>
    /// Fills the gaps the detector found with time for one subject, chosen from the person's
    /// subject choices.
    /// </summary>
    internal FolioGapFiller(GapFillerOptions options, IDynamoCore dynamoCore, ILifetimeScope lifetimeScope, FolioSubjectChoices choices)
    {
        this.dynamoCore = dynamoCore;
        this.lifetimeScope = lifetimeScope;
        this.choices = choices;
        gapDetector = options.GapDetector;
        Gaps = options.Gaps;
        PersonId = gapDetector.PersonId;
        AssignmentChoices = choices.AssignmentChoices;
        WorkItemChoices = choices.WorkItemChoices;
        // Looks up the person inside a core read and initializes the shared choices for them.
        Initialization = choices.InitializeAsync(dynamoCore.Read(() => dynamoCore.TryGetPerson(PersonId)));
    }

    /// <inheritdoc />
    public void SetSubject(IEntityScope subjectScope, Guid subjectId)
    {
        SubjectScope = subjectScope;
        SubjectId = subjectId;
    }

    /// <inheritdoc />
    public async ValueTask<IEntityEditor?> StartEditingTraitValuesAsync()
    {
        // The editor has no entities and edits time-slice traits; it is seeded with the pending
        // values, so reopening it resumes earlier edits, and each stage replaces them.
        var editor = lifetimeScope.Resolve<Func<EntityEditorOptions, IEntityEditor>>()(new()
        {
            EntityIds = [],
            Scope = timeSliceScope,
            TraitValues = pendingTraitValues,
            Stage = staged =>
            {
                pendingTraitValues = staged.ToDictionary(value => value.Key, value => value.Value.Value);
                // Counts as changed only when some staged value is not null.
                AreTraitValuesChanged = pendingTraitValues.Values.Any(value => value is not null);
            }
        });
        await editor.Initialization.ConfigureAwait(false);
        return editor;
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<Guid>> CommitAsync(string? reason = null)
    {
        // Check and set happen under one lock, so two concurrent commits cannot both proceed.
        using (gate.EnterScope())
        {
            if (isCommitting || isCommitted)
                throw new InvalidOperationException("The gaps have already been filled.");
            isCommitting = true;
        }
        try
        {
            // Null values are dropped and each remaining one is converted using its trait's data
            // type; with nothing staged, the detector gets null.
            var traitValues = pendingTraitValues?.Where(value => value.Value is not null).ToDictionary(value => value.Key, value => TraitValueConversions.TraitValueOf(dynamoCore.TryGetTrait(value.Key).DataType, value.Value!));
            // Needs SetSubject to have run first, since reading subjectId.Value throws
            // InvalidOperationException while it is null.
            var ids = await gapDetector.FillAsync(Gaps, subjectScope!, subjectId!.Value, reason, traitValues).ConfigureAwait(false);
            // Set only after the detector succeeds; on failure the finally block clears
            // isCommitting, so the commit can be retried.
            IsCommitted = true;
            return ids;
        }
        finally
        {
            using (gate.EnterScope())
                isCommitting = false;
        }
    }

    protected override bool Dispose(bool disposing)
    {
        // Disposes the subject choices passed to the constructor.
        if (disposing)
            choices.Dispose();
        return true;
    }
}
