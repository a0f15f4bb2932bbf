/*
 * Backs one editable field across one or more entities. For each entity it opens a value query,
 * keeps the value read at construction as a baseline, and follows later stored values as currents.
 * Update recomputes the derived state (current value, mixed, conflicted, changed and invalidity)
 * whenever a query reports a new value, a value is assigned or reset, or the choice list changes.
 * Choices come from a live entity query, the choices pager, a fixed list of data types, or
 * built-in types plus list traits. The gate guards currents and isSet, and Update reads them under
 * it before raising property changes outside it.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Autofac;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Components;
using Humanizer;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using OneOf;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Editors;

/// <summary>Folio-backed <see cref="IEntityEditorField"/> for one property or trait of an entity.</summary>
public partial class FolioEntityEditorField : SyncDisposable, IEntityEditorField
{
    /// <summary>
    /// The data types a trait may have, offered as the choices when the field's own data type is
    /// DataType; filled once by the static constructor.
    /// </summary>
    static readonly IReadOnlyList<DataType> traitValueDataTypes;

    /// <summary>
    /// The stored value of each entity when the field was built, indexed like entities, with
    /// entities replaced by their ids through Normalize; Update compares currents against it to
    /// detect conflicts.
    /// </summary>
    readonly object?[] baselines;

    bool canCreateChoice;

    readonly ObservableRangeCollection<IEntityEditorFieldValueChoice> choices;

    readonly ClientListMirror<IEntityEditorFieldValueChoice> choicesMirror;

    /// <summary>
    /// Last entry list the choices pager reported, stored by the pager observation before choices
    /// are synchronized.
    /// </summary>
    IReadOnlyList<IViewEntry>? choicesPagerEntries;

    readonly IViewPerspectivePager choicesPager;

    readonly List<object> createdChoices;

    /// <summary>
    /// The latest stored value of each entity, indexed like entities; query handlers write it under
    /// the gate.
    /// </summary>
    readonly object?[] currents;

    object? currentValue;

    object? defaultValue;

    readonly IDynamoCore dynamoCore;

    readonly IReadOnlyList<IDynamoEntity> entities;

    IViewEntry? entry;

    readonly Lock gate = new();

    /// <summary>
    /// True when the options carried a preset, which makes the field read-only with reason Scope
    /// and, when creating, its starting value.
    /// </summary>
    readonly bool hasScopeValue;

    EntityEditorFieldInvalidity invalidity;

    bool isChanged;

    bool isConflicted;

    bool isMixed;

    /// <summary>
    /// True after Assign until Reset; guarded by the gate. In modifying mode IsChanged can only
    /// become true while it is set.
    /// </summary>
    bool isSet;

    readonly EntityEditorMode mode;

    string? name;

    EntityEditorFieldReadOnlyReason readOnlyReason;

    readonly object? scopeValue;

    readonly List<Action> subscriptions;

    /// <summary>
    /// The single edited entity when it is a time slice that its assignment's person is timing
    /// right now, otherwise null.
    /// </summary>
    readonly IDynamoTimeSlice? timedSlice;

    readonly IDynamoPerson? timingPerson;

    object? value;

    /// <summary>
    /// Set by Update when the value is an id of a reference field whose entity no longer exists.
    /// </summary>
    bool valueDeleted;

    /// <summary>
    /// Optional filter; when present, a new choice whose entry it yields nothing for is created
    /// hidden.
    /// </summary>
    Func<IEnumerable<IViewEntry>, IEnumerable<(object, IViewEntry)>>? visibleChoices;

    /// <inheritdoc />
    public bool CanCreateChoice { get => canCreateChoice; private set => SetProperty(ref canCreateChoice, value); }

    /// <inheritdoc />
    public ReadOnlyObservableCollection<IEntityEditorFieldValueChoice> Choices { get; }

    /// <inheritdoc />
    public object? CurrentValue { get => currentValue; private set => SetProperty(ref currentValue, value); }

    /// <inheritdoc />
    public DataType DataType { get; }

    /// <inheritdoc />
    public IEntityEditor Editor { get; }

    /// <inheritdoc />
    public IViewEntry? Entry { get => entry; private set => SetProperty(ref entry, value); }

    /// <inheritdoc />
    public Task Initialization { get; }

    /// <summary>
    /// The value at construction; Reset returns to it in creating mode.
    /// </summary>
    internal object? InitialValue { get; }

    /// <inheritdoc />
    public EntityEditorFieldInvalidity Invalidity { get => invalidity; private set => SetProperty(ref invalidity, value); }

    /// <inheritdoc />
    public bool IsChanged { get => isChanged; private set => SetProperty(ref isChanged, value); }

    /// <inheritdoc />
    public bool IsConflicted { get => isConflicted; private set => SetProperty(ref isConflicted, value); }

    /// <inheritdoc />
    public bool IsMixed { get => isMixed; private set => SetProperty(ref isMixed, value); }

    /// <inheritdoc />
    public bool IsRequired { get; }

    /// <inheritdoc />
    public string Name { get => name!; private set => SetProperty(ref name, value); }

    /// <summary>
    /// The baseline shared by every entity, or null when they differ or there are no entities;
    /// Reset returns to it in modifying mode.
    /// </summary>
    object? CommonBaseline
    {
        get;
    } = null;

    /// <inheritdoc />
    public EntityEditorFieldReadOnlyReason ReadOnlyReason { get => readOnlyReason; private set => SetProperty(ref readOnlyReason, value); }

    /// <summary>
    /// The intrinsic value or the trait object itself, whereas Source carries a trait only by its
    /// id.
    /// </summary>
    internal OneOf<IntrinsicValue, IDynamoTrait> RuntimeSource
    {
        get;
    }

    /// <inheritdoc />
    public OneOf<IntrinsicValue, Guid> Source
    {
        get;
    }

    /// <inheritdoc />
    public object? Value { get => value; set => Assign(value); }

    /// <summary>
    /// Fills traitValueDataTypes once for all fields.
    /// </summary>
    static FolioEntityEditorField() =>
        traitValueDataTypes = [DataType.SingleLineText, DataType.MultiLineText, DataType.Integer, DataType.Float, DataType.Decimal, DataType.DateTime, DataType.TimeSpan, DataType.DateTimeRange, DataType.Boolean, DataType.Id, DataType.ListValue, DataType.Person, DataType.WorkItem, DataType.Assignment, DataType.TimeSlice, DataType.Trait];

    /// <summary>
    /// Reads the stored value of the field for each entity, follows it as it changes elsewhere, and
    /// starts from the preset, the seed or the default when creating, or from the common stored
    /// value when modifying.
    /// </summary>
    public FolioEntityEditorField(EntityEditorFieldOptions options, IDynamoCore dynamoCore)
    {
        this.dynamoCore = dynamoCore;
        Editor = options.Editor;
        mode = options.Editor.Mode;
        entities = options.Entities;
        entry = options.Entry;
        choicesPager = options.ChoicesPager!;
        RuntimeSource = options.Source;
        // Public Source keeps intrinsic values as they are and reduces a trait to its id.
        Source = options.Source.Match<OneOf<IntrinsicValue, Guid>>(intrinsicValue => intrinsicValue, trait => trait.Id);
        DataType = options.Source.Match(DataTypeOf, trait => trait.DataType);
        IsRequired = options.IsRequired;
        defaultValue = options.Default;
        // A non-null preset counts as a scope value; a null preset means there is none.
        hasScopeValue = options.Preset is not null;
        scopeValue = options.Preset;
        subscriptions = [];
        createdChoices = [];
        choices = [];
        // Choices exposes the mirror's collection, so consumers never see choices directly.
        choicesMirror = new(choices, null);
        Choices = choicesMirror.Collection;
        // A trait field is named by the value of the name trait on that trait, falling back to the
        // trait id as text; an intrinsic value is named by its humanized enum name.
        if (options.Source.TryPickT1(out var sourceTrait, out var sourceIntrinsicValue))
        {
            // The name query is disposed when the block ends, so the name is read once and does
            // not follow later renames.
            using var nameQuery = options.NameTrait is null ? null : dynamoCore.QueryTraitValue(sourceTrait, options.NameTrait, scalarMode: QueryScalarMode.First);
            name = nameQuery?.Value as string ?? sourceTrait.Id.ToString();
        }
        else
            name = sourceIntrinsicValue.Humanize();
        baselines = new object?[entities.Count];
        currents = new object?[entities.Count];
        for (var index = 0; index < entities.Count; ++index)
        {
            // Copy of the loop index so each handler and lambda captures its own entity rather
            // than the shared loop variable.
            var entityIndex = index;
            var query = options.Source.Match(intrinsicValue => dynamoCore.QueryIntrinsicValue(entities[entityIndex], intrinsicValue, scalarMode: QueryScalarMode.First), trait => dynamoCore.QueryTraitValue(entities[entityIndex], trait, scalarMode: QueryScalarMode.First));
            // Baseline and current start equal, so a freshly built field is never conflicted.
            baselines[index] = currents[index] = Normalize(query.Value);
            void handler(object? sender, PropertyChangedEventArgs e)
            {
                // Only a change of the query's Value matters; other property changes are ignored.
                if (e.PropertyName != nameof(IDynamoValueQuery.Value))
                    return;
                // The current is written under the gate, and Update runs after the lock is
                // released.
                using (gate.EnterScope())
                    currents[entityIndex] = Normalize(query.Value);
                Update();
            }
            query.PropertyChanged += handler;
            // Recorded so Dispose can detach the handler and dispose the query.
            subscriptions.Add(() =>
            {
                query.PropertyChanged -= handler;
                query.Dispose();
            });
        }
        // Worked example: baselines [5, 5] give 5; [5, 7] give null; no entities give null because
        // there are no distinct values.
        CommonBaseline = baselines.Distinct().Count() == 1 ? baselines[0] : null;
        // Mixed only with more than one distinct baseline, so a single entity is never mixed.
        isMixed = baselines.Distinct().Count() > 1;
        // Only a single time slice qualifies, and only when its assignment's person's timed slice
        // is that same slice.
        timedSlice = entities.Count == 1 && entities[0] is IDynamoTimeSlice timeSlice && timeSlice.Assignment?.Person?.TimedSlice == timeSlice ? timeSlice : null;
        timingPerson = timedSlice?.Assignment.Person;
        // The first matching reason wins. A preset gives Scope. In modifying mode every intrinsic
        // value other than TimeSliceRange and TimeSliceAssignment is CreateOnly. Those two are
        // MultipleTimeSlices when more than one entity is edited. The range of a slice being timed
        // is Timing. Anything else, including every trait field, is editable.
        readOnlyReason = hasScopeValue ? EntityEditorFieldReadOnlyReason.Scope
            : mode is EntityEditorMode.Modifying && options.Source.IsT0 && options.Source.AsT0 is not (IntrinsicValue.TimeSliceRange or IntrinsicValue.TimeSliceAssignment) ? EntityEditorFieldReadOnlyReason.CreateOnly
            : mode is EntityEditorMode.Modifying && options.Source.IsT0 && entities.Count > 1 ? EntityEditorFieldReadOnlyReason.MultipleTimeSlices
            : timedSlice is not null && options.Source.IsT0 && options.Source.AsT0 is IntrinsicValue.TimeSliceRange ? EntityEditorFieldReadOnlyReason.Timing
            : EntityEditorFieldReadOnlyReason.None;
        // When creating, the preset wins, then the seed whenever HasSeed is true (even a null
        // seed), then the default; when modifying, the shared baseline, which is null for a mixed
        // field.
        value = mode is EntityEditorMode.Creating ? (hasScopeValue ? scopeValue : options.HasSeed ? options.Seed : defaultValue) : CommonBaseline;
        InitialValue = value;
        // With a choice scope and no pager, choices follow a live entity query and are
        // synchronized again on each collection change.
        if (ChoiceScope is { } choiceScope && choicesPager is null)
        {
            var choiceQuery = dynamoCore.QueryEntities(choiceScope);
            void choicesHandler(object? sender, NotifyCollectionChangedEventArgs e) => SynchronizeChoices(choiceQuery);
            choiceQuery.CollectionChanged += choicesHandler;
            subscriptions.Add(() =>
            {
                choiceQuery.CollectionChanged -= choicesHandler;
                choiceQuery.Dispose();
            });
            SynchronizeChoices(choiceQuery);
        }
        else if (choicesPager is not null && DataType is not DataType.Subject)
        {
            var observation = choicesPager.ObserveEntries(entries =>
            {
                choicesPagerEntries = entries;
                SynchronizeChoices(entries.Select(entry => (Value: (object)entry.EntityId, Entry: (IViewEntry?)entry)));
            });
            subscriptions.Add(observation.Dispose);
        }
        else if (DataType is DataType.DataType)
            choices.AddRange(traitValueDataTypes.Select(dataType => new FolioEntityEditorFieldValueChoice(dataType, null, false)));
        else if (DataType is DataType.Subject)
        {
            var subjects = dynamoCore.Read(() =>
            {
                // A trait describes a built-in type, or the list values of a list trait.
                using var traits = dynamoCore.QueryEntities(new BuiltInEntityScope(BuiltInType.Trait));
                return Enum.GetValues<BuiltInType>().Select(type => (ITraitSubject)new BuiltInTraitSubject(type)).Concat(traits.OfType<IDynamoTrait>().Where(trait => trait.DataType is DataType.ListValue).Select(trait => new TraitTraitSubject(trait.Id))).ToList();
            });
            // A list's values carry the list trait's entry in the trait selection view, which names it.
            void synchronizeSubjects(IReadOnlyList<IViewEntry> entries) =>
                SynchronizeChoices(subjects.Select(subject => (Value: (object)subject, Entry: subject is TraitTraitSubject { TraitId: var traitId } ? entries.FirstOrDefault(entry => entry.EntityId == traitId) : null)));
            // Without a pager, list-trait subjects get no entry; with one, their entries follow
            // the pager.
            if (choicesPager is null)
                synchronizeSubjects([]);
            else
                subscriptions.Add(choicesPager.ObserveEntries(synchronizeSubjects).Dispose);
        }
        // Choices can be created only on an editable field whose type is Person, WorkItem, Trait
        // or ListValue.
        canCreateChoice = readOnlyReason is EntityEditorFieldReadOnlyReason.None && DataType is DataType.Person or DataType.WorkItem or DataType.Trait or DataType.ListValue;
        // All setup is synchronous, so initialization is already complete.
        Initialization = Task.CompletedTask;
        // Computes the derived state once before the field is used.
        Update();
    }

    /// <summary>
    /// The stored value of the field for each entity (ids in place of entities).
    /// </summary>
    internal IReadOnlyList<object?> Currents
    {
        // Returns a copy taken under the gate, so callers never see a handler's write halfway
        // through.
        get
        {
            using (gate.EnterScope())
                return [.. currents];
        }
    }

    /// <summary>
    /// The entities that may be chosen for a field of an entity type.
    /// </summary>
    internal IEntityScope? ChoiceScope => ChoiceScopeOf(RuntimeSource);

    /// <summary>
    /// Reference data types map to their built-in entity scopes, and ListValue maps to the trait's
    /// own values only when the source is a trait. Other types have no scope and so no live
    /// choices; for example, TimeSliceRange maps to DateTimeRange and so to null.
    /// </summary>
    internal static IEntityScope? ChoiceScopeOf(OneOf<IntrinsicValue, IDynamoTrait> source) => source.Match(DataTypeOf, trait => trait.DataType) switch
    {
        DataType.Person => new BuiltInEntityScope(BuiltInType.Person),
        DataType.WorkItem => new BuiltInEntityScope(BuiltInType.WorkItem),
        DataType.Assignment => new BuiltInEntityScope(BuiltInType.Assignment),
        DataType.TimeSlice => new BuiltInEntityScope(BuiltInType.TimeSlice),
        DataType.Trait => new BuiltInEntityScope(BuiltInType.Trait),
        DataType.ListValue when source.IsT1 => new TraitEntityScope(source.AsT1.Id),
        _ => null
    };

    /// <summary>
    /// Intrinsic values not listed fall back to Id.
    /// </summary>
    static DataType DataTypeOf(IntrinsicValue intrinsicValue) => intrinsicValue switch
    {
        IntrinsicValue.AssignmentPerson => DataType.Person,
        IntrinsicValue.AssignmentWorkItem => DataType.WorkItem,
        IntrinsicValue.TimeSliceAssignment => DataType.Assignment,
        IntrinsicValue.TimeSliceRange => DataType.DateTimeRange,
        IntrinsicValue.TimeSliceRangeStart or IntrinsicValue.TimeSliceRangeEnd => DataType.DateTime,
        IntrinsicValue.TimeSliceRangeLength => DataType.TimeSpan,
        IntrinsicValue.TraitSubject => DataType.Subject,
        IntrinsicValue.TraitDataType => DataType.DataType,
        IntrinsicValue.ListValueTrait or IntrinsicValue.PersonTimedSlice => DataType.Trait,
        _ => DataType.Id
    };

    /// <summary>
    /// A value as the data has it: an entity stands for its id.
    /// </summary>
    static object? Normalize(object? value) => value is IDynamoEntity entity ? entity.Id : value;

    /// <summary>
    /// Throws for a read-only field. Otherwise it marks the field set even when the value does not
    /// change, so assigning to a mixed field counts as a change.
    /// </summary>
    void Assign(object? value)
    {
        if (ReadOnlyReason is not EntityEditorFieldReadOnlyReason.None)
            throw new InvalidOperationException($"The field {Name} cannot be changed ({ReadOnlyReason}).");
        using (gate.EnterScope())
            isSet = true;
        // The name is passed explicitly because the caller is Assign, not the Value property.
        SetProperty(ref this.value, value, nameof(Value));
        Update();
    }

    /// <inheritdoc />
    public void Reset()
    {
        // Clearing isSet makes the field unchanged again in modifying mode.
        using (gate.EnterScope())
            isSet = false;
        SetProperty(ref value, mode is EntityEditorMode.Creating ? InitialValue : CommonBaseline, nameof(Value));
        Update();
    }

    /// <summary>
    /// Entity choices carry ids and no entry; ToList snapshots the query before projecting.
    /// </summary>
    void SynchronizeChoices(IEnumerable<IDynamoEntity> entities) =>
        SynchronizeChoices(entities.ToList().Select(entity => (Value: (object)entity.Id, Entry: (IViewEntry?)null)));

    /// <summary>
    /// Keeps existing choice objects whose value is still available, creates choices for new
    /// values, and disposes the rest. Example: choices A, B and available B, C leave [B, C], with A
    /// disposed. A value listed twice in available that was not already a choice gets two choices.
    /// </summary>
    void SynchronizeChoices(IEnumerable<(object Value, IViewEntry? Entry)> available)
    {
        var next = available.ToList();
        var kept = choices.Where(choice => next.Any(item => Equals(item.Value, choice.Value))).ToList();
        // A new choice is hidden only when a visibility filter exists, the item has an entry, and
        // the filter yields nothing for that entry.
        var added = next.Where(item => !kept.Any(choice => Equals(choice.Value, item.Value))).Select(item => (IEntityEditorFieldValueChoice)new FolioEntityEditorFieldValueChoice(item.Value, item.Entry, visibleChoices is not null && item.Entry is not null && !visibleChoices([item.Entry]).Any())).ToList();
        foreach (var departed in choices.Except(kept).ToList())
            departed.Dispose();
        choices.Reset([.. kept, .. added]);
        // Recomputes derived state, since the value may now refer to a departed choice.
        Update();
    }

    /// <summary>
    /// Works out the current value, whether the field is changed, mixed or conflicted, and whether
    /// its value is invalid.
    /// </summary>
    void Update()
    {
        // Shared state is copied under the gate; the properties are set after the lock is
        // released.
        object? current;
        bool conflicted, mixed, set;
        using (gate.EnterScope())
        {
            // The common current value, or null when entities differ or there are none.
            current = currents.Distinct().Count() == 1 ? currents[0] : null;
            mixed = currents.Distinct().Count() > 1;
            // Conflicted in modifying mode when any entity's stored value has moved away from its
            // baseline since the field was built.
            conflicted = mode is EntityEditorMode.Modifying && currents.Where((currentValue, index) => !Equals(currentValue, baselines[index])).Any();
            set = isSet;
        }
        CurrentValue = current;
        IsMixed = mixed;
        IsConflicted = conflicted;
        // When creating, any non-null value is a change. When modifying, only an assigned value
        // counts, and only if the entities differ or it differs from their common value. Example:
        // currents [3, 3] with 3 assigned is unchanged; [3, 4] with 3 assigned is changed.
        IsChanged = mode is EntityEditorMode.Creating ? value is not null : set && (mixed || !Equals(value, current));
        // Only ids of reference fields are looked up, inside a core read.
        valueDeleted = value is Guid id && ChoiceScope is not null && dynamoCore.Read(() => dynamoCore.TryGetEntity(id)) is null;
        // A null or blank-text value fails a required field, except on a mixed field that has not
        // been assigned, where null stands for the differing values. Required is reported before
        // ReferenceDeleted.
        Invalidity = IsRequired && (value is null || value is string text && string.IsNullOrWhiteSpace(text)) && !(mixed && !set) ? EntityEditorFieldInvalidity.Required
            : valueDeleted ? EntityEditorFieldInvalidity.ReferenceDeleted
            : EntityEditorFieldInvalidity.None;
    }

    /// <summary>
    /// Detaches and disposes every query and observation first, so no handler runs while the
    /// choices and the mirror are being disposed.
    /// </summary>
    protected override bool Dispose(bool disposing)
    {
        if (disposing)
        {
            foreach (var unsubscribe in subscriptions)
                unsubscribe();
            foreach (var choice in choices)
                choice.Dispose();
            choicesMirror.Dispose();
        }
        return true;
    }
}
