using Tachyon.Data;

namespace Tachyon.Services.Formulas;

public partial class FormulaChecker
{
    /// <summary>
    /// Checks formulas against the overloads of the catalog.
    /// </summary>
    public FormulaChecker(IRuntimeFormulaFunctionCatalog runtimeFormulaFunctionCatalog)
    {
        this.runtimeFormulaFunctionCatalog = runtimeFormulaFunctionCatalog;
        scopedFunctions = [.. runtimeFormulaFunctionCatalog.FormulaFunctionOverloads.Where(overload => overload.Parameters.Any(IsQuoted)).Select(overload => overload.FormulaFunction)];
    }

    /// <summary>
    /// Gets the type of the values of a data type (<see langword="null" /> for one no value has).
    /// </summary>
    public static Type? GetValueType(DataType dataType) =>
        valueTypesByDataType.TryGetValue(dataType, out var type) ? type : null;

    /// <summary>
    /// Gets the built-in type of the entities a data type refers to, if it refers to entities.
    /// </summary>
    public static BuiltInType? GetEntityType(DataType dataType) =>
        entityTypesByDataType.TryGetValue(dataType, out var type) ? type : null;

    /// <summary>
    /// Gets the type and entity type of an intrinsic value.
    /// </summary>
    public static (Type Type, BuiltInType? EntityType) GetIntrinsicValueType(IntrinsicValue intrinsicValue) =>
        (intrinsicValueTypes[intrinsicValue].Type, intrinsicValueTypes[intrinsicValue].EntityType);

    /// <summary>
    /// Gets the built-in type whose entities an intrinsic value is read from.
    /// </summary>
    public static BuiltInType GetIntrinsicValueOwner(IntrinsicValue intrinsicValue) =>
        Enum.GetValues<BuiltInType>().OrderByDescending(type => type.ToString().Length).First(type => intrinsicValue.ToString().StartsWith(type.ToString(), StringComparison.Ordinal));

    /// <summary>
    /// Whether a parameter takes a quoted formula.
    /// </summary>
    public static bool IsQuoted(IRuntimeFormulaFunctionOverloadParameter parameter) =>
        parameter.FormulaFunctionOverloadParameterType is FormulaFunctionOverloadParameterType.QuotedFormula || quotedFormulaParameterTypes.ContainsKey(parameter.FormulaFunctionOverloadParameterType);

    /// <summary>
    /// Gets the parameter of an overload that takes the argument at the position, or
    /// <see langword="null" /> when the overload takes no argument there.
    /// </summary>
    public static IRuntimeFormulaFunctionOverloadParameter? GetParameter(IRuntimeFormulaFunctionOverload overload, int position) =>
        position < overload.Parameters.Count ? overload.Parameters[position]
        : overload.Parameters is [.., { FormulaFunctionOverloadParameterType: FormulaFunctionOverloadParameterType.Repeating } repeating] ? repeating
        : null;

    /// <summary>
    /// Whether an overload takes the number of arguments: trailing parameters may be left out, and a
    /// repeating last parameter takes any number of arguments.
    /// </summary>
    public static bool TakesArgumentCount(IRuntimeFormulaFunctionOverload overload, int count)
    {
        var required = overload.Parameters.Count(parameter => parameter.FormulaFunctionOverloadParameterType is not (FormulaFunctionOverloadParameterType.Trailing or FormulaFunctionOverloadParameterType.Repeating));
        return count >= required && (count <= overload.Parameters.Count || GetParameter(overload, count - 1) is not null);
    }

    /// <summary>
    /// Whether a check's result fits a parameter by type (a result of unknown type fits anything):
    /// an entity parameter takes the id of an entity of its type.
    /// </summary>
    public static bool Fits(IRuntimeFormulaFunctionOverloadParameter parameter, FormulaCheck argument) =>
        argument.ResultType is not { } resultType
        || (entityParameterTypes.TryGetValue(parameter.FormulaFunctionOverloadParameterType, out var entityType)
            ? resultType == typeof(Guid) && (argument.ResultEntityType is null || argument.ResultEntityType == entityType)
            : parameter.Type.IsAssignableFrom(resultType));

    /// <summary>
    /// Finds the first argument of a call that fits no parameter of the only overload that takes
    /// that many arguments.
    /// </summary>
    public int? FindMismatch(FormulaCheck check, IFormulaCheckingContext context)
    {
        if (check.Node is not FormulaFunctionCallNode call
            || runtimeFormulaFunctionCatalog.FormulaFunctionOverloadsByFunction.GetValueOrDefault(call.FormulaFunction, []).Where(overload => TakesArgumentCount(overload, check.Arguments.Count)).ToList() is not [var overload])
            return null;
        for (var position = 0; position < check.Arguments.Count; ++position)
            if (Score(overload, GetParameter(overload, position)!, check.Arguments[position], context) == noMatch)
                return position;
        return null;
    }

