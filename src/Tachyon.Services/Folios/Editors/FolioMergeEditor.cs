/*
 * Merges time slices of a single assignment. Initialization loads the slices, picks a survivor,
 * computes the spanning range and a proposed merge of their time-slice trait values, and then
 * subscribes to core events. Any event touching a merged slice marks the merge conflicted, except
 * while a commit runs. CommitAsync applies one transaction that deletes the other slices, widens
 * the survivor's range and writes trait differences against the survivor's own values. CommitAsync
 * and StartEditingTraitValuesAsync both await initialization first.
 */
using Autofac;
using Epiforge.Extensions.Components;
using Microsoft.Extensions.Logging;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;

namespace Tachyon.Services.Folios.Editors;

/// <summary>Folio-backed <see cref="IMergeEditor"/> for time slices of one assignment.</summary>
public partial class FolioMergeEditor : SyncDisposable, IMergeEditor
{
    /// <summary>
    /// Separator used when text trait values are joined.
    /// </summary>
    static readonly string paragraphBreak;

    static readonly BuiltInEntityScope timeSliceScope;

    bool areTraitValuesChanged;

    Guid assignmentId;

    /// <summary>
    /// Range of each merged slice at load; its keys also decide which core events concern this
    /// merge.
    /// </summary>
    Dictionary<Guid, DateTimeOffsetRange> baselineRanges;

    /// <summary>
    /// Id of the merged slice the person was timing at load, or null when none was.
    /// </summary>
    Guid? baselineTimedSliceId;

    readonly IClientSession clientSession;

    readonly IDynamoCore dynamoCore;

    readonly Lock gate = new();

    bool isCommitted;

    bool isCommitting;

    bool isConflicted;

    bool isSubscribed;

    bool isTiming;

    readonly ILifetimeScope lifetimeScope;

    IReadOnlyDictionary<Guid, object?>? pendingTraitValues;

    IDynamoPerson? person;

    /// <summary>
    /// Merged trait values offered until the editor stages its own values.
    /// </summary>
    IReadOnlyDictionary<Guid, object?>? proposedTraitValues;

    DateTimeOffsetRange range;

    Guid survivingTimeSliceId;

    /// <summary>
    /// The survivor's own trait values at load, against which commit computes changes.
    /// </summary>
    IReadOnlyDictionary<Guid, object?>? survivorTraitValues;

    readonly TimeProvider timeProvider;

    /// <summary>
    /// Set under the gate when a trait value of a merged slice changes in the core.
    /// </summary>
    bool traitValuesChangedElsewhere;

    /// <inheritdoc />
    public bool AreTraitValuesChanged { get => areTraitValuesChanged; private set => SetProperty(ref areTraitValuesChanged, value); }

    /// <inheritdoc />
    public Guid AssignmentId { get => assignmentId; private set => SetProperty(ref assignmentId, value); }

    /// <inheritdoc />
    public Task Initialization { get; }

    /// <inheritdoc />
    public bool IsCommitted { get => isCommitted; private set => SetProperty(ref isCommitted, value); }

    /// <inheritdoc />
    public bool IsConflicted { get => isConflicted; private set => SetProperty(ref isConflicted, value); }

    /// <inheritdoc />
    public bool IsTiming { get => isTiming; private set => SetProperty(ref isTiming, value); }

    /// <inheritdoc />
    public DateTimeOffsetRange Range { get => range; private set => SetProperty(ref range, value); }

    /// <inheritdoc />
    public Guid SurvivingTimeSliceId { get => survivingTimeSliceId; private set => SetProperty(ref survivingTimeSliceId, value); }

    /// <inheritdoc />
    public IReadOnlyList<Guid> TimeSliceIds { get; }

    static FolioMergeEditor()
    {
        paragraphBreak = Environment.NewLine + Environment.NewLine;
        timeSliceScope = new(BuiltInType.TimeSlice);
    }

    /// <summary>
    /// Merges time slices of one assignment into the earliest (or the one being timed), which then
    /// spans them all and carries their trait values.
    /// </summary>
    public FolioMergeEditor(MergeEditorOptions options, IDynamoCore dynamoCore, ILifetimeScope lifetimeScope, TimeProvider timeProvider)
    {
        this.dynamoCore = dynamoCore;
        this.lifetimeScope = lifetimeScope;
        this.timeProvider = timeProvider;
        TimeSliceIds = options.TimeSliceIds;
        baselineRanges = [];
        Initialization = InitializeAsync();
    }

