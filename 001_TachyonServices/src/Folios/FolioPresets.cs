using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using Autofac;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;
using Tachyon.Services.Graph;

namespace Tachyon.Services.Folios;

static partial class FolioPresets
{
    /// <summary>
    /// Trait lookups for every preset section use this one set of subject types, so folio and
    /// work-item traits come back from the same query.
    /// </summary>
    static readonly IReadOnlySet<BuiltInType> subjectBuiltInTypes =
        new HashSet<BuiltInType> { BuiltInType.Folio, BuiltInType.Person, BuiltInType.ShiftRotation,
                                   BuiltInType.WorkGroup, BuiltInType.WorkItem, BuiltInType.Workstation };

    /// <summary>
    /// Builds a preset document from the live workspace, sanitizes it, then attaches the faults
    /// found in the sanitized copy. The Id is always left empty, so callers assign identity.
    /// </summary>
    public static async Task<PresetDocument> ReadAsync(IDynamoCore dynamoCore, IDataStore dataStore, Guid personId,
                                                       Func<Guid, bool> isWorkItemCarried,
                                                       string name, string? description, DateTimeOffset created)
    {
        var folios = await dynamoCore.GetEntitiesAsync(e => e.Type.BuiltIn == BuiltInType.Folio).ConfigureAwait(false);
        var listValues = await dataStore.ListValues.ToListAsync().ConfigureAwait(false);
        var listValueTrait = dynamoCore.GetTrait(Trait.Dynamo.SharedEntityPropertyName);
        var listValueById = new Dictionary<Guid, ListValue>();
        foreach (var listValue in listValues)
        {
            // List values with no name/key entry on the shared trait are left out here, and so
            // they are also left out of the document's ListValues below.
            if (listValueTrait.TryGetNameKeyValueForEntity(listValue.Id) is { HasValue: true } nameKeyValue)
                listValueById[listValue.Id] = new ListValue(nameKeyValue.Value.NameKey, nameKeyValue.Value.Name);
        }
        var folioTraits = await dynamoCore.GetTraitsAsync(subjectBuiltInTypes).ConfigureAwait(false);
        var folioTraitValues = new Dictionary<Guid, IReadOnlyDictionary<Guid, ITraitValue>>();
        foreach (var _folio in folios)
        {
            // Each iteration copies the loop variable into a local before the awaited call.
            var folio = _folio;
            // Only traits that hold a value for this entity are recorded, so a missing key means
            // "no value" rather than a default.
            folioTraitValues[folio.Id] = await ValuesAsync(folio, folioTraits.Select(nft => dynamoCore.GetTrait(nft.Id))).ConfigureAwait(false);
        }
        var workItemAttributes = await dynamoCore.GetEntitiesAsync(e => e.Type.BuiltIn == BuiltInType.WorkItem).ConfigureAwait(false);
        // Uses the same subject type set as the folio traits, so this returns the same traits
        // again. The combined trait list below can therefore repeat ids, and FaultFinder keeps the
        // first of each.
        var workItemTraits = await dynamoCore.GetTraitsAsync(subjectBuiltInTypes).ConfigureAwait(false);
        var workItemTraitValues = new Dictionary<Guid, IReadOnlyDictionary<Guid, ITraitValue>>();
        foreach (var _workItem in workItemAttributes)
        {
            var workItem = _workItem;
            workItemTraitValues[workItem.Id] = await ValuesAsync(workItem, workItemTraits.Select(nft => dynamoCore.GetTrait(nft.Id))).ConfigureAwait(false);
        }
        async Task<IReadOnlyDictionary<Guid, ITraitValue>> ValuesAsync(IDynamoEntity entity, IEnumerable<IDynamoTrait> applicableTraits)
        {
            var values = new Dictionary<Guid, ITraitValue>();
            foreach (var trait in applicableTraits)
            {
                // Results whose Exists flag is false are skipped. A stored value is kept even when
                // it is null.
                if (await dynamoCore.CreateValueQuery(trait, entity).GetValueAsync().ConfigureAwait(false) is { Exists: true } query)
                    values[trait.Id] = query.Value!;
            }
            return values;
        }
        async Task<IReadOnlyList<PresetViewColumn>> ColumnsAsync(Guid viewId)
        {
            var columns = new List<PresetViewColumn>();
            await foreach (var (id, header, formula) in await dataStore.ExecuteCommandAsync(new GetViewColumns(viewId)).ConfigureAwait(false))
            {
                // Rows with an empty id are dropped rather than exported as columns with no
                // identity.
                if (id != Guid.Empty)
                    columns.Add(new PresetViewColumn(header, formula));
            }
            return columns;
        }
        // Returns the first work-item filter only. When no work-item filter exists, the result is
        // (null, false, empty), which counts as "no filter" and not as a fault.
        async Task<(IFormulaNode? Filter, bool FilterNotRepresentable, IReadOnlyList<Guid> UnmappedTraitIds)> FilterOfAsync(Guid viewId, IReadOnlyList<PresetViewColumn> columns)
        {
            foreach (var (type, pattern, settingValue) in await dataStore.ExecuteCommandAsync(new GetViewFilter(viewId)).ConfigureAwait(false))
            {
                if (type != FilterType.WorkItem) continue;
                var (node, unmappedTraitIds) = CodableFilterMapper.ToNode(pattern, columns);
                // If the pattern cannot be mapped, the raw setting text is kept as a literal so
                // the document still shows something. It is then flagged as not representable, as
                // it also is when any trait id failed to map.
                return (node ?? new TextLiteralNode(settingValue ?? ""),
                        node is null || unmappedTraitIds.Count > 0 || unmappedTraitIds.Contains(Guid.Empty),
                        unmappedTraitIds);
            }
            return (null, false, []);
        }
        var traits = new List<Trait>();
        foreach (var traitId in folioTraits.Select(t => t.Id).Concat(workItemTraits.Select(t => t.Id)))
        {
            // Traits with a null or empty name are skipped, since an unnamed trait cannot be
            // matched by name on import.
            if (dynamoCore.GetTrait(traitId) is { Name: string traitName and not "" } trait)
                traits.Add(new Trait(trait.Id, traitName, (DataType)trait.Value.Type.BuiltIn, trait.IsBuiltIn));
        }
        var system = new List<PresetSystemView>();
        var userViews = new Dictionary<Guid, string>();
        await foreach (var (id, viewName) in await dataStore.ExecuteCommandAsync(new GetAllViewNames()).ConfigureAwait(false))
        {
            if (id != Guid.Empty)
                userViews[id] = viewName;
        }
        foreach (var domain in ViewsViewModel.SystemViewDomains)
        {
            var eitherType = ViewsViewModel.SystemViewDefinitions[domain];
            // Only domains whose definition is a type-name string have a stored system view; the
            // other domains are skipped.
            if (eitherType is not string typeName)
                continue;
            var viewIdQuery = await dataStore.ExecuteCommandAsync(new FolioView.GetSystemViewIdByEntityType(typeName)).ConfigureAwait(false);
            var viewId = Guid.Empty;
            // If several ids come back, the last one wins. If none come back, the id stays empty,
            // and columns and filter are then read for Guid.Empty.
            await foreach (var candidateId in viewIdQuery)
                viewId = candidateId;
            var columns = await ColumnsAsync(viewId).ConfigureAwait(false);
            var (rowFilter, rowFilterNotRepresentable, _) = await FilterOfAsync(viewId, columns).ConfigureAwait(false);
            system.Add(new PresetSystemView
            {
                Domain = domain is Type t ? t.Name : ((EntityTypeDomain)domain).Type.Name,
                ColumnSetMode = EntityWorkspace.Default.GetColumnSetMode(domain) is { } mode ? mode.ToString() : null,
                RowFilter = rowFilter,
                RowFilterNotRepresentable = rowFilterNotRepresentable,
                Columns = columns
            });
        }
        // Nothing in this method adds to this set, so the named-formula part of TimingFormulas is
        // empty and only per-kind defaults are exported.
        var visibleTimingFormulaIds = new HashSet<Guid>();
        var userViewList = new List<PresetUserView>();
        foreach (var (userViewId, userViewName) in userViews)
            userViewList.Add(new PresetUserView()
            {
                Name = userViewName,
                Columns = await ColumnsAsync(userViewId).ConfigureAwait(false)
            });
        var scope = FolioLifetimeScopeManager.Default.GetLifetimeScope(dynamoCore);
        var timingFormulaManager = scope.Resolve<ITimingFormulaManager>();
        var defaultTemporalModel = await dataStore.GetDefaultTemporalModelAsync().ConfigureAwait(false);
        // A missing temporal model is read as "reconciliation off" for both flags.
        var reconciliationEnabled = defaultTemporalModel?.ReconciliationEnabled ?? false;
        var peerReconciliationEnabled = defaultTemporalModel?.PeerReconciliationEnabled ?? false;
        var statusDefinitions = new List<StatusDefinition>();
        await foreach (var status in dataStore.ExecuteCommandAsync(new GetAllStatusDefinitions()).ConfigureAwait(false))
            statusDefinitions.Add(await StatusDefinitionSerialization.SerializeAsync(dynamoCore, status.Id, status.Name, status.Definition).ConfigureAwait(false));
        var formulaPatterns = new List<FormulaPattern>();
        await foreach (var pattern in dynamoCore.FormulaPatternProcessor.GetPatternsAsync().ConfigureAwait(false))
            formulaPatterns.Add(new FormulaPattern(pattern.Name, pattern.Description, pattern.TargetType.Id, pattern.SourceFormula));
        var actionDefinitions = new List<ActionDefinition>();
        await foreach (var action in dataStore.ExecuteCommandAsync(new GetAllActionDefinitions()).ConfigureAwait(false))
            actionDefinitions.Add(action);
        var actionPatterns = new List<ActionPattern>();
        await foreach (var pattern in dynamoCore.ActionPatternProcessor.GetPatternsAsync().ConfigureAwait(false))
            actionPatterns.Add(new ActionPattern(pattern.Name, pattern.Description, pattern.TargetType.Id, pattern.Action));
        var document = new PresetDocument
        {
            Id = Guid.Empty,
            Name = name,
            Description = string.IsNullOrWhiteSpace(description) ? null : description.Trim(),
            CreatedPersonId = personId,
            Created = created,
            Locales = PresetLocales.GetBundles(),
            Traits = traits,
            ListValues = listValues.Where(pl => listValueById.ContainsKey(pl.Id)).Select(pl => new ListValue(listValueById[pl.Id].Key, listValueById[pl.Id].Name)).ToList(),
            System = system,
            UserViews = userViewList,
            TimingFormulas = [.. FolioTimingFormulaManager.Kinds
                                                          .Select(k => (Kind: k,
                                                                        Name: timingFormulaManager.GetDefinitionsByKind(k).FirstOrDefault(d => d.Id == timingFormulaManager.GetDefaultFormulaId(k))?.Name,
                                                                        Formula: timingFormulaManager.GetFormula(timingFormulaManager.GetDefaultFormulaId(k))))
                                                          .Where(df => df.Name is not null && df.Formula is not null)
                                                          .Select(df => new PresetTimingFormula(df.Kind, df.Name!, null, df.Formula!))
                                                          .Concat(
                                                              visibleTimingFormulaIds.Select(id =>
                                                              {
                                                                  // Ids whose definition or formula is gone turn into
                                                                  // null here and are removed by OfType below.
                                                                  var definition = timingFormulaManager.GetDefinition(id);
                                                                  var formula    = timingFormulaManager.GetFormula(id);
                                                                  return (definition, formula) switch
                                                                  {
                                                                      (not null, not null) =>
                                                                          new PresetTimingFormula(definition.Kind, definition.Name,
                                                                              definition.DisplayDataType.HasValue ? (DataType)definition.DisplayDataType : null,
                                                                              formula),
                                                                      _ => (PresetTimingFormula?)null
                                                                  };
                                                              }).OfType<global::Tachyon.Data.PresetTimingFormula>())],
            Conventions = new PresetConventions
            {
                ListsAsLinkedCollections = !dataStore.SavingPreferences.InLine,
                Reconciliation = reconciliationEnabled
                                     ? peerReconciliationEnabled ? PresetReconciliationScope.Peer : PresetReconciliationScope.Series
                                     : PresetReconciliationScope.Disabled
            },
            StatusDefinitions = statusDefinitions,
            FormulaPatterns = formulaPatterns,
            ActionDefinitions = actionDefinitions,
            ActionPatterns = actionPatterns
        };

        // Faults are computed against the sanitized document, not the raw one, so the reported ids
        // match what gets shared.
        var canonicalDocument = document.Sanitized();

        var faults = new FaultFinder(canonicalDocument, FormulaChecker.Default,
                RuntimeFormulaFunctionCatalog.Default).Find();
        // Faults replace any that the sanitized document already carried, not add to them.
        return canonicalDocument with { Faults = [.. faults] };
    }

