/*
 * Holds one slice's edit state. Range and subject are the edited values, the Baseline values are
 * those loaded, the Current values are what the store holds now (set by the editor's event
 * handlers), and PendingTraitValues come from the trait editor. The range and subject setters go
 * through Update, which recomputes IsChanged and then asks the owning editor to recompute its
 * totals. Removing the slice and editing its traits are handed to the editor.
 */
using Autofac;
using Epiforge.Extensions.Components;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;

namespace Tachyon.Services.Folios.Editors;

/// <summary>
/// One slice in a timeframe editor; an absent entity marks it as created and not yet stored.
/// </summary>
public class FolioTimeframeEditorTimeSlice : SyncDisposable, ITimeframeEditorTimeSlice
{
	bool areTraitValuesChanged;
	/// <summary>
	/// Null for a slice created in the editor; otherwise the stored assignment, which commit
	/// compares the edited subject against.
	/// </summary>
	Guid? currentAssignmentId;
	DateTimeOffsetRange? currentRange;
	readonly FolioTimeframeEditor editor;
	bool isChanged;
	bool isConflicted;
	bool isDeletedElsewhere;
	DateTimeOffsetRange range;
	Guid subjectId;
	IEntityScope subjectScope;

	/// <summary>
	/// Fixed at load; it is the reference for both change and conflict checks.
	/// </summary>
	internal DateTimeOffsetRange BaselineRange { get; }
	internal Guid BaselineSubjectId { get; }
	public bool AreTraitValuesChanged { get => areTraitValuesChanged; internal set => Set(ref areTraitValuesChanged, value); }
	internal DateTimeOffset? ClippedStart { get; init; }
	public Guid? CurrentAssignmentId { get => currentAssignmentId; internal set => Set(ref currentAssignmentId, value); }
	public DateTimeOffsetRange? CurrentRange { get => currentRange; internal set => Set(ref currentRange, value); }
	/// <summary>
	/// The values when loaded; an added slice starts with an empty set.
	/// </summary>
	internal IReadOnlyDictionary<Guid, object>? CurrentTraitValues { get; set; }
	public ITimeframeEditor Editor => editor;
	internal IDynamoTimeSlice? Entity { get; }
	public Guid Id { get; }
	/// <summary>
	/// False once removed in the editor; the editor writes it under its gate.
	/// </summary>
	internal bool IsActive { get; set; }
	internal DateTimeOffsetRange OpeningRange { get; }
	public bool IsChanged { get => isChanged; internal set => Set(ref isChanged, value); }
	public bool IsConflicted { get => isConflicted; internal set => Set(ref isConflicted, value); }
	/// <summary>
	/// Created slices are committed as new entities with fresh assignment links, not as change sets
	/// on an existing entity.
	/// </summary>
	public bool IsCreated => Entity is null;
	public bool IsDeletedElsewhere { get => isDeletedElsewhere; internal set => Set(ref isDeletedElsewhere, value); }
	internal IReadOnlyDictionary<Guid, object>? PendingTraitValues { get; set; }
	public DateTimeOffsetRange Range { get => range; internal set => Set(ref range, value); }
	internal IReadOnlyDictionary<Guid, object>? StagedTraitBaselines { get; set; }
	public Guid SubjectId { get => subjectId; private set => Set(ref subjectId, value); }
	public IEntityScope SubjectScope { get => subjectScope; private set => Set(ref subjectScope, value); }
	/// <summary>
	/// Matched against the opening timed slice id to decide which slice is reopened for timing.
	/// </summary>
	internal Guid? TraitSourceId { get; }

	public ValueTask<IEntityEditor> StartEditingTraitValuesAsync() => editor.StartEditingTraitValuesAsync(this);

	/// <summary>
	/// A slice as stored (with its entity) or added in the editor (without one), for a subject.
	/// </summary>
	public FolioTimeframeEditorTimeSlice(FolioTimeframeEditor editor, IDynamoTimeSlice? entity, DateTimeOffsetRange range, IEntityScope subjectScope, Guid subjectId, IReadOnlyDictionary<Guid, object> traitValues)
	{
		this.editor = editor;
		Entity = entity;
		// A created slice gets a new id here, and commit creates the entity with it.
		Id = entity?.Id ?? Guid.NewGuid();
		BaselineRange = OpeningRange = this.range = range;
		BaselineSubjectId = this.subjectId = subjectId;
		this.subjectScope = subjectScope;
		currentRange = entity?.Range;
		currentAssignmentId = entity?.Assignment.Id;
		CurrentTraitValues = traitValues;
		IsActive = true;
		// Set through the field so no change notice fires and the editor is not called back before
		// it has added the slice.
		isChanged = IsCreated;
	}

	void Update()
	{
		// A created slice is always changed. A loaded slice moved away and back to its baseline
		// range is unchanged again.
		IsChanged = IsCreated || Range != BaselineRange || SubjectId != BaselineSubjectId || AreTraitValuesChanged;
		editor.Update();
	}

	/// <summary>
	/// Does not call the editor's Update; the editor's Reset does that once for all slices.
	/// Conflict and deleted-elsewhere flags are kept.
	/// </summary>
	internal void Reset()
	{
		IsActive = true;
		Range = BaselineRange;
		SubjectId = BaselineSubjectId;
		// Loaded slices use an assignment as subject, so the scope goes back to assignment to
		// match BaselineSubjectId.
		SubjectScope = new BuiltInEntityScope(BuiltInType.Assignment);
		PendingTraitValues = null;
		AreTraitValuesChanged = false;
		IsChanged = false;
	}

	public void Remove() => editor.Remove(this);

	/// <summary>
	/// Keeps the start. An end before the start is accepted here and makes the editor invalid.
	/// </summary>
	public void SetEnd(DateTimeOffset end) => SetRange(new(Range.Start, end));

	public void SetRange(DateTimeOffsetRange range)
	{
		Range = range;
		Update();
	}

	public void SetStart(DateTimeOffset start) => SetRange(new(start, Range.End));

	public void SetSubject(IEntityScope subjectScope, Guid subjectId)
	{
		// Both are set before a single Update, so the editor never recomputes with a half-changed
		// subject.
		SubjectScope = subjectScope;
		SubjectId = subjectId;
		Update();
	}
}
