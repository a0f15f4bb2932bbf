/*
 * Turns a workspace snapshot into a preset document and examines preset documents for list-value
 * uses and faults. ReadAsync reads the data store's snapshot once and copies traits, list values,
 * carried work items, views, statuses, timing formulas, patterns and actions into a
 * PresetDocument, using the given person's view perspectives and person settings. FindReferences
 * and FaultFinder both walk the document's formulas through FaultFinder.References, which yields
 * the (kind, id) pairs a formula names. FaultFinder builds lookup sets of the preset's own ids in
 * its constructor, then Find checks each formula against them and hands the rest to the formula
 * checker through a CheckingContext built from the preset's traits.
 */
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using Autofac;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios;

static partial class FolioPresets
{
    /// <summary>
    /// Builds a preset document from the workspace as the person has it: traits, list values, the
    /// work items carried, views, statuses, timing formulas, patterns and actions.
    /// </summary>
    public static async Task<PresetDocument> ReadAsync(IDynamoCore dynamoCore, IDataStore dataStore, Guid personId,
                                                       Func<Guid, bool> isWorkItemCarried,
                                                       string name, string? description, DateTimeOffset created)
    {
        // Every later value in the document comes from this one snapshot; the data store is not
        // read again.
        var snapshot = await dataStore.ReadSnapshotAsync().ConfigureAwait(false);
        // Traits from all CreateTraits change sets are flattened in snapshot order without
        // removing repeated ids; FaultFinder later keeps only the first trait of each id.
        var traits = snapshot.ChangeSets.OfType<CreateTraits>().SelectMany(changeSet => changeSet.Traits).ToList();
        var listValues = snapshot.ChangeSets.OfType<CreateListValues>().SelectMany(changeSet => changeSet.ListValues).ToList();
        // Only work items the predicate accepts are carried. If it accepts none, WorkItems is
        // empty and any formula naming a work item is later reported by FaultFinder as unknown.
        var workItems = snapshot.ChangeSets.OfType<CreateWorkItems>().SelectMany(changeSet => changeSet.WorkItems).Where(workItem => isWorkItemCarried(workItem.Id)).ToList();
        var system = new List<PresetSystemView>();
        var userViewList = new List<PresetUserView>();
        // Each view lands in at most one list: system views always go to SystemViews, non-system
        // views only when their domain is an EntityScopeViewDomain, and other non-system views are
        // left out of the document.
        foreach (var view in snapshot.Views)
        {
            // The orderings and column orders are the person's own.
            var perspective = view.Perspectives.FirstOrDefault(perspective => perspective.PersonId == personId);
            // Columns are built before the branch because both view kinds carry them. When the
            // person has no perspective on the view, Ordering and ColumnOrder become null and
            // OrderingDescending false.
            var columns = view.Columns.Select(column => new PresetViewColumn { Id = column.Id, Name = column.Name, Display = column.Display }).ToList();
            // For a system view the domain is spread over EntityScope, TraitSubject and
            // IsActiveAssignments; each as-cast yields null when the domain is of another type.
            if (view.IsSystem)
                system.Add(new PresetSystemView
                {
                    Id = view.Id,
                    Name = view.Name,
                    EntityScope = (view.Domain as EntityScopeViewDomain)?.EntityScope,
                    TraitSubject = (view.Domain as TraitSubjectViewDomain)?.TraitSubject,
                    IsActiveAssignments = view.Domain is ActiveAssignmentsViewDomain,
                    Predicate = view.Predicate,
                    Visibility = view.Visibility,
                    Ordering = perspective?.OrderingFormula,
                    OrderingDescending = perspective?.OrderingDescending ?? false,
                    Columns = columns,
                    ColumnOrder = perspective?.OrderedColumnIds
                });
            else if (view.Domain is EntityScopeViewDomain { EntityScope: var entityScope })
                userViewList.Add(new PresetUserView
                {
                    Id = view.Id,
                    Name = view.Name,
                    EntityScope = entityScope,
                    Predicate = view.Predicate,
                    Visibility = view.Visibility,
                    IsAlertingByDefault = view.IsAlertingByDefault,
                    Ordering = perspective?.OrderingFormula,
                    OrderingDescending = perspective?.OrderingDescending ?? false,
                    Parameters = [.. view.Parameters.Select(parameter => new PresetViewParameter { Id = parameter.Id, Name = parameter.Name, DataType = parameter.DataType, TraitId = parameter.TraitId })],
                    Columns = columns,
                    ColumnOrder = perspective?.OrderedColumnIds
                });
        }
        // A person id that is not in the snapshot leaves person null, so the person-specific
        // fields below fall back to empty dictionaries, an empty tile list and a null switch view.
        var person = snapshot.People.FirstOrDefault(person => person.Id == personId);
        // Absent metadata keys give null instead of throwing, so each convention is optional.
        Guid? Metadatum(WorkspaceMetadatumKey key) => snapshot.Metadata.TryGetValue(key, out var value) ? value : null;
        // A null or whitespace-only description is stored as null and any other one is trimmed, so
        // "  Sprint  " becomes "Sprint".
        var document = new PresetDocument
        {
            FormatVersion = PresetDocument.CurrentFormatVersion,
            Name = name,
            Description = string.IsNullOrWhiteSpace(description) ? null! : description.Trim(),
            Created = created,
            BasedOn = snapshot.PresetLineage,
            Traits = traits,
            ListValues = listValues,
            WorkItems = workItems,
            SystemViews = system,
            UserViews = userViewList,
            TimingFormulas = snapshot.TimingFormulas,
            DefaultTimingFormulaIds = person?.TimingFormulas ?? new Dictionary<TimingFormulaKind, Guid>(),
            Conventions = new PresetConventions
            {
                PersonNameTraitId = Metadatum(WorkspaceMetadatumKey.PersonNameTraitId),
                TraitFieldDisplayOrderTraitId = Metadatum(WorkspaceMetadatumKey.TraitFieldDisplayOrderTraitId),
                TraitFieldNameTraitId = Metadatum(WorkspaceMetadatumKey.TraitFieldNameTraitId),
                TraitSelectionNameTraitId = Metadatum(WorkspaceMetadatumKey.TraitSelectionNameTraitId),
                WorkItemNameTraitId = Metadatum(WorkspaceMetadatumKey.WorkItemNameTraitId)
            },
            Statuses = snapshot.Statuses,
            StatusAlerting = person?.StatusAlerting ?? new Dictionary<Guid, bool>(),
            ViewAlerting = person?.ViewAlerting ?? new Dictionary<Guid, bool>(),
            SwitchViewId = person?.SwitchViewId,
            DashboardTiles = person?.DashboardTiles ?? [],
            DefaultWorkSchedule = snapshot.DefaultWorkSchedule,
            FormulaPatterns = snapshot.FormulaPatterns,
            Actions = snapshot.Actions,
            ActionPatterns = snapshot.ActionPatterns
        };
        return document;
    }

