/*
 * Carries views from an older database over into preset user views. Translate walks the views in
 * order through one Context. For each view, the Context picks the entity scope from the view type,
 * turns the filters into an equality predicate and builds a fixed set of columns for that type. A
 * view that cannot be carried yields null and is recorded by name. The Context keeps the current
 * view's type and scope in fields that each call overwrites.
 */
using System.Text.Json.Nodes;
using Tachyon.Data;

namespace Tachyon.Services.Folios;

static class FolioGrindstone4Views
{
    /// <summary>
    /// Ids in the new workspace that the translation points at. Required members must be set when
    /// the record is made. The two notes traits may stay null, and then their notes column is not
    /// made.
    /// </summary>
    internal sealed record Traits
    {
        /// <summary>
        /// Maps an older attribute id to its trait id. An item filter on an attribute missing here
        /// leaves the whole view behind.
        /// </summary>
        public required IReadOnlyDictionary<Guid, Guid> AttributeTraitIds { get; init; }

        public required Guid CompleteTraitId { get; init; }

        public required Guid DueTraitId { get; init; }

        /// <summary>
        /// Filters on these attributes are never translated, even when a trait exists.
        /// </summary>
        public required IReadOnlySet<Guid> EnumeratedAttributeIds { get; init; }

        public required Guid EstimateTraitId { get; init; }

        public required IReadOnlyDictionary<Guid, Guid> ListNameTraitIds { get; init; }

        public required IReadOnlySet<Guid> ListValueIds { get; init; }

        public required Guid PersonNameTraitId { get; init; }

        public required Guid PerspectivePersonId { get; init; }

        public Guid? TimeSliceNotesTraitId { get; init; }

        public required Guid WorkItemNameTraitId { get; init; }

        public Guid? WorkItemNotesTraitId { get; init; }
    }

    /// <summary>
    /// The outcome of one Translate call; Views and ViewAlerting hold the same view ids.
    /// </summary>
    internal sealed record Translation
    {
        public IReadOnlyList<PresetUserView> Views { get; init; }

        public IReadOnlyDictionary<Guid, bool> ViewAlerting { get; init; }

        /// <summary>
        /// Names of views not carried over, in input order. A view dropped for a filter is listed
        /// here and also in ColumnsLeftBehind.
        /// </summary>
        public IReadOnlyList<string> ViewsLeftBehind { get; init; }

        /// <summary>
        /// Holds one entry per dropped view, written as "view: attribute", or as the view name
        /// alone when the attribute's name is unknown. Only the view's first failing filter is
        /// recorded, because the view is abandoned there.
        /// </summary>
        public IReadOnlyList<string> ColumnsLeftBehind { get; init; }
    }

    private enum ValueKind
    {
        Boolean,
        DateTime,
        DayOfWeek,
        Float,
        Integer,
        Text,
        TimeSpan,
        Assignment,
        ListValue,
        Person,
        TimeSlice,
        Trait,
        WorkItem
    }

    private sealed record Property
    {
        public string Header { get; init; }

        public IFormulaNode Formula { get; init; }

        public ValueKind Kind { get; init; }

        public IFormulaNode? HasValue { get; init; }

        public IFormulaNode? Ordering { get; init; }
    }

    /// <summary>
    /// Translates views imported from the older database into preset views; the view type and scope
    /// are set per view before the members below are read.
    /// </summary>
    /// <summary>
    /// Translates the older views: item, person and period views with text filters come over; any
    /// other view is left behind by name.
    /// </summary>
    internal static Translation Translate(Traits traits, IReadOnlyDictionary<Guid, string> attributeNames, IReadOnlyList<Grindstone4View> views)
    {
        // One Context serves every view and keeps per-view state, so the views are translated one
        // after another.
        var context = new Context(traits, attributeNames);
        var translated = new List<PresetUserView>();
        var viewsLeftBehind = new List<string>();
        var columnsLeftBehind = new List<string>();
        foreach (var view in views)
        {
            if (context.Translate(view, columnsLeftBehind) is { } userView)
                translated.Add(userView);
            else
                viewsLeftBehind.Add(view.Name);
        }
        // Every translated view starts out not alerting. ToDictionary throws on a repeated key, so
        // the translated views need distinct ids.
        return new Translation { Views = translated, ViewAlerting = translated.ToDictionary(view => view.Id, _ => false), ViewsLeftBehind = viewsLeftBehind, ColumnsLeftBehind = columnsLeftBehind };
    }