    sealed partial class CheckingContext(IReadOnlyDictionary<Guid, Trait> traits, IReadOnlyDictionary<Guid, DataType> traitDataTypes) : IFormulaCheckingContext;

    sealed partial class FaultFinder
    {
        /// <summary>
        /// Precomputes the lookup sets that formulas in the document may legally reference.
        /// Anything outside them is reported as unknown.
        /// </summary>
        public FaultFinder(PresetDocument document, IFormulaChecker checker, IRuntimeFormulaFunctionCatalog functions)
        {
            this.document = document;
            this.checker = checker;
            this.functions = functions;
            columnIds = [.. document.System.SelectMany(v => v.Columns).Concat(document.UserViews.SelectMany(v => v.Columns)).Select(c => c.Id)
                                  .Where(c => c != Guid.Empty)];
            // With ExcludingBuiltIn the user set is allowed; otherwise the full set is allowed.
            // Domains without a set contribute nothing.
            entityIds = [.. document.System.Select(v => v.ColumnSetMode == nameof(EntityColumnSetMode.ExcludingBuiltIn)
                                                        ? FolioService.SetFor(v.Domain, FolioSetKind.User) ?? Guid.Empty
                                                        : FolioService.SetFor(v.Domain, FolioSetKind.All) ?? Guid.Empty)
                                      .Where(id => id != Guid.Empty)];
            faults = [];
            listValues = document.ListValues.ToDictionary(listValue => listValue.Id, listValue => new ListValue(listValue.Key, listValue.Name));
            statusNames = document.StatusDefinitions.Where(d => d.Id != Guid.Empty).ToDictionary(d => d.Id, d => d.Name);
            systemViewDomains = [.. document.System.Select(v => v.Domain)];
            // Duplicate trait ids are reduced to their first occurrence, because ToDictionary
            // would throw on a repeated key.
            traits = document.Traits.GroupBy(t => t.Id).ToDictionary(g => g.Key, g => g.First());
            viewColumns = [];
            foreach (var view in document.System.Concat<IPresetView>(document.UserViews))
            {
                var columns = view.Columns.Where(c => c.Id != Guid.Empty).ToList();
                // Only views with an id and at least one identified column are indexed. When two
                // views share an id, the first one is kept.
                if (columns.Count > 0 && view.Id is { } id && id != Guid.Empty && !viewColumns.ContainsKey(id)) viewColumns[id] = columns;
            }
            // Only user views are named here. That means only user-view references become
            // FormulaForbidsViewReference faults; system views never do.
            viewNames = document.UserViews.Where(v => v.Id is { } id && id != Guid.Empty).ToDictionary(v => v.Id!.Value, v => v.Name);
            workItemIds = [.. document.System.SelectMany(v => v.Columns.Select(c => c.Formula).Concat([v.RowFilter])).OfType<IPresetWorkItemFormulaNode>()
                                      .Select(n => n.WorkItemId).Where(id => id != Guid.Empty)];
        }

