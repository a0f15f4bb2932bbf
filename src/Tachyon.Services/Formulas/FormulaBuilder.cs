using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Epiforge.Extensions.Components;
using Tachyon.Data;

namespace Tachyon.Services.Formulas;

public class FormulaBuilder : PropertyChangeNotifier, IFormulaBuilder, INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    /// This maps each data type that stands for an entity to its built-in type. Other data types
    /// have no entry.
    /// </summary>
    private static readonly IReadOnlyDictionary<DataType, BuiltInType> entityTypesByDataType = new Dictionary<DataType, BuiltInType>
    {
        [DataType.Person] = BuiltInType.Person,
        [DataType.WorkItem] = BuiltInType.WorkItem,
        [DataType.Assignment] = BuiltInType.Assignment,
        [DataType.TimeSlice] = BuiltInType.TimeSlice,
        [DataType.Trait] = BuiltInType.Trait,
        [DataType.ListValue] = BuiltInType.ListValue
    };

    private static readonly IReadOnlyList<BuiltInType> entityTypes = entityTypesByDataType.Values.ToList();

    /// <summary>
    /// These are the parameter types that take an entity or a trait.
    /// </summary>
    private static readonly HashSet<FormulaFunctionOverloadParameterType> entityParameterTypes = [
        FormulaFunctionOverloadParameterType.PersonEntity, FormulaFunctionOverloadParameterType.WorkItemEntity, FormulaFunctionOverloadParameterType.AssignmentEntity,
        FormulaFunctionOverloadParameterType.TimeSliceEntity, FormulaFunctionOverloadParameterType.TraitEntity, FormulaFunctionOverloadParameterType.ListValueEntity,
        FormulaFunctionOverloadParameterType.Trait
    ];

    /// <summary>
    /// This is a fixed id used for exemplar nodes, so they do not clash with real ids.
    /// </summary>
    private static readonly Guid exemplarId = new("3df50ac5-2d0e-4280-8cfb-2a69c629637b");

    private static readonly HashSet<FormulaFunctionOverloadParameterType> intrinsicValueParameterTypes = [
        FormulaFunctionOverloadParameterType.IntrinsicValue,
        FormulaFunctionOverloadParameterType.AssignmentIntrinsicValue,
        FormulaFunctionOverloadParameterType.PersonIntrinsicValue,
        FormulaFunctionOverloadParameterType.TimeSliceIntrinsicValue,
        FormulaFunctionOverloadParameterType.TraitIntrinsicValue,
        FormulaFunctionOverloadParameterType.WorkItemIntrinsicValue
    ];

    /// <summary>
    /// These are placeholder nodes, one for each literal kind, used to try an overload before the
    /// user picks a value. The id placeholder has an empty id, which stands for an entity not chosen yet.
    /// </summary>
    private static readonly IReadOnlyList<IFormulaNode> literalExemplars = [
        new FormulaBooleanNode(false),
        new FormulaLongNode(0L),
        new FormulaFunctionCallNode(FormulaFunction.DecimalLiteral, [new FormulaStringNode(string.Empty)]),
        new FormulaGuidNode(null, Guid.Empty),
        new FormulaStringNode(string.Empty),
        new FormulaFunctionCallNode(FormulaFunction.TimeSpanLiteral, [new FormulaLongNode(1L)]),
        new FormulaDoubleNode(0d),
        new FormulaDateTimeNode(DateTimeOffset.UnixEpoch),
        new FormulaDateTimeRangeNode(DateTimeOffset.UnixEpoch, DateTimeOffset.UnixEpoch),
        new FormulaTimeSpanNode(TimeSpan.Zero)
    ];

    /// <summary>
    /// These are the parameter types that a formula parameter can fill.
    /// </summary>
    private static readonly HashSet<FormulaFunctionOverloadParameterType> parameterParameterTypes = [
        FormulaFunctionOverloadParameterType.Normal,
        FormulaFunctionOverloadParameterType.Repeating,
        FormulaFunctionOverloadParameterType.Trailing,
        FormulaFunctionOverloadParameterType.Parameter,
        FormulaFunctionOverloadParameterType.AnyParameter
    ];

    /// <summary>
    /// These are the parameter types that take a plain literal value.
    /// </summary>
    private static readonly HashSet<FormulaFunctionOverloadParameterType> plainParameterTypes = [
        FormulaFunctionOverloadParameterType.Normal,
        FormulaFunctionOverloadParameterType.Repeating,
        FormulaFunctionOverloadParameterType.Trailing
    ];

    /// <summary>
    /// These are the parameter types that take a quoted formula.
    /// </summary>
    private static readonly HashSet<FormulaFunctionOverloadParameterType> quotedParameterTypes = [FormulaFunctionOverloadParameterType.QuotedFormula, FormulaFunctionOverloadParameterType.QuotedAssignmentFormula, FormulaFunctionOverloadParameterType.QuotedListValueFormula, FormulaFunctionOverloadParameterType.QuotedPersonFormula, FormulaFunctionOverloadParameterType.QuotedTimeSliceFormula, FormulaFunctionOverloadParameterType.QuotedTraitFormula, FormulaFunctionOverloadParameterType.QuotedWorkItemFormula];

    /// <summary>
    /// These are the data types a trait may have. Subject and DataType are not among them, although
    /// a formula can give them.
    /// </summary>
    private static readonly IReadOnlyList<DataType> traitDataTypes = [DataType.Id, DataType.SingleLineText, DataType.MultiLineText, DataType.Integer, DataType.Float, DataType.Decimal, DataType.DateTime, DataType.TimeSpan, DataType.DateTimeRange, DataType.Boolean, DataType.ListValue, DataType.Person, DataType.WorkItem, DataType.Assignment, DataType.TimeSlice, DataType.Trait];

    private static readonly HashSet<FormulaFunctionOverloadParameterType> traitParameterTypes = [
        FormulaFunctionOverloadParameterType.Trait, FormulaFunctionOverloadParameterType.AssignmentTrait, FormulaFunctionOverloadParameterType.ListValueTrait, FormulaFunctionOverloadParameterType.PersonTrait,
        FormulaFunctionOverloadParameterType.TimeSliceTrait, FormulaFunctionOverloadParameterType.TraitTrait, FormulaFunctionOverloadParameterType.WorkItemTrait
    ];

    private FormulaCheck check;

    private readonly IFormulaCheckingContext context;
    private IFormulaNode formula;
    private readonly FormulaChecker formulaChecker;
    private bool isComplete;
    private bool isValid;
    private readonly IReadOnlyDictionary<Guid, DataType> parameters;
    private readonly FormulaBuilderSlot root;
    private readonly Type? rootType;
    private readonly IRuntimeFormulaFunctionCatalog runtimeFormulaFunctionCatalog;

    public FormulaCheck Check
    {
        get => check;
        private set => SetBackedProperty(ref check, value);
    }

    public IFormulaNode Formula
    {
        get => formula;
        private set => SetBackedProperty(ref formula, value);
    }

    public bool IsComplete
    {
        get => isComplete;
        private set => SetBackedProperty(ref isComplete, value);
    }

    public bool IsRequired { get; }

    public bool IsValid
    {
        get => isValid;
        private set => SetBackedProperty(ref isValid, value);
    }

    public IFormulaBuilderSlot Root => root;

    /// <summary>
    /// Starts building from the options' formula, if any, in their context.
    /// </summary>
    public FormulaBuilder(FormulaBuilderOptions options, FormulaChecker formulaChecker, IRuntimeFormulaFunctionCatalog runtimeFormulaFunctionCatalog)
    {
        context = options.Context;
        parameters = options.Parameters;
        rootType = options.RootType;
        IsRequired = options.IsRequired;
        this.formulaChecker = formulaChecker;
        this.runtimeFormulaFunctionCatalog = runtimeFormulaFunctionCatalog;
        check = new() { Node = Placeholder };
        formula = null!;
        root = new(this, null, 0);
        if (options.Formula is { } initial)
            root.Place(initial);
        Update();
    }

    /// <summary>
    /// The node an empty slot stands as while the formula is checked; it checks as a value of
    /// unknown type.
    /// </summary>
    internal static IFormulaNode Placeholder { get; } = new FormulaGuidNode(null, Guid.Empty);

    /// <summary>
    /// Gets the keyword that names the entities (as an entity scope or subject) of a built-in type in
    /// formula text.
    /// </summary>
    public static string GetEntityScopeKeyword(BuiltInType builtInType) => builtInType switch
    {
        BuiltInType.Person => "People",
        _ => $"{builtInType}s"
    };

    /// <summary>
    /// Gets the name of a function in formula text.
    /// </summary>
    public static string GetIdentifier(FormulaFunction formulaFunction) => formulaFunction.ToString();

    /// <inheritdoc/>
    public string DescribeFunction(FormulaFunction formulaFunction) =>
        runtimeFormulaFunctionCatalog.FormulaFunctionDescriptions.TryGetValue(formulaFunction, out var description) ? description : formulaFunction.ToString();

    /// <summary>
    /// Whether a node (checked alone) could take the place of a slot.
    /// </summary>
    internal bool Accepts(FormulaBuilderSlot slot, IFormulaNode node)
    {
        var nodeCheck = formulaChecker.Check(node, context);
        return GetWanted(slot).Any(wanted => Fits(wanted, nodeCheck));
    }

    /// <summary>
    /// The overloads a function slot's arguments may be for.
    /// </summary>
    internal IReadOnlyList<IRuntimeFormulaFunctionOverload> GetOverloads(FormulaFunction formulaFunction) =>
        runtimeFormulaFunctionCatalog.FormulaFunctionOverloadsByFunction.GetValueOrDefault(formulaFunction, []);

    /// <summary>
    /// Gets the choices for a slot: what fits some parameter the slot may be for.
    /// </summary>
    internal IReadOnlyList<FormulaBuilderChoice> GetChoices(FormulaBuilderSlot slot)
    {
        var choices = new List<FormulaBuilderChoice>();
        foreach (var wanted in GetWanted(slot))
        {
            var parameterType = wanted.FormulaFunctionOverloadParameterType;
            if (quotedParameterTypes.Contains(parameterType))
                choices.Add(new() { Kind = FormulaBuilderChoiceKind.Quote });
            else if (parameterType is FormulaFunctionOverloadParameterType.Parameter or FormulaFunctionOverloadParameterType.AnyParameter)
                choices.AddRange(parameters.Keys.Select(parameterId => new FormulaBuilderChoice { Kind = FormulaBuilderChoiceKind.Parameter, ParameterId = parameterId }));
            else if (traitParameterTypes.Contains(parameterType))
                choices.AddRange(traitDataTypes.Where(dataType => FitsTrait(slot, dataType)).Select(dataType => new FormulaBuilderChoice { Kind = FormulaBuilderChoiceKind.Trait, TraitDataType = dataType }));
            else if (entityParameterTypes.Contains(parameterType))
                choices.AddRange(entityTypes.Where(entityType => Fits(wanted, new() { Node = Placeholder, ResultType = typeof(Guid), ResultEntityType = entityType })).Select(entityType => new FormulaBuilderChoice { Kind = FormulaBuilderChoiceKind.Entity, EntityType = entityType }));
            else if (intrinsicValueParameterTypes.Contains(parameterType))
                choices.AddRange(Enum.GetValues<IntrinsicValue>().Where(intrinsicValue => Fits(wanted, formulaChecker.Check(new FormulaIntrinsicValueNode(intrinsicValue), context))).Select(intrinsicValue => new FormulaBuilderChoice { Kind = FormulaBuilderChoiceKind.IntrinsicValue, IntrinsicValue = intrinsicValue }));
            if (!plainParameterTypes.Contains(parameterType))
                continue;
            foreach (var exemplar in literalExemplars)
                if (LiteralType(exemplar) is var literalType && Fits(wanted, new() { Node = exemplar, ResultType = literalType }))
                    choices.Add(new() { Kind = FormulaBuilderChoiceKind.Literal, LiteralType = literalType });
            foreach (var (formulaFunction, overloads) in runtimeFormulaFunctionCatalog.FormulaFunctionOverloadsByFunction)
                if (overloads.Any(overload => overload.ReturnTypeFromParameter is not null || Fits(wanted, new() { Node = Placeholder, ResultType = overload.ReturnType, ResultEntityType = FormulaChecker.GetEntityType(overload.DataType) })))
                    choices.Add(new() { Kind = FormulaBuilderChoiceKind.Function, Function = formulaFunction });
            foreach (var (parameterId, dataType) in parameters)
                if (FormulaPatternHole.ParameterFunctions.TryGetValue(dataType, out var parameterFunction) && Fits(wanted, formulaChecker.Check(new FormulaFunctionCallNode(parameterFunction, [new FormulaGuidNode(null, parameterId)]), context)))
                    choices.Add(new() { Kind = FormulaBuilderChoiceKind.Parameter, ParameterId = parameterId });
            foreach (var intrinsicValue in Enum.GetValues<IntrinsicValue>())
                if (Fits(wanted, formulaChecker.Check(new FormulaIntrinsicValueNode(intrinsicValue), context)))
                    choices.Add(new() { Kind = FormulaBuilderChoiceKind.IntrinsicValue, IntrinsicValue = intrinsicValue });
            foreach (var entityType in entityTypes)
            {
                if (Fits(wanted, new() { Node = Placeholder, ResultType = typeof(IEntityScope) }))
                    choices.Add(new() { Kind = FormulaBuilderChoiceKind.EntityScope, EntityType = entityType });
                if (Fits(wanted, new() { Node = Placeholder, ResultType = typeof(ITraitSubject) }))
                    choices.Add(new() { Kind = FormulaBuilderChoiceKind.Subject, EntityType = entityType });
            }
        }
        return [.. choices.Distinct()];
    }

    /// <summary>
    /// Gets the node a choice places in a slot; a trait or entity is placed as a placeholder until
    /// one is set, and a function or quote is placed by the slot itself.
    /// </summary>
    internal IFormulaNode? GetChoiceNode(FormulaBuilderSlot slot, FormulaBuilderChoice choice) => choice.Kind switch
    {
        FormulaBuilderChoiceKind.Literal => literalExemplars.First(exemplar => LiteralType(exemplar) == choice.LiteralType),
        FormulaBuilderChoiceKind.Parameter when GetWanted(slot).Any(wanted => wanted.FormulaFunctionOverloadParameterType is FormulaFunctionOverloadParameterType.Parameter or FormulaFunctionOverloadParameterType.AnyParameter) => new FormulaGuidNode(null, choice.ParameterId!.Value),
        FormulaBuilderChoiceKind.Parameter => new FormulaFunctionCallNode(FormulaPatternHole.ParameterFunctions[parameters[choice.ParameterId!.Value]], [new FormulaGuidNode(null, choice.ParameterId!.Value)]),
        FormulaBuilderChoiceKind.Trait => new FormulaGuidNode(BuiltInType.Trait, Guid.Empty),
        FormulaBuilderChoiceKind.Entity => new FormulaGuidNode(choice.EntityType, Guid.Empty),
        FormulaBuilderChoiceKind.IntrinsicValue => new FormulaIntrinsicValueNode(choice.IntrinsicValue!.Value),
        FormulaBuilderChoiceKind.EntityScope => new FormulaEntityScopeNode(choice.ListTraitId is { } listTraitId ? new TraitEntityScope(listTraitId) : new BuiltInEntityScope(choice.EntityType!.Value)),
        FormulaBuilderChoiceKind.Subject => new FormulaSubjectNode(choice.ListTraitId is { } listTraitId ? new TraitTraitSubject(listTraitId) : new BuiltInTraitSubject(choice.EntityType!.Value)),
        _ => null
    };

    /// <summary>
    /// Checks the formula the slots make and hands each slot its part of the check.
    /// </summary>
    internal void Update()
    {
        var node = root.Compose(out var isStructureComplete);
        var formulaCheck = formulaChecker.Check(node, context);
        root.Refresh(formulaCheck);
        var isEmpty = root.Kind is FormulaBuilderSlotKind.Empty;
        Check = formulaCheck;
        Formula = isStructureComplete ? node : null!;
        IsComplete = isStructureComplete;
        IsValid = isEmpty ? !IsRequired : isStructureComplete && formulaCheck.IsValid && (rootType is null || formulaCheck.ResultType is not { } resultType || rootType.IsAssignableFrom(resultType));
    }

    /// <summary>
    /// The parameters a slot may be for: those of its function's overloads that take its arguments,
    /// inside a quote what the quoted formula must give, and at the root what the formula must be.
    /// </summary>
    IReadOnlyList<IRuntimeFormulaFunctionOverloadParameter> GetWanted(FormulaBuilderSlot slot) => slot.FormulaBuilderParent switch
    {
        null => [new RuntimeFormulaFunctionOverloadParameter(0, rootType ?? typeof(object), FormulaFunctionOverloadParameterType.Normal, "formula")],
        { Kind: FormulaBuilderSlotKind.Quote } quote => [.. GetWanted(quote).Where(wanted => quotedParameterTypes.Contains(wanted.FormulaFunctionOverloadParameterType)).Select(wanted => new RuntimeFormulaFunctionOverloadParameter(0, wanted.Type, FormulaFunctionOverloadParameterType.Normal, wanted.Name))],
        { Function: { } formulaFunction } parent => [.. GetOverloads(formulaFunction).Where(overload => FormulaChecker.TakesArgumentCount(overload, parent.Arguments.Count)).Select(overload => FormulaChecker.GetParameter(overload, slot.Position)).OfType<IRuntimeFormulaFunctionOverloadParameter>()],
        _ => []
    };

    static bool Fits(IRuntimeFormulaFunctionOverloadParameter wanted, FormulaCheck nodeCheck) => FormulaChecker.Fits(wanted, nodeCheck);

    /// <summary>
    /// Whether a trait of the data type fits a slot: the formula, with an exemplar trait of that
    /// type in the slot, has no more faults than with the slot empty.
    /// </summary>
    bool FitsTrait(FormulaBuilderSlot slot, DataType dataType)
    {
        static int Faults(FormulaCheck formulaCheck) => (formulaCheck.Fault is FormulaCheckFault.None ? 0 : 1) + formulaCheck.Arguments.Sum(Faults);
        var empty = formulaChecker.Check(root.Compose(out _, slot, Placeholder), context);
        var tried = formulaChecker.Check(root.Compose(out _, slot, new FormulaGuidNode(BuiltInType.Trait, exemplarId)), new ExemplarTraitCheckingContext(context, dataType));
        return Faults(tried) <= Faults(empty) && (slot.FormulaBuilderParent is not null || rootType is null || tried.ResultType is not { } resultType || rootType.IsAssignableFrom(resultType));
    }

    Type? LiteralType(IFormulaNode exemplar) =>
        exemplar is FormulaGuidNode ? typeof(Guid) : formulaChecker.Check(exemplar, context).ResultType;

    /// <summary>
    /// This checking context accepts only the given trait data type, so a trial check can ask
    /// whether a trait of that type would fit. It passes every other trait and parameter through
    /// to the wrapped context.
    /// </summary>
    private sealed class ExemplarTraitCheckingContext(IFormulaCheckingContext context, DataType traitDataType) : IFormulaCheckingContext
    {
        DataType? IFormulaCheckingContext.GetParameterDataType(Guid parameterId) => context.GetParameterDataType(parameterId);

        DataType? IFormulaCheckingContext.GetTraitDataType(Guid traitId) => traitId == exemplarId ? traitDataType : context.GetTraitDataType(traitId);
    }
}