    /// <summary>
    /// Checks a formula; an id node with an empty id stands for something not chosen yet and checks
    /// as a value of unknown type.
    /// </summary>
    public FormulaCheck Check(IFormulaNode formula, IFormulaCheckingContext context) => formula switch
    {
        FormulaFunctionCallNode call => CheckCall(call, context),
        FormulaFormulaNode quote => CheckQuote(quote, Check(quote.Value, context)),
        FormulaGuidNode { Guid: var id } guid when id == Guid.Empty => new() { Node = guid, ResultEntityType = guid.BuiltInType },
        FormulaGuidNode guid => new() { Node = guid, ResultType = typeof(Guid), ResultEntityType = guid.BuiltInType },
        FormulaIntrinsicValueNode intrinsicValue => new() { Node = intrinsicValue, ResultType = intrinsicValueTypes[intrinsicValue.Value].Type, ResultEntityType = intrinsicValueTypes[intrinsicValue.Value].EntityType },
        FormulaBooleanNode => new() { Node = formula, ResultType = typeof(bool) },
        FormulaDateTimeNode => new() { Node = formula, ResultType = typeof(DateTimeOffset) },
        FormulaDateTimeRangeNode => new() { Node = formula, ResultType = typeof(DateTimeOffsetRange) },
        FormulaDecimalNode => new() { Node = formula, ResultType = typeof(decimal) },
        FormulaDoubleNode => new() { Node = formula, ResultType = typeof(double) },
        FormulaEntityScopeNode => new() { Node = formula, ResultType = typeof(IEntityScope) },
        FormulaLongNode => new() { Node = formula, ResultType = typeof(long) },
        FormulaStringNode => new() { Node = formula, ResultType = typeof(string) },
        FormulaSubjectNode => new() { Node = formula, ResultType = typeof(ITraitSubject) },
        FormulaTimeSpanNode => new() { Node = formula, ResultType = typeof(TimeSpan) },
        _ => throw new ArgumentOutOfRangeException(nameof(formula))
    };

    /// <summary>
    /// A quoted formula has the type of the formula it quotes.
    /// </summary>
    static FormulaCheck CheckQuote(FormulaFormulaNode quote, FormulaCheck inner) =>
        new() { Node = quote, ResultType = inner.ResultType, ResultEntityType = inner.ResultEntityType, Arguments = [inner] };

    /// <summary>
    /// Picks the overload the arguments fit best. An argument whose own check failed counts as an
    /// unknown match, so it does not hide which overload was meant.
    /// </summary>
    FormulaCheck CheckCall(FormulaFunctionCallNode call, IFormulaCheckingContext context)
    {
        var arguments = call.Parameters.Select(argument => Check(argument, context)).ToList();
        var overloads = runtimeFormulaFunctionCatalog.FormulaFunctionOverloadsByFunction.TryGetValue(call.FormulaFunction, out var found) ? found : [];
        var counted = overloads.Where(overload => TakesArgumentCount(overload, arguments.Count)).ToList();
        if (counted.Count == 0)
            return new() { Node = call, Fault = FormulaCheckFault.ArgumentCount, Arguments = arguments };
        var scored = counted.Select(overload => (Overload: overload, Score: Score(overload, arguments, context))).Where(candidate => candidate.Score > noMatch).ToList();
        if (scored.Count == 0)
        {
            var unknownParameter = counted.Any(overload => arguments.Select((argument, position) => (argument, position)).Any(pair =>
                GetParameter(overload, pair.position)?.FormulaFunctionOverloadParameterType is FormulaFunctionOverloadParameterType.Parameter or FormulaFunctionOverloadParameterType.AnyParameter
                && pair.argument.Node is FormulaGuidNode { Guid: var id } && context.GetParameterDataType(id) is null));
            return new() { Node = call, Fault = unknownParameter ? FormulaCheckFault.UnknownParameter : FormulaCheckFault.NoMatchingOverload, Arguments = arguments };
        }
        var chosen = scored.MaxBy(candidate => candidate.Score).Overload;
        var (resultType, resultEntityType) = chosen.ReturnTypeFromParameter is { } from && from.Index < arguments.Count
            ? ArgumentType(from, arguments[from.Index], context)
            : (chosen.ReturnType, chosen.ReturnType == typeof(object) || chosen.ReturnType == typeof(Guid) ? GetEntityType(chosen.DataType) : null);
        return new() { Node = call, Overload = chosen, ResultType = resultType, ResultEntityType = resultEntityType, Arguments = arguments };
    }

    /// <summary>
    /// The type a parameter's argument gives the overload's result: the value type of a trait, the
    /// result of a quoted formula, or the argument's own type.
    /// </summary>
    static (Type? Type, BuiltInType? EntityType) ArgumentType(IRuntimeFormulaFunctionOverloadParameter parameter, FormulaCheck argument, IFormulaCheckingContext context) =>
        parameter.FormulaFunctionOverloadParameterType is FormulaFunctionOverloadParameterType.Trait || traitReferenceParameterTypes.ContainsKey(parameter.FormulaFunctionOverloadParameterType)
            ? argument.Node is FormulaGuidNode { Guid: var traitId } && context.GetTraitDataType(traitId) is { } dataType ? (GetValueType(dataType), GetEntityType(dataType)) : (null, null)
            : (argument.ResultType, argument.ResultEntityType);

