/*
 * Records one answer to a hole of a formula pattern application: a chosen option, a trait, a
 * literal value, or a parameter, either existing or newly created. Each public setter checks its
 * input against the hole's kind and data type, and throws before any state changes if the input
 * does not fit. It then hands the resulting node to Answer, which overwrites every answer property
 * and finally calls application.Update. Fill and Text give the result as a node and as words.
 */
using System;
using System.Collections.Generic;
using Epiforge.Extensions.Components;
using Tachyon.Data;

namespace Tachyon.Services.Formulas;

public sealed class FormulaPatternAnswer : PropertyChangeNotifier, IFormulaPatternAnswer
{
    /// <summary>
    /// This maps the data types that hold a plain value to the CLR type of that value. Entity-like
    /// types are listed separately below.
    /// </summary>
    private static readonly IReadOnlyDictionary<DataType, Type> valueTypes = new Dictionary<DataType, Type>
    {
        [DataType.Boolean] = typeof(bool),
        [DataType.Decimal] = typeof(decimal),
        [DataType.SingleLineText] = typeof(string),
        [DataType.Integer] = typeof(long),
        [DataType.TimeSpan] = typeof(TimeSpan)
    };

    /// <summary>
    /// This is the same mapping as FormulaBuilder uses, from entity data types to built-in types.
    /// </summary>
    private static readonly IReadOnlyDictionary<DataType, BuiltInType> entityTypes = new Dictionary<DataType, BuiltInType>
    {
        [DataType.Person] = BuiltInType.Person,
        [DataType.WorkItem] = BuiltInType.WorkItem,
        [DataType.Assignment] = BuiltInType.Assignment,
        [DataType.TimeSlice] = BuiltInType.TimeSlice,
        [DataType.Trait] = BuiltInType.Trait,
        [DataType.ListValue] = BuiltInType.ListValue
    };

    /// <summary>
    /// The owning application supplies the context, checker and parameters used for validation, and
    /// is updated after every answer.
    /// </summary>
    private readonly FormulaPatternApplication application;
    private bool isAnswered;
    private bool isParameterCreated;
    private bool isRelevant;
    private Guid? listTraitId;
    private FormulaPatternOption? option;
    private Guid? parameterId;
    private string? parameterName;
    private Guid? traitId;
    private string? traitName;
    private IFormulaNode? value;
    /// <summary>
    /// The hole is fixed for the answer's whole life, and its kind decides which setters can
    /// succeed.
    /// </summary>
    private readonly FormulaPatternHole hole;

    internal FormulaPatternAnswer(FormulaPatternApplication application, FormulaPatternHole hole)
    {
        this.application = application;
        this.hole = hole;
        // The list trait starts as the hole's own. Only code within the assembly can replace it
        // later, through the setter.
        listTraitId = hole.ListTraitId;
    }

    /// <summary>
    /// The hole the answer fills.
    /// </summary>
    internal FormulaPatternHole Hole => hole;

    /// <summary>
    /// What the answer puts in its hole: the answer, or else the hole's default.
    /// </summary>
    internal IFormulaNode? Fill => IsAnswered ? Value : hole.DefaultValue;

    /// <summary>
    /// The answer as words, for the name of the formula.
    /// </summary>
    internal string? Text => Option?.NameText ?? Option?.Text ?? TraitName ?? ParameterName ?? Fill switch
    {
        FormulaStringNode node => node.Value,
        FormulaLongNode node => node.Value.ToString(System.Globalization.CultureInfo.CurrentCulture),
        FormulaDoubleNode node => node.Value.ToString(System.Globalization.CultureInfo.CurrentCulture),
        FormulaDecimalNode node => node.Value.ToString(System.Globalization.CultureInfo.CurrentCulture),
        FormulaDateTimeNode node => node.Value.ToString(System.Globalization.CultureInfo.CurrentCulture),
        FormulaTimeSpanNode node => node.Value.ToString(),
        FormulaBooleanNode node => node.Value.ToString(),
        _ => null
    };

    /// <summary>
    /// Checks both the kind and membership, so a choice hole rejects options that are not in its
    /// own list.
    /// </summary>
    public bool CanChoose(FormulaPatternOption option) => hole.Kind is FormulaPatternHoleKind.Choice && hole.Options.Contains(option);

    /// <summary>
    /// A trait fits when the context knows it, it is of one of the hole's data types (if the hole
    /// names any), and it is about a type within the hole's reach of the subject.
    /// </summary>
    public bool CanSetTrait(Guid traitId) =>
        hole.Kind is FormulaPatternHoleKind.Trait
        && application.Context.GetTraitDataType(traitId) is { } dataType
        && (hole.TraitDataTypes is not { Count: > 0 } traitDataTypes || traitDataTypes.Contains(dataType))
        && application.IsWithinReach(traitId, hole.TraitReach);

    /// <summary>
    /// The option's fragment becomes the fill, and the option is kept so Text uses its NameText
    /// first. For the day option of the period hole, that is "occurring during this day".
    /// </summary>
    public void Choose(FormulaPatternOption option)
    {
        if (!CanChoose(option))
            throw new ArgumentException("The option is not one of the question's.", nameof(option));
        Answer(option.Fragment, option: option);
    }

    /// <summary>
    /// With no fill, every other answer property resets too and IsAnswered becomes false, so Fill
    /// falls back to the hole's default.
    /// </summary>
    public void Clear() => Answer(null);