    /// <summary>
    /// The uses of the preset's list values across its views, statuses, timing formulas, actions and
    /// patterns, with the place of each in words.
    /// </summary>
    internal static IReadOnlyList<PresetReference> FindReferences(PresetDocument document)
    {
        // A null ListValues list counts as empty, which makes every list-value reference below
        // unmatched.
        var listValueIds = (document.ListValues ?? []).Select(listValue => listValue.Id).ToHashSet();
        var references = new List<PresetReference>();
        // Skips null formulas. The Distinct call means a formula that names the same list value
        // twice yields one reference, while the same list value in two columns of one view yields
        // two, one per column.
        void Find(IFormulaNode? formula, PresetReferrerKind kind, Guid referrerId, string referrerName, Guid? partId = null, string? partName = null)
        {
            if (formula is null)
                return;
            // Only pairs whose kind is ListValue and whose id belongs to the preset are kept;
            // references to other kinds or foreign ids are ignored here.
            foreach (var (_, id) in FaultFinder.References(formula).Where(reference => reference.Kind is BuiltInType.ListValue && listValueIds.Contains(reference.Id)).Distinct())
                references.Add(new PresetReference { EntityType = BuiltInType.ListValue, EntityId = id, ReferrerKind = kind, ReferrerId = referrerId, ReferrerName = referrerName, ReferrerPartId = partId, ReferrerPartName = partName });
        }
        // Only UserViews are walked here; SystemViews add no references.
        foreach (var view in document.UserViews ?? [])
        {
            Find(view.Predicate, PresetReferrerKind.ViewPredicate, view.Id, view.Name);
            Find(view.Visibility, PresetReferrerKind.ViewVisibility, view.Id, view.Name);
            Find(view.Ordering, PresetReferrerKind.ViewOrdering, view.Id, view.Name);
            // Column references carry the column id and name as the part, so the place can be
            // named down to the column.
            foreach (var column in view.Columns ?? [])
                Find(column.Display, PresetReferrerKind.ViewColumn, view.Id, view.Name, column.Id, column.Name);
        }
        // Timing formulas, statuses and formula patterns are referrers in their own right and
        // carry no part.
        foreach (var timingFormula in document.TimingFormulas ?? [])
            Find(timingFormula.Formula, PresetReferrerKind.TimingFormula, timingFormula.Id, timingFormula.Name);
        foreach (var status in document.Statuses ?? [])
        {
            Find(status.Formula, PresetReferrerKind.StatusFormula, status.Id, status.Name);
            Find(status.Visibility, PresetReferrerKind.StatusVisibility, status.Id, status.Name);
        }
        foreach (var pattern in document.FormulaPatterns ?? [])
            Find(pattern.Root, PresetReferrerKind.FormulaPattern, pattern.Id, pattern.Name);
        foreach (var action in document.Actions ?? [])
        {
            // A missing Target makes the argument null, which Find skips.
            Find(action.Target?.Formula, PresetReferrerKind.ActionTarget, action.Id, action.Name);
            Find(action.Predicate, PresetReferrerKind.ActionPredicate, action.Id, action.Name);
            // Each write is told apart by its TraitId as part id, with no part name.
            foreach (var write in action.Writes ?? [])
                Find(write.Value, PresetReferrerKind.ActionValue, action.Id, action.Name, write.TraitId);
        }
        foreach (var pattern in document.ActionPatterns ?? [])
        {
            // Action patterns use one referrer kind for the predicate and the writes; only the
            // part id distinguishes a write.
            Find(pattern.Predicate, PresetReferrerKind.ActionPattern, pattern.Id, pattern.Name);
            foreach (var write in pattern.Writes ?? [])
                Find(write.Value, PresetReferrerKind.ActionPattern, pattern.Id, pattern.Name, write.TraitId);
        }
        // Order follows the walk: user views, timing formulas, statuses, formula patterns,
        // actions, action patterns.
        return references;
    }