        readonly PresetDocument document;
        readonly IFormulaChecker checker;
        readonly IRuntimeFormulaFunctionCatalog functions;
        readonly HashSet<Guid> columnIds;
        readonly HashSet<Guid> entityIds;
        readonly List<PresetFault> faults;
        readonly Dictionary<Guid, ListValue> listValues;
        readonly Dictionary<Guid, string> statusNames;
        readonly HashSet<object> systemViewDomains;
        readonly Dictionary<Guid, Trait> traits;
        readonly Dictionary<Guid, IReadOnlyList<PresetViewColumn>> viewColumns;
        readonly Dictionary<Guid, string> viewNames;
        readonly HashSet<Guid> workItemIds;

        /// <summary>
        /// Order of checks: views, then status definitions, timing formulas and actions. Faults are
        /// appended in that order and never deduplicated.
        /// </summary>
        public List<PresetFault> Find()
        {
            foreach (var view in document.System)
            {
                CheckColumns(view.Columns);
                CheckFilter(view.RowFilterNotRepresentable, view.RowFilter);
            }
            foreach (var view in document.UserViews)
            {
                CheckColumns(view.Columns);
                CheckFilter(view.RowFilterNotRepresentable, view.RowFilter);
            }
            foreach (var definition in document.StatusDefinitions)
                CheckStatus(definition);
            foreach (var definition in document.TimingFormulas)
                CheckTiming(definition.Kind, definition.Name, definition.DisplayDataType, definition.Formula);
            foreach (var definition in document.ActionDefinitions)
                CheckAction(definition.Action, null);
            return faults;
        }