    /// <summary>
    /// Needs a parameter hole and an application that allows new parameters. Each call makes a
    /// fresh id, so two calls give two different parameters. If no parameter function reads the
    /// hole's data type, ParameterCall throws before Answer runs.
    /// </summary>
    public void CreateParameter(string name)
    {
        if (hole.Kind is not FormulaPatternHoleKind.Parameter || !application.CanCreateParameters)
            throw new InvalidOperationException("The question takes no new parameter.");
        var parameterId = Guid.NewGuid();
        Answer(ParameterCall(parameterId), parameterId: parameterId, parameterName: name, isParameterCreated: true);
    }

    public void SetTrait(Guid traitId, string? traitName = null)
    {
        if (!CanSetTrait(traitId))
            throw new ArgumentException("The trait does not fit the question.", nameof(traitId));
        // The fill is a trait guid node. traitName is optional; when given, it is what Text shows.
        Answer(new FormulaGuidNode(BuiltInType.Trait, traitId), traitId: traitId, traitName: traitName);
    }

    /// <summary>
    /// Sets the value, which must give the hole's data type.
    /// </summary>
    public void SetValue(IFormulaNode value)
    {
        var valueCheck = application.FormulaChecker.Check(value, application.Context);
        // Plain types come from the table and the rest from FormulaChecker.GetValueType. For
        // example, an Integer hole wants long, so a value that checks as long fits and one that
        // checks as double does not.
        var valueType = valueTypes.TryGetValue(hole.DataType, out var type) ? type : FormulaChecker.GetValueType(hole.DataType);
        // Entity data types compare the checked entity type instead. A null ResultType never fits,
        // because IsAssignableFrom returns false for null.
        var fits = hole.Kind is FormulaPatternHoleKind.Value && valueCheck.IsValid && (entityTypes.TryGetValue(hole.DataType, out var entityType)
            ? valueCheck.ResultEntityType == entityType
            : valueType is not null && valueType.IsAssignableFrom(valueCheck.ResultType));
        if (!fits)
            throw new ArgumentException($"The value does not give {hole.DataType}.", nameof(value));
        Answer(value);
    }

    public void UseParameter(Guid parameterId)
    {
        // The parameter's data type in the application must equal the hole's. ParameterCall can
        // still throw if no parameter function reads that type.
        if (hole.Kind is not FormulaPatternHoleKind.Parameter || application.Parameters.GetValueOrDefault(parameterId) != hole.DataType)
            throw new ArgumentException("The parameter does not fit the question.", nameof(parameterId));
        Answer(ParameterCall(parameterId), parameterId: parameterId);
    }

    IFormulaNode ParameterCall(Guid parameterId) =>
        FormulaPatternHole.ParameterFunctions.TryGetValue(hole.DataType, out var parameterFunction)
            ? new FormulaFunctionCallNode(parameterFunction, [new FormulaGuidNode(null, parameterId)])
            : throw new InvalidOperationException($"No parameter function reads {hole.DataType}.");

    /// <summary>
    /// Arguments left out reset to null or false, so a new answer clears what is left of the
    /// previous one; for example, SetValue after Choose drops the option. Each property raises its
    /// own notice, and Update runs last.
    /// </summary>
    void Answer(IFormulaNode? fill, FormulaPatternOption? option = null, Guid? traitId = null, string? traitName = null, Guid? parameterId = null, string? parameterName = null, bool isParameterCreated = false)
    {
        Value = fill;
        Option = option;
        TraitId = traitId;
        TraitName = traitName;
        ParameterId = parameterId;
        ParameterName = parameterName;
        IsParameterCreated = isParameterCreated;
        IsAnswered = fill is not null;
        application.Update();
    }

    public IFormulaPatternApplication Application => application;

    public bool IsAnswered
    {
        get => isAnswered;
        private set => SetBackedProperty(ref isAnswered, value);
    }

    public bool IsParameterCreated
    {
        get => isParameterCreated;
        private set => SetBackedProperty(ref isParameterCreated, value);
    }

    /// <summary>
    /// The answer never changes IsRelevant itself; only other code in the assembly sets it.
    /// </summary>
    public bool IsRelevant
    {
        get => isRelevant;
        internal set => SetBackedProperty(ref isRelevant, value);
    }

    public FormulaPatternOption? Option
    {
        get => option;
        private set => SetBackedProperty(ref option, value);
    }

    public Guid? ParameterId
    {
        get => parameterId;
        private set => SetBackedProperty(ref parameterId, value);
    }

    public string? ParameterName
    {
        get => parameterName;
        private set => SetBackedProperty(ref parameterName, value);
    }

    public Guid? TraitId
    {
        get => traitId;
        private set => SetBackedProperty(ref traitId, value);
    }

    public string? TraitName
    {
        get => traitName;
        private set => SetBackedProperty(ref traitName, value);
    }

    public Guid? ListTraitId
    {
        get => listTraitId;
        internal set => SetBackedProperty(ref listTraitId, value);
    }

    /// <summary>
    /// Value is the node last given, or null; Fill puts the hole's default in its place while the
    /// hole is unanswered.
    /// </summary>
    public IFormulaNode? Value
    {
        get => value;
        // The parameter is named value, so this.value is needed to reach the field.
        private set => SetBackedProperty(ref this.value, value);
    }
}