    int Score(IRuntimeFormulaFunctionOverload overload, IReadOnlyList<FormulaCheck> arguments, IFormulaCheckingContext context)
    {
        var total = 0;
        for (var position = 0; position < arguments.Count; ++position)
        {
            var score = Score(overload, GetParameter(overload, position)!, arguments[position], context);
            if (score == noMatch)
                return noMatch;
            total += score;
        }
        var sameTypes = arguments.Select((argument, position) => (Argument: argument, Parameter: GetParameter(overload, position)!))
            .Where(pair => overload.ParametersMustBeSameType.Contains(pair.Parameter) && pair.Argument.ResultType is not null)
            .Select(pair => ArgumentType(pair.Parameter, pair.Argument, context))
            .ToList();
        if (sameTypes.Select(type => type.Type).Distinct().Count() > 1 || sameTypes.Select(type => type.EntityType).OfType<BuiltInType>().Distinct().Count() > 1)
            return noMatch;
        return total;
    }

    int Score(IRuntimeFormulaFunctionOverload overload, IRuntimeFormulaFunctionOverloadParameter parameter, FormulaCheck argument, IFormulaCheckingContext context)
    {
        var parameterType = parameter.FormulaFunctionOverloadParameterType;
        if (argument.Node is FormulaGuidNode { Guid: var placeholder } && placeholder == Guid.Empty)
            return unknownMatch;
        if (parameterType is FormulaFunctionOverloadParameterType.Parameter or FormulaFunctionOverloadParameterType.AnyParameter)
            return argument.Node is FormulaGuidNode { BuiltInType: null, Guid: var parameterId } && context.GetParameterDataType(parameterId) is { } dataType
                && (parameterType is FormulaFunctionOverloadParameterType.AnyParameter || GetValueType(dataType) == overload.ReturnType)
                ? exactMatch : noMatch;
        if (parameterType is FormulaFunctionOverloadParameterType.Trait || traitReferenceParameterTypes.ContainsKey(parameterType))
            return argument.Node is FormulaGuidNode { BuiltInType: BuiltInType.Trait or null, Guid: var traitId } && context.GetTraitDataType(traitId) is { } dataType
                && (!traitReferenceParameterTypes.TryGetValue(parameterType, out var required) || required == dataType)
                ? exactMatch : noMatch;
        if (parameterType is FormulaFunctionOverloadParameterType.IntrinsicValue || intrinsicValueParameterTypes.ContainsKey(parameterType))
            return argument.Node is FormulaIntrinsicValueNode { Value: var intrinsicValue }
                && (!intrinsicValueParameterTypes.TryGetValue(parameterType, out var owner) || owner == GetIntrinsicValueOwner(intrinsicValue))
                ? exactMatch : noMatch;
        if (IsQuoted(parameter) != argument.Node is FormulaFormulaNode)
            return noMatch;
        if (!argument.IsValid || argument.ResultType is null)
            return unknownMatch;
        if (entityParameterTypes.TryGetValue(parameterType, out var entityType))
            return argument.ResultType != typeof(Guid) ? noMatch
                : argument.ResultEntityType == entityType ? exactMatch
                : argument.ResultEntityType is null ? looseMatch
                : noMatch;
        return argument.ResultType == parameter.Type ? exactMatch
            : parameter.Type.IsAssignableFrom(argument.ResultType) ? looseMatch
            : noMatch;
    }
}

public sealed partial class FormulaCheckingContext
{
    /// <summary>
    /// A context with the data types of the parameters and traits (and the subjects of the traits) by id.
    /// </summary>
    public FormulaCheckingContext(IReadOnlyDictionary<Guid, DataType>? parameterDataTypesById, IReadOnlyDictionary<Guid, DataType>? traitDataTypesById, IReadOnlyDictionary<Guid, ITraitSubject>? traitSubjectsById = null)
    {
        this.parameterDataTypesById = parameterDataTypesById;
        this.traitDataTypesById = traitDataTypesById;
        this.traitSubjectsById = traitSubjectsById;
    }

    /// <inheritdoc/>
    public DataType? GetParameterDataType(Guid parameterId) =>
        parameterDataTypesById?.TryGetValue(parameterId, out var dataType) is true ? dataType : null;

    /// <inheritdoc/>
    public DataType? GetTraitDataType(Guid traitId) =>
        traitDataTypesById?.TryGetValue(traitId, out var dataType) is true ? dataType : null;

    /// <summary>
    /// Gets the subject of the trait with the specified ID in the context.
    /// </summary>
    public ITraitSubject? GetTraitSubject(Guid traitId) =>
        traitSubjectsById?.TryGetValue(traitId, out var subject) is true ? subject : null;
}
