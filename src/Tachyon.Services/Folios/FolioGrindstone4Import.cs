/*
 * Converts a Grindstone4Database into a Plan: a copy of the preset with translated views and
 * updated conventions, plus an ordered list of change sets that create the database's content. IDs
 * of people, items, periods, attributes and enumeration values carry over as the new entities'
 * IDs, once EnsureDistinctIds has rejected any repeats. Traits the preset's conventions already
 * define are reused; any other trait is created and collected in traits. Views are translated by
 * FolioGrindstone4Views.Translate, and the views and columns it could not carry over are passed
 * through in the plan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tachyon.Data;
using Tachyon.Services.Dynamo;

namespace Tachyon.Services.Folios;

/// <summary>
/// Converting the content of a Grindstone 4 database into a preset to restore in a clean folio.
/// </summary>
internal static class FolioGrindstone4Import {
    /// <summary>
    /// A duplicated source ID means the database is corrupt, so the records are refused.
    /// </summary>
    internal static void EnsureDistinctIds<T>(IEnumerable<T> records, Func<T, Guid> idOf, string kind) {
        // HashSet.Add returns false on a repeat, so the first duplicated ID throws, naming the
        // kind and the ID. An empty sequence passes.
        var ids = new HashSet<Guid>();
        foreach (var record in records)
            if (!ids.Add(idOf(record)))
                throw new System.IO.InvalidDataException($"the database has more than one {kind} {idOf(record)}");
    }
    /// <summary>
    /// Plans the import of a database into a workspace set up from the preset: the database's
    /// person is the workspace's person, its people, items, attributes and periods become people,
    /// work items, traits, list values, assignments and time slices, and its views become user views
    /// of the preset where they can.
    /// </summary>
    internal static Plan CreatePlan(Grindstone4Database database, PresetDocument preset) {
        EnsureDistinctIds(database.People, person => person.Id, "person");
        EnsureDistinctIds(database.Items, item => item.Id, "item");
        EnsureDistinctIds(database.Periods, period => period.Id, "period");
        EnsureDistinctIds(database.Attributes, attribute => attribute.Id, "attribute");
        EnsureDistinctIds(database.EnumerationValues, value => value.Id, "enumeration value");
        var none = new Dictionary<Guid, ITraitValue>();
        var traits = new List<Trait>();
        // A new trait is named by its Field Name (the preset's convention), when the preset has one.
        Guid TraitFor(Guid? presetTraitId, ITraitSubject subject, DataType dataType, string name) {
            // A preset trait is reused only when the ID is given and the preset contains it. A
            // given ID the preset lacks still becomes the new trait's ID; with no ID, a new one is
            // generated.
            if (presetTraitId is Guid id && preset.Traits.Any(trait => trait.Id == id))
                return id;
            // The Field Name value is set only when the preset's conventions name a field name
            // trait. Otherwise the trait gets the shared empty dictionary.
            var trait = new Trait(presetTraitId ?? Guid.NewGuid(), subject, dataType, preset.Conventions?.TraitFieldNameTraitId is Guid fieldNameTraitId ? new Dictionary<Guid, ITraitValue> { [fieldNameTraitId] = new StringTraitValue(DataType.SingleLineText, name) } : none);
            traits.Add(trait);
            return trait.Id;
        }
        var personNameTraitId = TraitFor(preset.Conventions?.PersonNameTraitId, new BuiltInTraitSubject(BuiltInType.Person), DataType.SingleLineText, "Person Name");
        var workItemNameTraitId = TraitFor(preset.Conventions?.WorkItemNameTraitId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.SingleLineText, "Name");
        var workItemNotesTraitId = TraitFor(null, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.MultiLineText, "Work Item Notes");
        var timeSliceNotesTraitId = TraitFor(null, new BuiltInTraitSubject(BuiltInType.TimeSlice), DataType.MultiLineText, "Time Slice Notes");
        // Each attribute becomes a work item trait: a list value trait when enumerated, and
        // multi-line text otherwise.
        var attributeTraitIds = database.Attributes.ToDictionary(attribute => attribute.Id, attribute => TraitFor(null, new BuiltInTraitSubject(BuiltInType.WorkItem), attribute.IsEnumerated ? DataType.ListValue : DataType.MultiLineText, attribute.Name));
        // Example: an enumerated attribute named Priority gets a Priority trait and a Priority
        // Name trait, whose subject is the Priority trait. That second trait holds each list
        // value's label.
        var listNameTraitIds = database.Attributes.Where(attribute => attribute.IsEnumerated).ToDictionary(attribute => attribute.Id, attribute => TraitFor(null, new TraitTraitSubject(attributeTraitIds[attribute.Id]), DataType.SingleLineText, $"{attribute.Name} Name"));
        // Each enumeration value keeps its ID as a list value under its attribute's trait. An
        // AttributeId that is unknown, or belongs to an attribute that is not enumerated, makes
        // the dictionary lookup throw KeyNotFoundException.
        var listValues = database.EnumerationValues.Select(value => new ListValue(value.Id, attributeTraitIds[value.AttributeId], new Dictionary<Guid, ITraitValue> { [listNameTraitIds[value.AttributeId]] = new StringTraitValue(DataType.SingleLineText, value.Name) })).ToList();
        var people = database.People.Select(person => new Person(person.Id, new Dictionary<Guid, ITraitValue> { [personNameTraitId] = new StringTraitValue(DataType.SingleLineText, person.Name) })).ToList();
        var workItems = database.Items.Select(item => {
            var values = new Dictionary<Guid, ITraitValue> { [workItemNameTraitId] = new StringTraitValue(DataType.SingleLineText, item.Name) };
            if (item.Notes is { Length: > 0 } notes)
                values[workItemNotesTraitId] = new StringTraitValue(DataType.MultiLineText, notes);
            // Only values of known attributes are copied. An enumeration value ID becomes a Guid
            // value, and otherwise the text is used, with null becoming empty. A later value for
            // the same attribute overwrites an earlier one.
            foreach (var value in database.AttributeValues.Where(value => value.ItemId == item.Id && attributeTraitIds.ContainsKey(value.AttributeId)))
                values[attributeTraitIds[value.AttributeId]] = value.EnumerationValueId is Guid listValueId ? new GuidTraitValue(listValueId) : new StringTraitValue(DataType.MultiLineText, value.Text ?? "");
            return new WorkItem(item.Id, values);
        }).ToList();
        // One assignment for each person and item that share an interest or a period.
        var assignmentIds = database.Interests.Select(interest => (interest.PersonId, interest.ItemId)).Concat(database.Periods.Select(period => (period.PersonId, period.ItemId))).Distinct().ToDictionary(pair => pair, _ => Guid.NewGuid());
        var assignments = assignmentIds.Select(pair => new Assignment(pair.Value, pair.Key.ItemId, pair.Key.PersonId, none)).ToList();
        // Each period keeps its ID as a time slice. Its (person, item) pair is always among the
        // assignment keys, since every period's pair was added above.
        var timeSlices = database.Periods.Select(period => new TimeSlice(period.Id, assignmentIds[(period.PersonId, period.ItemId)], new DateTimeOffsetRange(period.Start, period.End), period.Notes is { Length: > 0 } notes ? new Dictionary<Guid, ITraitValue> { [timeSliceNotesTraitId] = new StringTraitValue(DataType.MultiLineText, notes) } : none)).ToList();
        // Each change set refers only to entities created by the ones before it: list values to
        // traits, assignments to people and work items, time slices to assignments.
        var changeSets = new List<IDynamoChangeSet> { new CreateTraits(traits), new CreateListValues(listValues), new CreatePeople(people), new CreateWorkItems(workItems), new CreateAssignments(assignments, []), new CreateTimeSlices(timeSlices) };
        // The periods still being timed go on being timed by their people.
        foreach (var period in database.Periods.Where(period => database.PeriodsTiming.Contains(period.Id)))
            changeSets.Add(new UpdatePersonTimingTimeSlice(period.PersonId, null, period.Id));
        var translation = FolioGrindstone4Views.Translate(new FolioGrindstone4Views.Traits {
            AttributeTraitIds = attributeTraitIds, CompleteTraitId = Guid.Empty, DueTraitId = Guid.Empty, EnumeratedAttributeIds = listNameTraitIds.Keys.ToHashSet(), EstimateTraitId = Guid.Empty,
            ListNameTraitIds = listNameTraitIds, ListValueIds = listValues.Select(value => value.Id).ToHashSet(), PersonNameTraitId = personNameTraitId, PerspectivePersonId = database.PersonId,
            TimeSliceNotesTraitId = timeSliceNotesTraitId, WorkItemNameTraitId = workItemNameTraitId, WorkItemNotesTraitId = workItemNotesTraitId
        }, database.Attributes.ToDictionary(attribute => attribute.Id, attribute => attribute.Name), database.Views);
        // Checked after the plan is built: a database whose PersonId matches none of its people
        // throws.
        var personName = database.People.FirstOrDefault(person => person.Id == database.PersonId)?.Name ?? throw new System.IO.InvalidDataException("the database's person is not among its people");
        // The preset's user views are kept, with the translated ones appended. ToDictionary throws
        // ArgumentException if a translated alerting entry repeats a key already in the preset.
        // Conventions are set to the name traits actually used, starting from an empty set when
        // the preset has none.
        return new Plan(preset with { UserViews = [.. preset.UserViews, .. translation.Views], ViewAlerting = preset.ViewAlerting.Concat(translation.ViewAlerting).ToDictionary(), Conventions = (preset.Conventions ?? new()) with { PersonNameTraitId = personNameTraitId, WorkItemNameTraitId = workItemNameTraitId } }, personName, changeSets, translation.ViewsLeftBehind, translation.ColumnsLeftBehind);
    }
    /// <summary>
    /// What the importer will register – as a preset – for its confirmation.
    /// </summary>
    internal sealed record Plan(
        PresetDocument Preset,
        string PersonName,
        IReadOnlyList<IDynamoChangeSet> ChangeSets,
        IReadOnlyList<string> ViewsLeftBehind,
        IReadOnlyList<string> ColumnsLeftBehind);
}
