using System.Text.Json.Nodes;
using Tachyon.Data;

namespace Tachyon.Services.Folios;

static class FolioGrindstone4Views
{
    /// <summary>
    /// Trait ids the import maps older fields onto; the two notes traits are optional.
    /// </summary>
    internal sealed record Traits
    {
        public required IReadOnlyDictionary<Guid, Guid> AttributeTraitIds { get; init; }

        public required Guid CompleteTraitId { get; init; }

        public required Guid DueTraitId { get; init; }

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
    /// Outcome of an import: the views made, which ones alert, and the names of views and columns
    /// that could not be carried over.
    /// </summary>
    internal sealed record Translation
    {
        public IReadOnlyList<PresetUserView> Views { get; init; }

        public IReadOnlyDictionary<Guid, bool> ViewAlerting { get; init; }

        public IReadOnlyList<string> ViewsLeftBehind { get; init; }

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
    private sealed class Context(Traits traits, IReadOnlyDictionary<Guid, string> gFields)
    {
        private Grindstone4ViewType type;
        private IEntityScope scope = null!;
        private Traits traits = traits;
        private IReadOnlyDictionary<Guid, string> gFields = gFields;
        /// <summary>
        /// A fixed instant far past any real time, usable where a date formula needs a value for an
        /// open end.
        /// </summary>
        private static readonly IFormulaNode farFuture = Formula.Constant(new DateTimeOffset(2131, 10, 12, 22, 0, 0, TimeSpan.Zero));
        /// <summary>
        /// Renames the older headers, keyed by view type and header key; the same key can map
        /// differently per type, as ViewOrder does here for both Person and WorkItem.
        /// </summary>
        private static readonly IReadOnlyDictionary<(Grindstone4ViewType Type, string HeaderKey), string> headers = new Dictionary<(Grindstone4ViewType, string), string>
        {
            [(Grindstone4ViewType.Person, "ActiveTimeSlice")] = "Is Active",
            [(Grindstone4ViewType.Person, "IndicateWhenActive")] = "Is Alerting",
            [(Grindstone4ViewType.Person, "ViewOrder")] = "Display Order",
            [(Grindstone4ViewType.TimeSlice, "Assignment:TimeRange:End")] = "End",
            [(Grindstone4ViewType.TimeSlice, "Assignment:WorkItem")] = "Item",
            [(Grindstone4ViewType.TimeSlice, "AssignmentDuration")] = "Time Spent Assignments",
            [(Grindstone4ViewType.TimeSlice, "AssignmentEnd")] = "Time Spent Assignments End",
            [(Grindstone4ViewType.TimeSlice, "RemovedDuration")] = "Time Spent Removed",
            [(Grindstone4ViewType.TimeSlice, "RemovedEnd")] = "Time Spent Removed End",
            [(Grindstone4ViewType.WorkItem, "Duration")] = "Time Spent",
            [(Grindstone4ViewType.WorkItem, "IndicateWhenActive")] = "Is Alerting",
            [(Grindstone4ViewType.WorkItem, "NotesText")] = "Item Notes",
            [(Grindstone4ViewType.WorkItem, "ViewOrder")] = "Display Order"
        };

        /// <summary>
        /// Limits rows to those belonging to the perspective person.
        /// </summary>
        private IFormulaNode Mine
        {
            get
            {
                var id = scope[new Trait(traits.PerspectivePersonId)];
                // When the subject has an identity, the subject itself also counts as mine if it
                // is that person, compared by building a trait scope for its id.
                if (scope.Subject is IIdentified identified)
                    return Formula.Or(id, scope.New(new Trait(traits.PerspectivePersonId), identified.Id) == id);
                else
                    return id;
            }
        }

        private static IFormulaNode Now { get; } = Formula.StaticReference("Formulæ.Now");

        /// <summary>
        /// Time slice views nested under an assignment in a work item view, or under a time range
        /// in a person view, have to be read through the time slice; otherwise the subject is used
        /// as it is.
        /// </summary>
        private IFormulaNode TimeSliceSubject
        {
            get
            {
                var timeSliceView = scope["View"];
                if ((type, timeSliceView) is (Grindstone4ViewType.WorkItem, ["Assignment", ..]) or (Grindstone4ViewType.Person, ["TimeRange", ..]))
                    return scope.For<TimeSlice>(scope.Subject);
                else
                    return scope.Subject;
            }
        }
    }
}