        void CheckColumns(IReadOnlyList<PresetViewColumn> columns)
        {
            foreach (var column in columns)
            {
                // An unrepresentable formula takes precedence, so the raw node is checked instead
                // of the mapped one.
                var node = column.UnrepresentableFormula ?? (IFormulaNode?)column.Formula;
                if (node is not null) Check(node);
            }
        }

        void CheckFilter(bool notRepresentable, IFormulaNode? node)
        {
            // An unrepresentable filter is reported once and not checked any further, since its
            // node is only a literal placeholder.
            if (notRepresentable) faults.Add(new PresetFault(PresetFaultCode.ViewFilterUnrepresentable));
            else if (node is not null) Check(node);
        }

        void CheckStatus(StatusDefinition d) => CheckTiming(d.Kind, d.Name, d.DisplayDataType, d.Formula);

        /// <summary>
        /// The display type is only compared when Check returns true and inference produces a type.
        /// A null display is never checked.
        /// </summary>
        void CheckTiming(TimingFormulaKind kind, string? name, DataType? display, IFormulaNode? formula)
        {
            if (name is not null && TimingFormulaManager.IsReservedName(name))
                faults.Add(new PresetFault(PresetFaultCode.ReservedTimingFormulaName, 0,
                    $"{name} ({(kind == TimingFormulaKind.Action ? "action" : "status")} formula)"));
            // A missing formula ends the check here, so the display type is not looked at.
            if (formula is null) { faults.Add(new PresetFault(PresetFaultCode.FormulaMissing)); return; }
            if (Check(formula) && display is not null && FormulaTypeInference.Infer(formula,
                    new CheckingContext(traits, traits.ToDictionary(pair => pair.Key, pair => pair.Value.Type))) is ({ DataType: { } t }, _) && t != display)
                faults.Add(new PresetFault(PresetFaultCode.TimingFormulaDisplayDataType, 0,
                    $"{display} (formula is of type {t})"));
        }