    sealed partial class CheckingContext(IReadOnlyDictionary<Guid, Trait> traits, IReadOnlyDictionary<Guid, DataType> traitDataTypes) : IFormulaCheckingContext
    {
        /// <summary>
        /// Empty unless set through init; Check sets it to the view's parameters for user views.
        /// </summary>
        public IReadOnlyDictionary<Guid, DataType> Parameters { get; init; } = new Dictionary<Guid, DataType>();

        /// <summary>
        /// Unknown ids give null rather than throwing, for parameters, trait data types and trait
        /// subjects alike.
        /// </summary>
        public DataType? GetParameterDataType(Guid parameterId) => Parameters.TryGetValue(parameterId, out var dataType) ? dataType : null;

        public DataType? GetTraitDataType(Guid traitId) => traitDataTypes.TryGetValue(traitId, out var dataType) ? dataType : null;

        public ITraitSubject? GetTraitSubject(Guid traitId) => traits.TryGetValue(traitId, out var trait) ? trait.Subject : null;
    }

    /// <summary>
    /// Finds the faults of a preset: formulas naming traits, list values, work items or view
    /// parameters the preset does not have, and formulas that do not check.
    /// </summary>
    internal sealed partial class FaultFinder
    {
        /// <summary>
        /// Precomputes the lookup sets that formulas in the document may legally reference.
        /// Anything outside them is reported as unknown.
        /// </summary>
        public FaultFinder(PresetDocument document, IFormulaChecker checker)
        {
            this.document = document;
            this.checker = checker;
            faults = [];
            // A null list in the document is treated as empty for list values, traits and work
            // items.
            listValueIds = [.. (document.ListValues ?? []).Select(listValue => listValue.Id)];
            // Duplicate trait ids are reduced to their first occurrence, because ToDictionary
            // would throw on a repeated key.
            traits = (document.Traits ?? []).GroupBy(t => t.Id).ToDictionary(g => g.Key, g => g.First());
            workItemIds = [.. (document.WorkItems ?? []).Select(workItem => workItem.Id)];
        }