    private sealed class Context(Traits traits, IReadOnlyDictionary<Guid, string> attributeNames)
    {
        /// <summary>
        /// The preset view for an older view, or null when it cannot be carried over.
        /// </summary>
        public PresetUserView? Translate(Grindstone4View view, List<string> columnsLeftBehind)
        {
            // Set first so that the header lookups below read this view's type.
            type = view.Type;
            BuiltInType builtInType;
            switch (view.Type)
            {
                case Grindstone4ViewType.Item: builtInType = BuiltInType.WorkItem; break;
                case Grindstone4ViewType.Person: builtInType = BuiltInType.Person; break;
                case Grindstone4ViewType.Period: builtInType = BuiltInType.TimeSlice; break;
                // A view of any other type returns null without adding to columnsLeftBehind.
                default: return null;
            }
            scope = new BuiltInEntityScope(builtInType);
            var conditions = new List<IFormulaNode>();
            // A filter is kept only on an item view, on a non-enumerated attribute that has a
            // trait, with exactly one value and an EqualTo operation once the CaseInsensitive flag
            // is masked off. For example, EqualTo with CaseInsensitive passes, but EqualTo with
            // two values fails. Any filter on a person or period view fails, so those views come
            // over only when they have no filters.
            foreach (var filter in view.Filters)
            {
                // Only an equality with one value on a text attribute of the items can be said as a formula.
                if (view.Type is not Grindstone4ViewType.Item || !traits.AttributeTraitIds.TryGetValue(filter.AttributeId, out var traitId) || traits.EnumeratedAttributeIds.Contains(filter.AttributeId) || (filter.Operation & ~Grindstone4FilterOperation.CaseInsensitive) is not Grindstone4FilterOperation.EqualTo || filter.Values.Count is not 1)
                {
                    columnsLeftBehind.Add(attributeNames.TryGetValue(filter.AttributeId, out var field) ? $"{view.Name}: {field}" : view.Name);
                    return null;
                }
                // Each kept filter becomes the condition that the trait's value equals the
                // filter's single text.
                conditions.Add(new FormulaFunctionCallNode(FormulaFunction.Equal, [TraitValue(traitId), new FormulaStringNode(filter.Values[0])]));
            }
            var columns = new List<PresetViewColumn>();
            // Each column gets a fresh id, so the same view translated twice gets different column
            // ids. The view itself keeps the older view's id.
            void Column(string name, IFormulaNode display) => columns.Add(new PresetViewColumn { Id = Guid.NewGuid(), Name = name, Display = display });
            switch (view.Type)
            {
                case Grindstone4ViewType.Item:
                    Column("Name", TraitValue(traits.WorkItemNameTraitId));
                    // "Time Spent" sums the range length over the item's time slices.
                    Column(headers[(type, "Duration")], new FormulaFunctionCallNode(FormulaFunction.Sum, [new FormulaSubjectNode(new BuiltInTraitSubject(BuiltInType.TimeSlice)), new FormulaFormulaNode(new FormulaIntrinsicValueNode(IntrinsicValue.TimeSliceRangeLength))]));
                    if (traits.WorkItemNotesTraitId is Guid workItemNotesTraitId)
                        Column(headers[(type, "NotesText")], TraitValue(workItemNotesTraitId));
                    break;
                case Grindstone4ViewType.Person:
                    Column("Name", TraitValue(traits.PersonNameTraitId));
                    break;
                // Only period views reach this branch, since other types returned earlier.
                default:
                    Column("Start", new FormulaIntrinsicValueNode(IntrinsicValue.TimeSliceRangeStart));
                    Column(headers[(type, "Assignment:TimeRange:End")], new FormulaIntrinsicValueNode(IntrinsicValue.TimeSliceRangeEnd));
                    if (traits.TimeSliceNotesTraitId is Guid timeSliceNotesTraitId)
                        Column("Notes", TraitValue(timeSliceNotesTraitId));
                    break;
            }
            // The predicate is true when there are no conditions, the lone condition when there is
            // one, and an And of all of them otherwise; two kept filters give And(c1, c2).
            // ColumnOrder follows the order in which the columns were added.
            return new PresetUserView
            {
                Id = view.Id,
                Name = view.Name,
                EntityScope = scope,
                Predicate = conditions.Count switch { 0 => new FormulaBooleanNode(true), 1 => conditions[0], _ => new FormulaFunctionCallNode(FormulaFunction.And, conditions) },
                Columns = columns,
                ColumnOrder = [.. columns.Select(column => column.Id)]
            };
        }