    async Task InitializeAsync()
    {
        var timeSlices = await dynamoCore.ReadAsync(() => TimeSliceIds.Select(id => dynamoCore.TryGetTimeSlice(id)).ToList()).ConfigureAwait(false);
        var assignmentIds = timeSlices.Select(timeSlice => timeSlice.Assignment.Id).Distinct().ToList();
        // Throws unless every slice has the same assignment; an empty id list also throws, because
        // it yields no assignment.
        if (assignmentIds.Count != 1)
            throw new InvalidOperationException("Only time slices of one assignment can be merged.");
        AssignmentId = assignmentIds[0];
        // Every slice shares the assignment, so the first slice gives the person.
        person = timeSlices[0].Assignment.Person;
        baselineTimedSliceId = timeSlices.FirstOrDefault(timeSlice => timeSlice.Equals(person.TimedSlice))?.Id;
        // Example: slices starting at 9:00, 10:00 and 11:00 with the 11:00 one being timed keep
        // the 11:00 one; if none is timed, the 9:00 one survives.
        var survivor = timeSlices.FirstOrDefault(timeSlice => timeSlice.Id == baselineTimedSliceId) ?? timeSlices.MinBy(timeSlice => timeSlice.Range.Start)!;
        SurvivingTimeSliceId = survivor.Id;
        IsTiming = baselineTimedSliceId is not null;
        foreach (var timeSlice in timeSlices)
            baselineRanges[timeSlice.Id] = timeSlice.Range;
        // Example: 9:00–9:30 and 10:00–10:45 give 9:00–10:45, so the gap between them becomes part
        // of the survivor.
        Range = new(timeSlices.Min(timeSlice => timeSlice.Range.Start), timeSlices.Max(timeSlice => timeSlice.Range.End));
        var subject = new BuiltInTraitSubject(BuiltInType.TimeSlice);
        // Values are read in start order so that, for non-text traits, the earliest slice comes
        // first.
        var traitValues = await dynamoCore.ReadAsync(() => timeSlices.OrderBy(timeSlice => timeSlice.Range.Start).Select(timeSlice => dynamoCore.TraitValuesOf(timeSlice, subject)).ToList()).ConfigureAwait(false);
        // The survivor's position in the same start ordering picks its own dictionary.
        survivorTraitValues = traitValues[timeSlices.OrderBy(timeSlice => timeSlice.Range.Start).ToList().IndexOf(survivor)]!.ToDictionary(value => value.Key, value => (object?)value.Value);
        // Texts are joined a paragraph apart; of other values, the survivor's wins, else the earliest.
        proposedTraitValues = traitValues.SelectMany(values => values.Keys).Distinct().ToDictionary(traitId => traitId, traitId =>
        {
            // Example: notes "A" and "B" become "A", a blank line, then "B", and equal texts
            // appear once because of Distinct. For numbers 2 and 5 where the survivor holds 5, the
            // result is 5; if the survivor lacks the trait, the earliest slice's value is used.
            var values = traitValues.Where(values => values.ContainsKey(traitId)).Select(values => values[traitId]).Distinct().ToList();
            return values.All(value => value is string) ? string.Join(paragraphBreak, values) : survivorTraitValues.GetValueOrDefault(traitId) ?? values[0];
        });
        // Subscribing comes last, and isSubscribed tells Dispose whether there is anything to
        // detach.
        dynamoCore.TimeSliceRangeChanged += HandleTimeSliceChanged;
        dynamoCore.EntityDeleted += HandleEntityDeleted;
        dynamoCore.TraitValueUpdated += HandleTraitValueChanged;
        dynamoCore.TraitValueCreated += HandleTraitValueChanged;
        dynamoCore.TraitValueDeleted += HandleTraitValueChanged;
        isSubscribed = true;
    }

    /// <summary>
    /// A moved start on any merged slice is a conflict; a moved end is a conflict only on a slice
    /// that is not being timed.
    /// </summary>
    void HandleTimeSliceChanged(object? sender, DynamoCoreTimeSliceEventArgs e)
    {
        // The end of the slice being timed moves every second; only a move elsewhere is a conflict.
        if (baselineRanges.TryGetValue(e.TimeSlice.Id, out var baseline) && (e.TimeSlice.Range.Start != baseline.Start || e.TimeSlice.Id != baselineTimedSliceId && e.TimeSlice.Range.End != baseline.End))
            SetConflicted();
    }

    /// <summary>
    /// Deleting any merged slice is a conflict.
    /// </summary>
    void HandleEntityDeleted(object? sender, DynamoCoreEntityEventArgs e)
    {
        if (baselineRanges.ContainsKey(e.Entity.Id))
            SetConflicted();
    }