        readonly PresetDocument document;
        readonly IFormulaChecker checker;
        /// <summary>
        /// Created once per finder. Find appends to it and returns it, so a second Find on the same
        /// finder appends the same faults again.
        /// </summary>
        readonly List<PresetFault> faults;
        readonly HashSet<Guid> listValueIds;
        readonly Dictionary<Guid, Trait> traits;
        readonly HashSet<Guid> workItemIds;

        /// <summary>
        /// Order of checks: views, then status definitions, timing formulas and actions. Faults are
        /// appended in that order and never deduplicated.
        /// </summary>
        public List<PresetFault> Find()
        {
            // The index builds a path-like location; for example the third column of the second
            // system view is reported at "$.SystemViews[1].Columns[2].Display".
            foreach (var (view, index) in (document.SystemViews ?? []).Select((view, index) => (view, index)))
            {
                // System views pass no parameters, so a bare id in their formulas fails the null
                // case in Check and is reported as an unknown view parameter.
                CheckColumns($"$.SystemViews[{index}]", view.Columns, null);
                CheckFilter($"$.SystemViews[{index}]", view.Predicate, null);
            }
            foreach (var (view, index) in (document.UserViews ?? []).Select((view, index) => (view, index)))
            {
                // A null Parameters list gives an empty dictionary. Two parameters with the same
                // id make ToDictionary throw.
                var parameters = (view.Parameters ?? []).ToDictionary(parameter => parameter.Id, parameter => parameter.DataType);
                CheckColumns($"$.UserViews[{index}]", view.Columns, parameters);
                CheckFilter($"$.UserViews[{index}]", view.Predicate, parameters);
            }
            // Statuses, timing formulas and actions follow the views, keeping the order described
            // on Find.
            foreach (var (definition, index) in (document.Statuses ?? []).Select((definition, index) => (definition, index)))
                CheckStatus($"$.Statuses[{index}]", definition);
            foreach (var (definition, index) in (document.TimingFormulas ?? []).Select((definition, index) => (definition, index)))
                CheckTiming($"$.TimingFormulas[{index}]", definition.Formula);
            foreach (var (definition, index) in (document.Actions ?? []).Select((definition, index) => (definition, index)))
                CheckAction($"$.Actions[{index}]", definition);
            return faults;
        }

        /// <summary>
        /// A null column list gives no checks.
        /// </summary>
        void CheckColumns(string location, IReadOnlyList<PresetViewColumn>? columns, IReadOnlyDictionary<Guid, DataType>? parameters)
        {
            foreach (var (column, index) in (columns ?? []).Select((column, index) => (column, index)))
                Check($"{location}.Columns[{index}].Display", column.Display, parameters);
        }

        void CheckFilter(string location, IFormulaNode? node, IReadOnlyDictionary<Guid, DataType>? parameters)
        {
            // The filter is optional; its location always ends in ".Predicate".
            if (node is not null) Check($"{location}.Predicate", node, parameters);
        }

        void CheckStatus(string location, StatusDefinition definition)
        {
            // The status formula is checked unconditionally, while the visibility formula only
            // when present.
            Check($"{location}.Formula", definition.Formula, null);
            if (definition.Visibility is not null) Check($"{location}.Visibility", definition.Visibility, null);
        }

        void CheckTiming(string location, IFormulaNode? formula)
        {
            // A missing formula ends the check here.
            if (formula is null) { faults.Add(new PresetFault { Location = $"{location}.Formula", Problem = "the formula is missing", ValidInstead = [] }); return; }
            // Reached only with a formula present, so a timing entry gets either the
            // missing-formula fault or the faults of Check.
            Check($"{location}.Formula", formula, null);
        }

