/*
 * Builds LINQ expression trees that evaluate each formula function. BuildExpression first builds
 * every argument's expression and then picks a path for the function. Simple functions call
 * private static helpers through reflection. Trait values and sums follow the graph's live
 * selectors and paths instead of values copied into the tree. Substitution (TryReplace*) rebuilds
 * the call only when some argument changed. The clock is read inside the tree only where a named
 * period needs the current time. The time zone is fixed when the tree is built.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using Autofac;
using Epiforge.Extensions.Collections.Specialized;
using OneOf;
using Tachyon.Data;
using Tachyon.Services.Dynamo;

namespace Tachyon.Services.Formulas;

/// <summary>
/// How each function is evaluated. Every argument and result is an object; a function given no value
/// (null) for an argument gives no value. What changes while a formula is observed (the clock, and
/// the values the graph's queries follow) is read in the expression itself, so an observer sees it.
/// </summary>
public partial class RuntimeFormulaFunctionCall
{
    /// <summary>
    /// RequireValue is looked up once, when the type is first used, so building expressions does
    /// not repeat the reflection.
    /// </summary>
    static RuntimeFormulaFunctionCall() =>
        requireValueMethodInfo = typeof(RuntimeFormulaFunctionCall).GetMethod(nameof(RequireValue), BindingFlags.Static | BindingFlags.NonPublic)!;

    /// <summary>
    /// The clock is kept because Now and the time zone are read while expressions are built, and
    /// because every substituted copy of the call must share it.
    /// </summary>
    public RuntimeFormulaFunctionCall(IDynamoCore dynamoCore, IFormatProvider formatProvider, IClock clock, FormulaFunction formulaFunction, IEnumerable<IRuntimeFormulaNode> arguments) : base(dynamoCore, formatProvider)
    {
        this.clock = clock;
        FormulaFunction = formulaFunction;
        Arguments = new(arguments);
    }

    /// <inheritdoc/>
    public override Type? StaticType => FormulaFunction switch
    {
        FormulaFunction.Start or FormulaFunction.End or FormulaFunction.DateTimeParameter => typeof(DateTimeOffset),
        FormulaFunction.GuidParameter => typeof(Guid),
        FormulaFunction.StringParameter => typeof(string),
        FormulaFunction.DecimalLiteral => typeof(decimal),
        FormulaFunction.TimeSpanLiteral => typeof(TimeSpan),
        FormulaFunction.TimeframeAfter or FormulaFunction.TimeframeBefore or FormulaFunction.TimeframeCurrent or FormulaFunction.TimeframeFollowing or FormulaFunction.TimeframePrevious or FormulaFunction.TimeframeSimilarBefore => typeof(DateTimeOffsetRange),
        FormulaFunction.Equal or FormulaFunction.LessThan or FormulaFunction.GreaterThan or FormulaFunction.And or FormulaFunction.Or or FormulaFunction.Not => typeof(bool),
        FormulaFunction.Sum => Arguments is [_, RuntimeFormulaLiteral { Value: RuntimeFormulaNode measure }, ..] ? measure.StaticType : null,
        _ => null
    };

    /// <inheritdoc/>
    public override Expression BuildExpression(ParameterExpression entityParameterExpression, FormulaExpressionBuildingOptions options)
    {
        // Argument expressions are built up front for every function. TraitValue and Sum look at
        // the raw Arguments nodes instead, because their arguments are quoted literals or a
        // context query.
        var arguments = Arguments.Select(argument => BuildArgumentExpression(argument, entityParameterExpression, options)).ToList();
        // Finds a private static helper by name and boxes its result, so every function's
        // expression has type object like the rest of the tree.
        Expression Call(string helper, params Expression[] helperArguments) =>
            Expression.Convert(Expression.Call(typeof(RuntimeFormulaFunctionCall).GetMethod(helper, BindingFlags.Static | BindingFlags.NonPublic)!, helperArguments), typeof(object));
        // Only a period names a time that moves with the clock.
        Expression Now() => Arguments[0] is RuntimeFormulaNode { StaticType: var type } && type != typeof(string) && type is not null
            ? Expression.Constant(default(DateTimeOffset))
            : Expression.Property(Expression.Constant(clock), nameof(IClock.Now));
        // Captured as a constant when the tree is built, so a later change to the clock's time
        // zone does not reach an expression that already exists.
        var timeZone = Expression.Constant(clock.TimeZone);
        // Parameter functions unbox their first argument to the parameter's Guid. And and Or fold
        // their arguments with short-circuiting AndAlso and OrElse; Aggregate throws
        // InvalidOperationException when there are no arguments. Two-argument TraitValue runs a
        // fresh one-argument TraitValue over the second argument in the context of the entity
        // given by the first. A function not listed here fails when the tree is built, not when it
        // is evaluated.
        return FormulaFunction switch
        {
            FormulaFunction.Add => Call(nameof(Add), arguments[0], arguments[1]),
            FormulaFunction.Subtract => Call(nameof(Subtract), arguments[0], arguments[1]),
            FormulaFunction.Start => Call(nameof(Start), arguments[0], Now(), timeZone),
            FormulaFunction.End => Call(nameof(End), arguments[0], Now(), timeZone),
            FormulaFunction.DateTimeParameter => Expression.Convert(BuildParameterExpression<DateTimeOffset>(FormulaFunction, [Expression.Unbox(arguments[0], typeof(Guid))], options), typeof(object)),
            FormulaFunction.GuidParameter => Expression.Convert(BuildParameterExpression<Guid>(FormulaFunction, [Expression.Unbox(arguments[0], typeof(Guid))], options), typeof(object)),
            FormulaFunction.StringParameter => BuildParameterExpression<string>(FormulaFunction, [Expression.Unbox(arguments[0], typeof(Guid))], options),
            FormulaFunction.DecimalLiteral => Call(nameof(ReadDecimal), arguments[0]),
            FormulaFunction.TimeSpanLiteral => Call(nameof(ReadTicks), arguments[0]),
            FormulaFunction.TimeframeAfter or FormulaFunction.TimeframeBefore or FormulaFunction.TimeframeCurrent or FormulaFunction.TimeframeFollowing or FormulaFunction.TimeframePrevious or FormulaFunction.TimeframeSimilarBefore =>
                Call(nameof(Timeframe), Expression.Constant(FormulaFunction), arguments[0], Now(), timeZone),
            FormulaFunction.Person or FormulaFunction.WorkItem or FormulaFunction.Status or FormulaFunction.Position =>
                Call(nameof(Lookup), Expression.Constant(dynamoCore, typeof(IDynamoEntityLookup)), Expression.Constant(FormulaFunction), arguments[0]),
            FormulaFunction.TraitValue when Arguments.Count == 1 => BuildTraitValueExpression(entityParameterExpression),
            FormulaFunction.TraitValue => BuildQueryInContext<object>(FormulaFunction, [Expression.Convert(arguments[0], typeof(IDynamoEntity)), Expression.Constant(new RuntimeFormulaFunctionCall(dynamoCore, formatProvider, clock, FormulaFunction.TraitValue, [Arguments[1]]))], options),
            FormulaFunction.Sum => BuildSumExpression(entityParameterExpression, options),
            FormulaFunction.Equal => Call(nameof(AreEqual), arguments[0], arguments[1]),
            FormulaFunction.LessThan => Call(nameof(Compare), arguments[0], arguments[1], Expression.Constant(-1)),
            FormulaFunction.GreaterThan => Call(nameof(Compare), arguments[0], arguments[1], Expression.Constant(1)),
            FormulaFunction.And => Expression.Convert(arguments.Select(IsTrue).Aggregate(Expression.AndAlso), typeof(object)),
            FormulaFunction.Or => Expression.Convert(arguments.Select(IsTrue).Aggregate(Expression.OrElse), typeof(object)),
            FormulaFunction.Not => Expression.Convert(Expression.Not(IsTrue(arguments[0])), typeof(object)),
            _ => throw new NotSupportedException($"formula function {FormulaFunction} cannot be evaluated")
        };

    }

    /// <inheritdoc/>
    public override bool Equals(IRuntimeFormulaNode? other) => other is IRuntimeFormulaFunctionCall call && Equals(call);

    /// <inheritdoc/>
    public bool Equals(IRuntimeFormulaFunctionCall? other) => other is not null && FormulaFunction == other.FormulaFunction && Arguments.Equals(other.Arguments);

    /// <inheritdoc/>
    public override int GetHashCode() => HashCode.Combine(FormulaFunction, Arguments);

    /// <inheritdoc/>
    public override string ToString() => $"{FormulaFunction}({string.Join(", ", Arguments)})";

    /// <inheritdoc/>
    public override bool TryReplaceEntity(IDynamoEntity entity, ILifetimeScope lifetimeScope, [NotNullWhen(true)] out IRuntimeFormulaNode? newNode) =>
        TryReplace((IRuntimeFormulaNode argument, out IRuntimeFormulaNode? replaced) => argument.TryReplaceEntity(entity, lifetimeScope, out replaced), out newNode);

    /// <inheritdoc/>
    public override bool TryReplaceParameter(Guid parameterId, ILifetimeScope lifetimeScope, [NotNullWhen(true)] out IRuntimeFormulaNode? newNode) =>
        TryReplace((IRuntimeFormulaNode argument, out IRuntimeFormulaNode? replaced) => argument.TryReplaceParameter(parameterId, lifetimeScope, out replaced), out newNode);

    /// <inheritdoc/>
    public override bool TryReplaceTrait(IDynamoTrait trait, ILifetimeScope lifetimeScope, [NotNullWhen(true)] out IRuntimeFormulaNode? newNode) =>
        TryReplace((IRuntimeFormulaNode argument, out IRuntimeFormulaNode? replaced) => argument.TryReplaceTrait(trait, lifetimeScope, out replaced), out newNode);

    /// <summary>
    /// The shape shared by the three substitutions, so TryReplace can run any of them over the
    /// arguments.
    /// </summary>
    delegate bool ArgumentReplacement(IRuntimeFormulaNode argument, [NotNullWhen(true)] out IRuntimeFormulaNode? replaced);

    /// <summary>
    /// Makes a new call when one of the arguments has something to substitute.
    /// </summary>
    bool TryReplace(ArgumentReplacement replace, [NotNullWhen(true)] out IRuntimeFormulaNode? newNode)
    {
        var isReplaced = false;
        // Arguments that have nothing to substitute are kept as the same instances.
        var arguments = Arguments.Select(argument =>
        {
            // The lambda sets the captured isReplaced flag as a side effect. The ToList below
            // forces every argument to run before the flag is read; if the Select stayed lazy, the
            // flag would still be false.
            if (!replace(argument, out var replaced))
                return argument;
            isReplaced = true;
            return replaced;
        }).ToList();
        // With no replacement, newNode is null and the caller keeps this node. Otherwise the copy
        // shares the core, format provider and clock.
        newNode = isReplaced ? new RuntimeFormulaFunctionCall(dynamoCore, formatProvider, clock, FormulaFunction, arguments) : null;
        return isReplaced;
    }

    /// <summary>
    /// The value of a trait for the entity, read the way the graph's trait value queries read it, so
    /// an observer follows the value being set, changed and removed.
    /// </summary>
    Expression BuildTraitValueExpression(ParameterExpression entityParameterExpression) =>
        Arguments[0] is IRuntimeFormulaLiteral { Value: Guid traitId } && dynamoCore.TryGetTrait(traitId) is { } trait
            ? Expression.Invoke(((DynamoCore)dynamoCore).TraitValueSelector(trait), entityParameterExpression)
            : Expression.Constant(null, typeof(object));

    /// <summary>
    /// The sum of the quoted measure over the subject's entities that go with the entity (and that
    /// the quoted condition holds for), reached along the graph's live lists of related entities, so
    /// an observer follows entities coming and going as well as their measures; with no entities it
    /// is zero where the measure's type is known.
    /// </summary>
    Expression BuildSumExpression(ParameterExpression entityParameterExpression, FormulaExpressionBuildingOptions options)
    {
        // The subject is either the entity interface of a built-in type or a trait known to the
        // core. An unknown trait id or a non-literal first argument gives no subject.
        OneOf<Type, IDynamoTrait>? subject = Arguments[0] switch
        {
            IRuntimeFormulaLiteral { Value: BuiltInTraitSubject { BuiltInType: var builtInType } } => OneOf<Type, IDynamoTrait>.FromT0(RuntimeFormulaIntrinsicValue.GetEntityInterface(builtInType)),
            IRuntimeFormulaLiteral { Value: TraitTraitSubject { TraitId: var traitId } } when dynamoCore.TryGetTrait(traitId) is { } trait => OneOf<Type, IDynamoTrait>.FromT1(trait),
            _ => default(OneOf<Type, IDynamoTrait>?)
        };
        // Without a subject and a quoted measure, the sum is a constant null for every entity.
        if (subject is not { } measured || Arguments[1] is not IRuntimeFormulaLiteral { Value: IRuntimeFormulaNode measure })
            return Expression.Constant(null, typeof(object));
        // The optional third argument is a quoted condition. It goes to Where as a predicate, so
        // it must build a lambda over one entity, just as the measure must for Select.
        var condition = Arguments.Count > 2 && Arguments[2] is IRuntimeFormulaLiteral { Value: IRuntimeFormulaNode quotedCondition } ? quotedCondition.BuildPredicateExpression(options) : null;
        // The value of an empty sum, chosen from the measure's static type. An unknown type leaves
        // it null, so an entity with nothing to sum gives no value rather than zero.
        object? zero = (measure as RuntimeFormulaNode)?.StaticType switch
        {
            var type when type == typeof(TimeSpan) => TimeSpan.Zero,
            var type when type == typeof(long) => 0L,
            var type when type == typeof(decimal) => 0m,
            var type when type == typeof(double) => 0d,
            _ => null
        };
        // The way from the entity to the subject's entities depends on the entity's type.
        Expression sum = Expression.Constant(null, typeof(object));
        // Each pass wraps the conditional built so far as its else branch. Walking the enum in
        // reverse therefore makes the outermost test the first declared type. An entity that
        // matches no type falls through to the initial null.
        foreach (var builtInType in Enum.GetValues<BuiltInType>().Reverse())
        {
            var from = RuntimeFormulaIntrinsicValue.GetEntityInterface(builtInType);
            List<Expression<Func<IDynamoEntity, IEnumerable<IDynamoEntity>>>> path;
            try
            {
                // MeasurePath needs the core to be a DynamoCore. An ArgumentException means this
                // entity type has no way to the subject, so that type gets no branch.
                path = [.. ((DynamoCore)dynamoCore).MeasurePath(from, measured)];
            }
            catch (ArgumentException)
            {
                continue;
            }
            // The walk starts from a one-element array holding the entity. Each step in the path
            // is flattened with SelectMany, so a two-step path goes entity, then related entities,
            // then their related entities.
            Expression entities = Expression.NewArrayInit(typeof(IDynamoEntity), entityParameterExpression);
            foreach (var step in path)
                entities = Expression.Call(selectManyMethodInfo, entities, step);
            if (condition is not null)
                entities = Expression.Call(whereMethodInfo, entities, condition);
            var values = Expression.Call(selectMethodInfo, entities, measure.BuildExpression(options));
            // For example, if a matching entity reaches no subject entities, SumValues gives null.
            // The coalesce then replaces it with the zero, such as TimeSpan.Zero for a duration
            // measure.
            sum = Expression.Condition(Expression.TypeIs(entityParameterExpression, from), Expression.Call(coalesceMethodInfo, Expression.Call(sumMethodInfo, values), Expression.Constant(zero, typeof(object))), sum);
        }
        return sum;
    }

    /// <summary>
    /// Taking MethodInfo from typed delegates picks the exact generic overload, already closed over
    /// IDynamoEntity and object, without resolving overloads by name.
    /// </summary>
    static readonly MethodInfo selectManyMethodInfo = new Func<IEnumerable<IDynamoEntity>, Func<IDynamoEntity, IEnumerable<IDynamoEntity>>, IEnumerable<IDynamoEntity>>(Enumerable.SelectMany).Method;
    static readonly MethodInfo selectMethodInfo = new Func<IEnumerable<IDynamoEntity>, Func<IDynamoEntity, object>, IEnumerable<object>>(Enumerable.Select).Method;
    static readonly MethodInfo sumMethodInfo = typeof(RuntimeFormulaFunctionCall).GetMethod(nameof(SumValues), BindingFlags.Static | BindingFlags.NonPublic)!;
    static readonly MethodInfo whereMethodInfo = new Func<IEnumerable<IDynamoEntity>, Func<IDynamoEntity, bool>, IEnumerable<IDynamoEntity>>(Enumerable.Where).Method;

    /// <summary>
    /// Adds up the values there are (durations, integers, decimals or floats); with none there is no
    /// sum.
    /// </summary>
    static object? SumValues(IEnumerable<object?> values)
    {
        var present = values.OfType<object>().ToList();
        return present.FirstOrDefault() switch
        {
            TimeSpan => TimeSpan.FromTicks(present.Sum(value => ((TimeSpan)value).Ticks)),
            long => present.Sum(value => (long)value),
            decimal => present.Sum(value => (decimal)value),
            double => present.Sum(Convert.ToDouble),
            _ => null
        };
    }

    /// <summary>
    /// Gives the fallback only when the value is null. A present value, such as a zero sum, is
    /// kept.
    /// </summary>
    static object? Coalesce(object? value, object? fallback) => value ?? fallback;

    /// <summary>
    /// Throws FormulaValueMissingException, naming the function, instead of passing a null entity
    /// on.
    /// </summary>
    static IDynamoEntity RequireEntity(IDynamoEntity? entity, FormulaFunction formulaFunction) =>
        entity ?? throw new FormulaValueMissingException($"formula function {formulaFunction} found no entity");

    /// <summary>
    /// Only the listed type pairs add; TimeSpan plus DateTimeOffset, in that order, is not one of
    /// them. The null arm comes after the typed arms, and typed patterns never match null, so
    /// GetType in the throw never sees a null.
    /// </summary>
    static object? Add(object? left, object? right) => (left, right) switch
    {
        (TimeSpan x, TimeSpan y) => x + y,
        (DateTimeOffset x, TimeSpan y) => x + y,
        (long x, long y) => x + y,
        (decimal x, decimal y) => x + y,
        (double x, double y) => x + y,
        (null, _) or (_, null) => null,
        _ => throw new NotSupportedException($"formula function {FormulaFunction.Add} cannot add {left.GetType().Name} and {right.GetType().Name}")
    };

    /// <summary>
    /// DateTimeOffset minus DateTimeOffset gives a TimeSpan, and DateTimeOffset minus TimeSpan
    /// gives a DateTimeOffset. Any other pair that has no null throws.
    /// </summary>
    static object? Subtract(object? left, object? right) => (left, right) switch
    {
        (TimeSpan x, TimeSpan y) => x - y,
        (DateTimeOffset x, TimeSpan y) => x - y,
        (DateTimeOffset x, DateTimeOffset y) => x - y,
        (long x, long y) => x - y,
        (decimal x, decimal y) => x - y,
        (double x, double y) => x - y,
        (null, _) or (_, null) => null,
        _ => throw new NotSupportedException($"formula function {FormulaFunction.Subtract} cannot subtract {right.GetType().Name} from {left.GetType().Name}")
    };

    /// <summary>
    /// The now argument is used only for a named period. This is why BuildExpression passes a
    /// constant instead of the clock when the argument is statically a moment or range.
    /// </summary>
    static object? Start(object? value, DateTimeOffset now, TimeZoneInfo timeZone) => value switch
    {
        DateTimeOffsetRange range => range.Start,
        DateTimeOffset moment => Period("day", moment, timeZone).Start,
        string period => Period(period, now, timeZone).Start,
        _ => null
    };

    /// <summary>
    /// Period ends are exclusive: the end of "day" is midnight that starts the next day.
    /// </summary>
    static object? End(object? value, DateTimeOffset now, TimeZoneInfo timeZone) => value switch
    {
        DateTimeOffsetRange range => range.End,
        DateTimeOffset moment => Period("day", moment, timeZone).End,
        string period => Period(period, now, timeZone).End,
        _ => null
    };

    /// <summary>
    /// A moment gives an open range: TimeframeAfter gives the moment to MaxValue, and every other
    /// function gives MinValue to the moment. A named period picks a range relative to the period
    /// containing now. A value that is neither a moment nor a string gives no value.
    /// </summary>
    static object? Timeframe(FormulaFunction formulaFunction, object? value, DateTimeOffset now, TimeZoneInfo timeZone)
    {
        if (value is DateTimeOffset moment)
            return formulaFunction is FormulaFunction.TimeframeAfter ? new DateTimeOffsetRange(moment, DateTimeOffset.MaxValue) : new DateTimeOffsetRange(DateTimeOffset.MinValue, moment);
        if (value is not string period)
            return null;
        // Following is the period containing the current end, which is the next period's start.
        // Previous is the period containing one tick before the current start. Every other
        // function, similar-before among them, takes the previous period cut to the same elapsed
        // time. For example, with "month" and now ten days and six hours into a month, it covers
        // the previous month's first ten days and six hours.
        var current = Period(period, now, timeZone);
        return formulaFunction switch
        {
            FormulaFunction.TimeframeCurrent => current,
            FormulaFunction.TimeframeFollowing => Period(period, current.End, timeZone),
            FormulaFunction.TimeframePrevious => Period(period, current.Start.AddTicks(-1), timeZone),
            _ => Period(period, current.Start.AddTicks(-1), timeZone) is var previous ? new DateTimeOffsetRange(previous.Start, previous.Start + (now - current.Start)) : default
        };
    }

    /// <summary>
    /// The period (a day, a week from Monday, a month, a quarter, a year or a decade, in the time
    /// zone) that contains the moment.
    /// </summary>
    static DateTimeOffsetRange Period(string period, DateTimeOffset moment, TimeZoneInfo timeZone)
    {
        // The moment is first moved into the time zone, and Date drops the time of day, so
        // boundaries fall on local midnights.
        var date = TimeZoneInfo.ConvertTime(moment, timeZone).Date;
        // Period names match case-insensitively. The week formula counts days since Monday, with
        // Sunday giving 6; a Wednesday (3) gives 2, so the week runs from two days back to five
        // days ahead. Quarter start months are 1, 4, 7 and 10; month 8 gives (7 / 3) * 3 + 1 = 7.
        // A decade starts at the year rounded down to a multiple of ten.
        var (start, end) = period.ToLowerInvariant() switch
        {
            "day" => (date, date.AddDays(1)),
            "week" => (date.AddDays(-(((int)date.DayOfWeek + 6) % 7)), date.AddDays(7 - (((int)date.DayOfWeek + 6) % 7))),
            "month" => (new DateTime(date.Year, date.Month, 1), new DateTime(date.Year, date.Month, 1).AddMonths(1)),
            "quarter" => (new DateTime(date.Year, (date.Month - 1) / 3 * 3 + 1, 1), new DateTime(date.Year, (date.Month - 1) / 3 * 3 + 1, 1).AddMonths(3)),
            "year" => (new DateTime(date.Year, 1, 1), new DateTime(date.Year + 1, 1, 1)),
            "decade" => (new DateTime(date.Year / 10 * 10, 1, 1), new DateTime(date.Year / 10 * 10 + 10, 1, 1)),
            _ => throw new NotSupportedException($"\"{period}\" is not a period")
        };
        // Each boundary gets the offset in effect at its own wall-clock time. A period that spans
        // a daylight saving change therefore has different offsets at its start and end.
        return new(Local(start, timeZone), Local(end, timeZone));
    }

    static DateTimeOffset Local(DateTime dateTime, TimeZoneInfo timeZone) => new(dateTime, timeZone.GetUtcOffset(dateTime));

    /// <summary>
    /// The invariant culture with NumberStyles.Float accepts a sign, a decimal point and an
    /// exponent. A malformed string throws FormatException, while a non-string gives no value.
    /// </summary>
    static object? ReadDecimal(object? text) => text is string value ? decimal.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture) : null;

    static object? ReadTicks(object? ticks) => ticks is long value ? TimeSpan.FromTicks(value) : null;

    /// <summary>
    /// Anything other than a Guid gives no value. Each function except Person, WorkItem and Status
    /// looks up an assignment.
    /// </summary>
    static object? Lookup(IDynamoEntityLookup lookup, FormulaFunction formulaFunction, object? id) => id is not Guid entityId ? null : formulaFunction switch
    {
        FormulaFunction.Person => lookup.TryGetPerson(entityId),
        FormulaFunction.WorkItem => lookup.TryGetWorkItem(entityId),
        FormulaFunction.Status => lookup.TryGetListValue(entityId),
        _ => lookup.TryGetAssignment(entityId)
    };

    /// <summary>
    /// Object.Equals compares boxed values by type and value, so 1L and 1m are unequal. Two nulls
    /// are equal.
    /// </summary>
    static object AreEqual(object? left, object? right) => Equals(left, right);

    /// <summary>
    /// Whether the first value comes on the given side of the second; values of different types, or
    /// no value, are in no order.
    /// </summary>
    static object Compare(object? left, object? right, int side) =>
        left is not null && right is not null && left.GetType() == right.GetType() && Math.Sign(Comparer<object>.Default.Compare(left, right)) == side;
}