        /// <summary>
        /// Recurses through edge candidates, each with its own match, and through the fallback with
        /// no match. A null candidate or fallback counts as FormulaMissing.
        /// </summary>
        void CheckAction(ActionData? action, IFormulaNode? match)
        {
            if (action is null) { faults.Add(new PresetFault(PresetFaultCode.FormulaMissing)); return; }
            foreach (var candidate in action.EdgeCandidates)
                CheckAction(candidate.Action, candidate.Match);
            if (action is CompositeEdgeScriptActionData composite && composite.Chain.Length == 0)
                faults.Add(new PresetFault(PresetFaultCode.EdgeActionEmpty, 0));
            // This adds one EdgeScriptStageEmpty fault for every stage, whatever the stage
            // contains.
            for (var stage = 0; stage < (action is CompositeEdgeScriptActionData cs ? cs.EdgeScriptStages.Length : 0); stage++)
                faults.Add(new PresetFault(PresetFaultCode.EdgeScriptStageEmpty, stage));
            if (action is ObserveActionData observe && observe.ObservationTypeId != Guid.Empty &&
                traits.TryGetValue(observe.ObservationTypeId, out var observationType) && observationType.Type != DataType.Nullable)
                faults.Add(new PresetFault(PresetFaultCode.EdgeObserveTypeInvalid, 0, $"{observationType.Name} (declared type: {observationType.Type})"));
            CheckAction(action.Fallback, null);
            if (action is PreemptiveActionData pre)
            {
                // Empty-name faults only apply to ids found in the status list. An unknown
                // non-empty id raises nothing.
                if (pre.RegisteredStatusId == Guid.Empty) faults.Add(new PresetFault(PresetFaultCode.ActionStatusUnset));
                else if (statusNames.TryGetValue(pre.RegisteredStatusId, out var regName) && regName.Length == 0)
                    faults.Add(new PresetFault(PresetFaultCode.ActionStatusEmptyName, 0, "would register"));
                if (pre.RevokedStatusId == Guid.Empty) faults.Add(new PresetFault(PresetFaultCode.ActionStatusUnset));
                else if (statusNames.TryGetValue(pre.RevokedStatusId, out var revName) && revName.Length == 0)
                    faults.Add(new PresetFault(PresetFaultCode.ActionStatusEmptyName, 0, "would revoke"));
            }
            if (action is StandingActionData standing)
            {
                if (traits.TryGetValue(standing.ValueTraitId, out var valueTrait))
                {
                    if (match is not null)
                    {
                        // The subject type comes from the match formula. Only "Folio" and
                        // "WorkItem" are compared; any other subject type passes.
                        var subjectType = TraitGraph.SourceSubjectType(match, new TypeInferenceContext());
                        if (subjectType == "Folio" && valueTrait.Subject.BuiltIn is not (BuiltInType.Folio or BuiltInType.Person))
                            faults.Add(new PresetFault(PresetFaultCode.ActionStandingSubjectMismatch, 0,
                                $"{valueTrait.Name} does not attach to {subjectType}"));
                        else if (subjectType == "WorkItem" && valueTrait.Subject.BuiltIn is not BuiltInType.WorkItem)
                            faults.Add(new PresetFault(PresetFaultCode.ActionStandingSubjectMismatch, 0,
                                $"{valueTrait.Name} does not attach to {subjectType}"));
                    }
                }
                if (standing.Value is not null) Check(standing.Value);
                if (action is RecordActionData { Subject: { } subject }) CheckSubject(subject, match);
            }
            switch (action)
            {
                case DecidedEdgeActionData decided:
                    if (decided.DecisionTypeId == Guid.Empty) faults.Add(new PresetFault(PresetFaultCode.EdgeDecisionTypeUnset, 0));
                    else if (traits.TryGetValue(decided.DecisionTypeId, out var decisionType) && decisionType.Type != DataType.Enumeration)
                        faults.Add(new PresetFault(PresetFaultCode.EdgeDecisionTypeInvalid, 0));
                    // Reports an invalid value when the list value is missing under an enumeration
                    // decision type, or when its name differs from the type's name.
                    if (decided.DecisionListValueId == Guid.Empty) faults.Add(new PresetFault(PresetFaultCode.EdgeDecisionValueUnset, 0));
                    else if (decided.DecisionTypeId != Guid.Empty && traits.TryGetValue(decided.DecisionTypeId, out var dt) && dt.Type == DataType.Enumeration &&
                             !listValues.TryGetValue(decided.DecisionListValueId, out var dl) ||
                             (traits.TryGetValue(decided.DecisionTypeId, out dt) && dt.Type == DataType.Enumeration && listValues.TryGetValue(decided.DecisionListValueId, out dl) &&
                              dl.Name != dt.Name))
                        faults.Add(new PresetFault(PresetFaultCode.EdgeDecisionValueInvalid, 0));
                    if (decided.DecisionDescriptor is not null) Check(decided.DecisionDescriptor);
                    break;
            }
        }