        /// <summary>
        /// Builds the formula that reads a trait's value by its id; the filters and the columns
        /// both use it.
        /// </summary>
        static IFormulaNode TraitValue(Guid traitId) => new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, traitId)]);

        /// <summary>
        /// Per-view state that Translate overwrites on each call; scope stays null until the first
        /// call.
        /// </summary>
        private Grindstone4ViewType type;
        private IEntityScope scope = null!;
        private Traits traits = traits;
        private IReadOnlyDictionary<Guid, string> attributeNames = attributeNames;
        private static readonly IFormulaNode farFuture = new FormulaDateTimeNode(new DateTimeOffset(2131, 10, 12, 22, 0, 0, TimeSpan.Zero));
        /// <summary>
        /// Renames the older headers, keyed by view type and header key; the same key can map
        /// differently per type, as ViewOrder does here for both Person and Item.
        /// </summary>
        private static readonly IReadOnlyDictionary<(Grindstone4ViewType Type, string HeaderKey), string> headers = new Dictionary<(Grindstone4ViewType, string), string>
        {
            [(Grindstone4ViewType.Person, "ActiveTimeSlice")] = "Is Active",
            [(Grindstone4ViewType.Person, "IndicateWhenActive")] = "Is Alerting",
            [(Grindstone4ViewType.Person, "ViewOrder")] = "Display Order",
            [(Grindstone4ViewType.Period, "Assignment:TimeRange:End")] = "End",
            [(Grindstone4ViewType.Period, "Assignment:WorkItem")] = "Item",
            [(Grindstone4ViewType.Period, "AssignmentDuration")] = "Time Spent Assignments",
            [(Grindstone4ViewType.Period, "AssignmentEnd")] = "Time Spent Assignments End",
            [(Grindstone4ViewType.Period, "RemovedDuration")] = "Time Spent Removed",
            [(Grindstone4ViewType.Period, "RemovedEnd")] = "Time Spent Removed End",
            [(Grindstone4ViewType.Item, "Duration")] = "Time Spent",
            [(Grindstone4ViewType.Item, "IndicateWhenActive")] = "Is Alerting",
            [(Grindstone4ViewType.Item, "NotesText")] = "Item Notes",
            [(Grindstone4ViewType.Item, "ViewOrder")] = "Display Order"
        };

        private IFormulaNode Mine
        {
            get
            {
                var id = new FormulaFunctionCallNode(FormulaFunction.Person, [new FormulaGuidNode(BuiltInType.Person, traits.PerspectivePersonId)]);
                // A person is mine when it is that person; an assignment when its person is.
                if (type is Grindstone4ViewType.Person)
                    return new FormulaFunctionCallNode(FormulaFunction.Equal, [new FormulaIntrinsicValueNode(IntrinsicValue.PersonId), new FormulaGuidNode(BuiltInType.Person, traits.PerspectivePersonId)]);
                else
                    return new FormulaFunctionCallNode(FormulaFunction.Equal, [new FormulaIntrinsicValueNode(IntrinsicValue.AssignmentPerson), id]);
            }
        }

        /// <summary>
        /// Period views have to be read through the time slice; otherwise the view's scope is used
        /// as it is.
        /// </summary>
        private IFormulaNode TimeSliceSubject
        {
            get
            {
                if (type is Grindstone4ViewType.Period)
                    return new FormulaSubjectNode(new BuiltInTraitSubject(BuiltInType.TimeSlice));
                else
                    return new FormulaEntityScopeNode(scope);
            }
        }
    }
}
