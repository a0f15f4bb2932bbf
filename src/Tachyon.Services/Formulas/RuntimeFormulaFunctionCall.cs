/*
 * Part of a runtime formula function call: it holds the function and its argument nodes, and here
 * the static helpers that build expression trees for functions returning a default, reading a view
 * parameter, or running a query against a context entity. Each builder checks the count and types
 * of the argument expressions and throws NotSupportedException naming the function and those types
 * when they don't fit. Value-typed parameter reads go through RequireValue, so a missing value
 * surfaces as FormulaValueMissingException.
 */
using Epiforge.Extensions.Collections.Specialized;
namespace Tachyon.Services.Formulas;

using System.Collections.Immutable;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using Tachyon.Data;
using Tachyon.Services.Dynamo;

/// <summary>
/// A runtime formula function call.
/// </summary>
public partial class RuntimeFormulaFunctionCall : RuntimeFormulaNode, IRuntimeFormulaFunctionCall
{
    /// <summary>
    /// Found by name through reflection, so Coalesce must stay a non-public static method of this
    /// class for the lookup to succeed.
    /// </summary>
    static readonly MethodInfo coalesceMethodInfo = typeof(RuntimeFormulaFunctionCall).GetMethod(nameof(Coalesce), BindingFlags.Static | BindingFlags.NonPublic)!;
    static readonly bool[] excelLetters;
    static readonly char[] excelLowerCase;
    static readonly char[] excelUpperCase;
    const string finalSigmaFollowers = "\t\n\r !\"#$%&'+,-./:;<=>?@[\\]_{|}";
    static readonly GregorianCalendar gregorianCalendar;
    static readonly IReadOnlySet<DateTime> noHolidays;
    static readonly TimeSpan regexMatchTimeout;
    static readonly MethodInfo requireValueMethodInfo;
    static readonly MethodInfo stringFormatMethodInfo;
    static readonly ImmutableDictionary<FormulaFunction, FormulaFunction> parameterFunctionTranslations;
    readonly IClock clock;

    /// <summary>
    /// Handles only calls with no arguments; for T of int this yields Convert(Constant(0), int).
    /// The Convert makes the expression's type exactly T, which matters when T is a reference type
    /// and the boxed default is null.
    /// </summary>
    static UnaryExpression BuildDefaultExpression<T>(FormulaFunction formulaFunction, IReadOnlyList<Expression> argumentExpressions)
    {
        if (argumentExpressions.Count == 0)
            return Expression.Convert(Expression.Constant(default(T)), typeof(T));
        throw new NotSupportedException($"formula function {formulaFunction} cannot handle arguments {string.Join(", ", argumentExpressions.Select(e => e.Type.Name))}");
    }

    /// <summary>
    /// Accepts exactly one Guid-typed argument, the parameter id.
    /// </summary>
    static Expression BuildParameterExpression<T>(FormulaFunction formulaFunction, IReadOnlyList<Expression> argumentExpressions, FormulaExpressionBuildingOptions? options)
    {
        if (argumentExpressions.Count == 1 && argumentExpressions[0].Type == typeof(Guid))
        {
            // Without options every parameter reads as null, so a value-typed T then fails at
            // evaluation with FormulaValueMissingException while a reference T simply yields null.
            var parameterValue = options is null
                ? Expression.Invoke((Expression<Func<Guid, object?>>)(parameterId => null!), argumentExpressions[0])
                : Expression.Invoke((Expression<Func<Guid, object?>>)(parameterId => options[parameterId]), argumentExpressions[0]);
            // Value types cannot be unboxed from null, so they go through RequireValue; reference
            // types are a plain Convert.
            return typeof(T).IsValueType
                ? Expression.Call(requireValueMethodInfo.MakeGenericMethod(typeof(T)), parameterValue, Expression.Constant(formulaFunction))
                : Expression.Convert(parameterValue, typeof(T));
        }
        throw new NotSupportedException($"formula function {formulaFunction} cannot handle arguments {string.Join(", ", argumentExpressions.Select(e => e.Type.Name))}");
    }

    static UnaryExpression BuildQueryInContext<T>(FormulaFunction formulaFunction, IReadOnlyList<Expression> argumentExpressions, FormulaExpressionBuildingOptions? options)
    {
        if (argumentExpressions.Count == 2)
        {
            var contextArg = argumentExpressions[0];
            // The first argument must produce an entity, and the second must be a constant
            // wrapping a runtime formula node, which is compiled into its own expression with the
            // same options.
            if (typeof(IDynamoEntity).IsAssignableFrom(contextArg.Type) && argumentExpressions[1] is ConstantExpression { Value: IRuntimeFormulaNode query })
            {
                var queryExpression = query.BuildExpression(options!);
                // The context entity goes through RequireEntity before the query expression is
                // invoked on it.
                var contextEntity = Expression.Invoke
                (
                    (Expression<Func<IDynamoEntity, IDynamoEntity>>)(entity => RequireEntity(entity, formulaFunction)),
                    contextArg
                );
                return Expression.Convert(Expression.Invoke(queryExpression, contextEntity), typeof(T));
            }
        }
        throw new NotSupportedException($"formula function {formulaFunction} cannot handle arguments {string.Join(", ", argumentExpressions.Select(e => e.Type.Name))}");
    }

    /// <summary>
    /// Null throws FormulaValueMissingException naming the function; a non-null value of some other
    /// boxed type makes the unboxing cast throw InvalidCastException.
    /// </summary>
    static T RequireValue<T>(object? value, FormulaFunction formulaFunction) where T : struct =>
        value is not null ? (T)value : throw new FormulaValueMissingException($"formula function {formulaFunction} found no value");

    /// <summary>
    /// The arguments of the formula function.
    /// </summary>
    public EquatableList<IRuntimeFormulaNode> Arguments { get; }

    /// <summary>
    /// The formula function.
    /// </summary>
    public FormulaFunction FormulaFunction { get; }
}