        bool Check(IFormulaNode node) => Check(node, false);

        /// <summary>
        /// When probing is true, recursion into columns skips the cycle checks.
        /// </summary>
        bool Check(IFormulaNode node, bool probing)
        {
            // ToList takes a snapshot of each difference before faults are added.
            foreach (var id in node.Columns.Except(columnIds).ToList()) faults.Add(new PresetFault(PresetFaultCode.FormulaReferencesUnknownColumn, 0, id.ToString()));
            foreach (var id in node.Entities.Except(entityIds).ToList()) faults.Add(new PresetFault(PresetFaultCode.FormulaReferencesUnknownEntity, 0, id.ToString()));
            foreach (var id in node.WorkItems.Except(workItemIds).ToList()) faults.Add(new PresetFault(PresetFaultCode.FormulaReferencesUnknownWorkItem, 0, id.ToString()));
            var nodeViews = node.Columns
                .SelectMany(id => viewColumns.Where(p => p.Value.Any(c => c.Id == id)).Select(p => p.Key))
                .Distinct().Where(viewNames.ContainsKey).ToList();
            // References made through a column are reported in place of direct view references.
            // When none exist, the direct references are reported by name, or by raw id if no name
            // is known.
            if (nodeViews.Count > 0) foreach (var v in nodeViews) faults.Add(new PresetFault(PresetFaultCode.FormulaForbidsViewReference, 0, $"{viewNames[v]} (via column)"));
            else foreach (var v in node.Views.Select(id => viewNames.TryGetValue(id, out var name) ? name : id.ToString()).Distinct())
                faults.Add(new PresetFault(PresetFaultCode.FormulaForbidsViewReference, 0, v));
            // A single view reference is flagged only when no referenced column already belongs to
            // that view.
            if (node.View is { } r && r.ToString() is var rs && viewNames.ContainsKey(r) && !node.Columns.Any(id => viewColumns.TryGetValue(r, out var cs) && cs.Any(c => c.Id == id)))
            {
                faults.Add(new PresetFault(PresetFaultCode.FormulaForbidsViewReference, 0,
                    viewNames.TryGetValue(r, out var name) ? name : rs));
            }
            var patternIdsArrayBuilder = ImmutableArray.CreateBuilder<Guid>();
            LabelPatternIdCollector.Visit(node, patternIdsArrayBuilder);
            var patternIds = patternIdsArrayBuilder.ToImmutableHashSet();
            var formulaPatternArrayBuilder = ImmutableDictionary.CreateBuilder<Guid, FormulaPatternContainer>();
            var stack = new Stack<FormulaPatternExpander.VisitFrame>();
            // Only patterns whose labels occur in this node are expanded. The builders are rebuilt
            // on every call.
            foreach (var fp in document.FormulaPatterns) FormulaPatternExpander.TryAddNode(patternIds, formulaPatternArrayBuilder, stack, null, fp.TargetTypeId, fp.Formula);
            var formulaPatterns = formulaPatternArrayBuilder.ToImmutable();
            var ctx = new CheckingContext(traits, traits.ToDictionary(pair => pair.Key, pair => pair.Value.Type));
            var expanded = FormulaPatternExpander.Default.Visit(node, formulaPatterns, ctx);
            var nameFaults = ReservedTimingFormulaNamesVisitor.Default.Visit(expanded);
            faults.AddRange(nameFaults);
            foreach (var column in expanded.Sources<ColumnFormulaNodeBase>())
            {
                Check(column.Column, probing);
                if (!probing) CheckCycles(Probe(column.Column, ctx, column.Column.Label), column.Column.Label, false);
            }
            foreach (var pattern in expanded.Sources<LabelFormulaNode>())
            {
                foreach (var column in pattern.Columns)
                {
                    Check(column.Column, probing);
                    if (!probing) CheckCycles(Probe(column.Column, ctx, column.Column.Label), column.Column.Label, false);
                }
            }
            {
                var typeChecker = new FormulaNodeTypeChecker() { Context = ctx };
                typeChecker.Visit(expanded);
                foreach (var fault in typeChecker.Faults) faults.Add(new PresetFault(fault.Code, fault.Diagnostics));
            }
            foreach (var error in checker.Check(expanded, ctx)) faults.Add(new PresetFault(PresetFaultCode.FormulaList, diagnostics: error.ToString()));
            // checker.Check runs a second time here. The return value is true when faults were
            // found.
            return nameFaults.Length > 0 || checker.Check(expanded, ctx).Length > 0;
        }