        void CheckAction(string location, ActionDefinition action)
        {
            // Predicate and target formula are optional and checked only when present.
            if (action.Predicate is not null) Check($"{location}.Predicate", action.Predicate, null);
            if (action.Target?.Formula is not null) Check($"{location}.Target.Formula", action.Target.Formula, null);
            foreach (var (write, index) in (action.Writes ?? []).Select((write, index) => (write, index)))
            {
                // An unknown written trait is reported with every trait id of the preset as a
                // valid alternative. The value is still checked afterwards, so one write can add
                // faults at both its TraitId and its Value.
                if (!traits.ContainsKey(write.TraitId))
                    faults.Add(new PresetFault { Location = $"{location}.Writes[{index}].TraitId", Problem = $"the action writes a trait the preset does not have ({write.TraitId})", ValidInstead = [.. traits.Keys.Select(id => id.ToString())] });
                Check($"{location}.Writes[{index}].Value", write.Value, null);
            }
        }

        /// <summary>
        /// Reports the ids the formula names that the preset does not have, then, when there are
        /// none, whether the formula checks. The result is true when faults were found.
        /// </summary>
        bool Check(string location, IFormulaNode node, IReadOnlyDictionary<Guid, DataType>? parameters)
        {
            // The count taken here lets the method tell whether this call added faults.
            var count = faults.Count;
            foreach (var (kind, id) in References(node))
            {
                // A null kind is a bare id and is known only when the view has a parameter with
                // that id. Built-in kinds other than Trait, ListValue and WorkItem are always
                // unknown.
                var known = kind switch
                {
                    BuiltInType.Trait => traits.ContainsKey(id),
                    BuiltInType.ListValue => listValueIds.Contains(id),
                    BuiltInType.WorkItem => workItemIds.Contains(id),
                    null => parameters?.ContainsKey(id) is true,
                    _ => false
                };
                // The kind is formatted with its enum name, for example "names a Trait the preset
                // does not have (…)". Only unknown traits get the preset's trait ids as
                // alternatives.
                if (!known)
                    faults.Add(new PresetFault { Location = location, Problem = $"the formula names {(kind is null ? "a view parameter" : $"a {kind}")} the preset does not have ({id})", ValidInstead = kind is BuiltInType.Trait ? [.. traits.Keys.Select(traitId => traitId.ToString())] : [] });
            }
            // The checker runs only when this call found no unknown ids. Its context is built
            // fresh each time, mapping each trait id to its data type, with an empty parameter set
            // when none is given.
            if (faults.Count == count && checker.Check(node, new CheckingContext(traits, traits.ToDictionary(pair => pair.Key, pair => pair.Value.DataType)) { Parameters = parameters ?? new Dictionary<Guid, DataType>() }) is { IsValid: false } check)
                faults.Add(new PresetFault { Location = location, Problem = $"the formula does not check ({Faulted(check)})", ValidInstead = [] });
            // True only for faults added by this call, not for faults from earlier checks.
            return faults.Count > count;
        }

        /// <summary>
        /// Returns the node's own fault when it has one; otherwise it descends depth-first and
        /// takes the first invalid argument's fault. With no invalid argument, FirstOrDefault gives
        /// the enum's default value.
        /// </summary>
        static FormulaCheckFault Faulted(FormulaCheck check) =>
            check.Fault is not FormulaCheckFault.None ? check.Fault : check.Arguments.Where(argument => !argument.IsValid).Select(Faulted).FirstOrDefault();

        /// <summary>
        /// The ids a formula names, with their kinds; a bare id is a view parameter.
        /// </summary>
        internal static IEnumerable<(BuiltInType? Kind, Guid Id)> References(IFormulaNode node) => node switch
        {
            FormulaFunctionCallNode call => call.Parameters.SelectMany(References),
            FormulaFormulaNode formula => References(formula.Value),
            FormulaGuidNode { Guid: var id } guid when id != Guid.Empty => [(guid.BuiltInType, id)],
            FormulaSubjectNode { Value: TraitTraitSubject subject } => [(BuiltInType.Trait, subject.TraitId)],
            FormulaEntityScopeNode { Value: TraitEntityScope scope } => [(BuiltInType.Trait, scope.TraitId)],
            _ => []
        };
    }
}