    /// <summary>
    /// Creating, updating or deleting a trait value on any merged slice is a conflict.
    /// </summary>
    void HandleTraitValueChanged(object? sender, DynamoCoreTraitValueEventArgs e)
    {
        if (!baselineRanges.ContainsKey(e.TraitValue.Entity.Id))
            return;
        using (gate.EnterScope())
            traitValuesChangedElsewhere = true;
        SetConflicted();
    }

    /// <summary>
    /// Ignored while committing, so events raised by the commit's own deletions and updates of
    /// merged slices do not mark the merge conflicted.
    /// </summary>
    void SetConflicted()
    {
        using (gate.EnterScope())
            if (isCommitting)
                return;
        IsConflicted = true;
    }

    /// <inheritdoc />
    public async Task CommitAsync(string? reason = null)
    {
        // Waits for initialization, since the survivor, range and trait values are set there.
        await Initialization.ConfigureAwait(false);
        using (gate.EnterScope())
        {
            if (isCommitted || isCommitting)
                throw new InvalidOperationException("The merge has already been committed.");
            isCommitting = true;
        }
        try
        {
            var survivor = dynamoCore.TryGetTimeSlice(survivingTimeSliceId);
            // Staged editor values replace the proposal as a whole.
            var values = pendingTraitValues ?? proposedTraitValues!;
            // Takes every trait in either set and keeps only those whose new value differs from
            // the survivor's, turning each into an old-to-new change; a trait missing from the new
            // values becomes a change to null. Example: survivor {notes: "A"} and values {notes:
            // "A…B", tag: 5} give two changes.
            var changes = values.Keys.Union(survivorTraitValues!.Keys).Where(traitId => !Equals(values.GetValueOrDefault(traitId), survivorTraitValues.GetValueOrDefault(traitId)))
                .ToDictionary(traitId => traitId, traitId => TraitValueConversions.TraitValueChangeOf(dynamoCore.TryGetTrait(traitId).DataType, survivorTraitValues.GetValueOrDefault(traitId), values.GetValueOrDefault(traitId)));
            // Every merged slice other than the survivor is deleted.
            List<IDynamoChangeSet> changeSets = [new DeleteEntities([.. TimeSliceIds.Where(id => id != survivingTimeSliceId)])];
            // The range is written only when it differs; while timing, the end stays at the
            // survivor's current end, so only the start is pulled back.
            if (survivor.Range != range)
                changeSets.Add(new UpdateTimeSliceRange(survivingTimeSliceId, survivor.Range.Start, survivor.Range.End, range.Start, isTiming ? survivor.Range.End : range.End));
            if (changes.Count > 0)
                changeSets.Add(new UpdateTimeSliceTraitValues(survivingTimeSliceId, changes));
            // One transaction carries all change sets, with an empty reason when none is given,
            // attributed to the person.
            await dynamoCore.ApplyTransactionAsync(new DynamoTransaction(changeSets, reason ?? string.Empty, person?.Id)).ConfigureAwait(false);
            // Set only after the transaction succeeds; the finally block clears isCommitting
            // either way.
            IsCommitted = true;
        }
        finally
        {
            using (gate.EnterScope())
                isCommitting = false;
        }
    }

    /// <inheritdoc />
    public async ValueTask<IEntityEditor?> StartEditingTraitValuesAsync()
    {
        // The editor starts from the staged or proposed values; any stage marks the values
        // changed, even when they match.
        await Initialization.ConfigureAwait(false);
        var editor = lifetimeScope.Resolve<Func<EntityEditorOptions, IEntityEditor>>()(new()
        {
            EntityIds = [],
            Scope = timeSliceScope,
            TraitValues = pendingTraitValues ?? proposedTraitValues,
            Stage = staged =>
            {
                pendingTraitValues = staged.ToDictionary(value => value.Key, value => value.Value.Value);
                AreTraitValuesChanged = true;
            }
        });
        await editor.Initialization.ConfigureAwait(false);
        return editor;
    }

    protected override bool Dispose(bool disposing)
    {
        // Detaches only when initialization got as far as subscribing.
        if (disposing && isSubscribed)
        {
            dynamoCore.TimeSliceRangeChanged -= HandleTimeSliceChanged;
            dynamoCore.EntityDeleted -= HandleEntityDeleted;
            dynamoCore.TraitValueUpdated -= HandleTraitValueChanged;
            dynamoCore.TraitValueCreated -= HandleTraitValueChanged;
            dynamoCore.TraitValueDeleted -= HandleTraitValueChanged;
            isSubscribed = false;
        }
        return true;
    }
}