        void CheckSubject(RecordSubject subject, IFormulaNode? match)
        {
            // The subject entity has to be the full set of some system view's domain. Instance ids
            // are only limited for the TimeRange and ShiftRange domains.
            if (subject.EntityId != Guid.Empty && document.System.All(v => FolioService.SetFor(v.Domain, FolioSetKind.All) != subject.EntityId))
                faults.Add(new PresetFault(PresetFaultCode.ActionSubjectUnknownEntity, 0, subject.EntityId.ToString()));
            else if (subject.Id is { } instanceId && instanceId != Guid.Empty && subject.EntityId != Guid.Empty)
            {
                // First cannot throw here, because the branch above already proved that a matching
                // view exists.
                var domain = document.System.First(v => FolioService.SetFor(v.Domain, FolioSetKind.All) == subject.EntityId).Domain;
                if ((domain == nameof(TimeRange) && instanceId != TimeRange.PersonallyAssigned.IdValue && instanceId != TimeRange.SharedRange.IdValue) ||
                    (domain == nameof(ShiftRange) && instanceId != ShiftRange.Both.IdValue && instanceId != ShiftRange.PrimaryOnly.IdValue))
                    faults.Add(new PresetFault(PresetFaultCode.ActionSubjectEntityInstanceMismatch, 0, subject.EntityId.ToString()));
            }
            // Inherited subjects need a match whose source subject is a Person. Without a match,
            // nothing is checked.
            if (subject.Inherited && match is not null && TraitGraph.SourceSubjectType(match, new TypeInferenceContext()) != "Person")
                faults.Add(new PresetFault(PresetFaultCode.ActionInheritSubjectNotPerson));
        }
    }
}
