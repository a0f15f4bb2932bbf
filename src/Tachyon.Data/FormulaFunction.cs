/*
 * Each function is described only by attributes on its member. A FormulaFunctionOverload gives an
 * overload index, a CLR return type and a DataType. Each FormulaFunctionOverloadParameter then
 * names that overload index, a position, a CLR type, a parameter kind and a display name. The kind
 * sets how an argument is given: Normal, Parameter (a view parameter id), an entity kind, Trait,
 * QuotedFormula or Repeating. Overloads declared as object with DataType.None name, through
 * ReturnTypeMatchesParameterType, the parameter whose type becomes the result.
 * ParametersMustBeSameType lists positions whose types must agree.
 */
namespace Tachyon.Data;

/// <summary>
/// The functions a <see cref="FormulaFunctionCallNode" /> calls. Values are stored, so new functions
/// go at the end. Each field's FormulaFunction* attributes describe its overloads.
/// </summary>
/// <remarks>
/// A period is one of "day", "week" (from Monday), "month", "quarter", "year" or "decade", taken in
/// the workspace's time zone; a period range runs from its start up to (not including) its end.
/// </remarks>
public enum FormulaFunction
{
    /// <summary>
    /// Only moment-then-duration is listed for dates, so a duration comes second. The three number
    /// overloads keep kinds apart: two long arguments match overload 2 and give an Integer, while
    /// two decimals match overload 3 and give a Decimal.
    /// </summary>
    [FormulaFunctionDescription("Adds two durations, a duration to a date and time, or two numbers.")]
    [FormulaFunctionOverload(0, typeof(TimeSpan), DataType.TimeSpan)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(TimeSpan), FormulaFunctionOverloadParameterType.Normal, "duration")]
    [FormulaFunctionOverloadParameter(0, 1, typeof(TimeSpan), FormulaFunctionOverloadParameterType.Normal, "duration")]
    [FormulaFunctionOverload(1, typeof(DateTimeOffset), DataType.DateTime)]
    [FormulaFunctionOverloadParameter(1, 0, typeof(DateTimeOffset), FormulaFunctionOverloadParameterType.Normal, "moment")]
    [FormulaFunctionOverloadParameter(1, 1, typeof(TimeSpan), FormulaFunctionOverloadParameterType.Normal, "duration")]
    [FormulaFunctionOverload(2, typeof(long), DataType.Integer)]
    [FormulaFunctionOverloadParameter(2, 0, typeof(long), FormulaFunctionOverloadParameterType.Normal, "number")]
    [FormulaFunctionOverloadParameter(2, 1, typeof(long), FormulaFunctionOverloadParameterType.Normal, "number")]
    [FormulaFunctionOverload(3, typeof(decimal), DataType.Decimal)]
    [FormulaFunctionOverloadParameter(3, 0, typeof(decimal), FormulaFunctionOverloadParameterType.Normal, "number")]
    [FormulaFunctionOverloadParameter(3, 1, typeof(decimal), FormulaFunctionOverloadParameterType.Normal, "number")]
    [FormulaFunctionOverload(4, typeof(double), DataType.Float)]
    [FormulaFunctionOverloadParameter(4, 0, typeof(double), FormulaFunctionOverloadParameterType.Normal, "number")]
    [FormulaFunctionOverloadParameter(4, 1, typeof(double), FormulaFunctionOverloadParameterType.Normal, "number")]
    Add,

    /// <summary>
    /// Overload 2 takes the later moment first. With end at 10:00 and start at 08:30 it gives a
    /// duration of 1 h 30 min. Overloads 0 and 2 both return TimeSpan and differ only in their
    /// parameter types.
    /// </summary>
    [FormulaFunctionDescription("Subtracts a duration from a duration or from a date and time, a date and time from another (giving the duration between them), or a number from another.")]
    [FormulaFunctionOverload(0, typeof(TimeSpan), DataType.TimeSpan)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(TimeSpan), FormulaFunctionOverloadParameterType.Normal, "duration")]
    [FormulaFunctionOverloadParameter(0, 1, typeof(TimeSpan), FormulaFunctionOverloadParameterType.Normal, "duration")]
    [FormulaFunctionOverload(1, typeof(DateTimeOffset), DataType.DateTime)]
    [FormulaFunctionOverloadParameter(1, 0, typeof(DateTimeOffset), FormulaFunctionOverloadParameterType.Normal, "moment")]
    [FormulaFunctionOverloadParameter(1, 1, typeof(TimeSpan), FormulaFunctionOverloadParameterType.Normal, "duration")]
    [FormulaFunctionOverload(2, typeof(TimeSpan), DataType.TimeSpan)]
    [FormulaFunctionOverloadParameter(2, 0, typeof(DateTimeOffset), FormulaFunctionOverloadParameterType.Normal, "end")]
    [FormulaFunctionOverloadParameter(2, 1, typeof(DateTimeOffset), FormulaFunctionOverloadParameterType.Normal, "start")]
    [FormulaFunctionOverload(3, typeof(long), DataType.Integer)]
    [FormulaFunctionOverloadParameter(3, 0, typeof(long), FormulaFunctionOverloadParameterType.Normal, "number")]
    [FormulaFunctionOverloadParameter(3, 1, typeof(long), FormulaFunctionOverloadParameterType.Normal, "number")]
    [FormulaFunctionOverload(4, typeof(decimal), DataType.Decimal)]
    [FormulaFunctionOverloadParameter(4, 0, typeof(decimal), FormulaFunctionOverloadParameterType.Normal, "number")]
    [FormulaFunctionOverloadParameter(4, 1, typeof(decimal), FormulaFunctionOverloadParameterType.Normal, "number")]
    [FormulaFunctionOverload(5, typeof(double), DataType.Float)]
    [FormulaFunctionOverloadParameter(5, 0, typeof(double), FormulaFunctionOverloadParameterType.Normal, "number")]
    [FormulaFunctionOverloadParameter(5, 1, typeof(double), FormulaFunctionOverloadParameterType.Normal, "number")]
    Subtract,

    /// <summary>
    /// All three overloads take one argument and differ by its type: a range, a moment, or a period
    /// name as listed in the remarks. For example, with "week" the result is the current week's
    /// Monday start.
    /// </summary>
    [FormulaFunctionDescription("The start of a date and time range, the start of the day of a date and time, or the start of the current period.")]
    [FormulaFunctionOverload(0, typeof(DateTimeOffset), DataType.DateTime)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(DateTimeOffsetRange), FormulaFunctionOverloadParameterType.Normal, "range")]
    [FormulaFunctionOverload(1, typeof(DateTimeOffset), DataType.DateTime)]
    [FormulaFunctionOverloadParameter(1, 0, typeof(DateTimeOffset), FormulaFunctionOverloadParameterType.Normal, "moment")]
    [FormulaFunctionOverload(2, typeof(DateTimeOffset), DataType.DateTime)]
    [FormulaFunctionOverloadParameter(2, 0, typeof(string), FormulaFunctionOverloadParameterType.Normal, "period")]
    Start,

    /// <summary>
    /// Mirrors Start. Because a period range excludes its end, End of the current "day" is the
    /// exclusive bound where the next day begins.
    /// </summary>
    [FormulaFunctionDescription("The end of a date and time range, the end of the day of a date and time, or the end of the current period.")]
    [FormulaFunctionOverload(0, typeof(DateTimeOffset), DataType.DateTime)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(DateTimeOffsetRange), FormulaFunctionOverloadParameterType.Normal, "range")]
    [FormulaFunctionOverload(1, typeof(DateTimeOffset), DataType.DateTime)]
    [FormulaFunctionOverloadParameter(1, 0, typeof(DateTimeOffset), FormulaFunctionOverloadParameterType.Normal, "moment")]
    [FormulaFunctionOverload(2, typeof(DateTimeOffset), DataType.DateTime)]
    [FormulaFunctionOverloadParameter(2, 0, typeof(string), FormulaFunctionOverloadParameterType.Normal, "period")]
    End,

    /// <summary>
    /// The parameter functions read the value of the view parameter whose id they are given.
    /// </summary>
    [FormulaFunctionDescription("The value of a date and time view parameter.")]
    [FormulaFunctionOverload(0, typeof(DateTimeOffset), DataType.DateTime)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(Guid), FormulaFunctionOverloadParameterType.Parameter, "parameter")]
    DateTimeParameter,

    /// <summary>
    /// Like DateTimeParameter, its one argument has kind Parameter and holds a view parameter id.
    /// Here the result is a Guid with DataType.Id.
    /// </summary>
    [FormulaFunctionDescription("The value of an id view parameter.")]
    [FormulaFunctionOverload(0, typeof(Guid), DataType.Id)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(Guid), FormulaFunctionOverloadParameterType.Parameter, "parameter")]
    GuidParameter,

    /// <summary>
    /// Same shape as GuidParameter, but the result is a string with DataType.SingleLineText.
    /// </summary>
    [FormulaFunctionDescription("The value of a text view parameter.")]
    [FormulaFunctionOverload(0, typeof(string), DataType.SingleLineText)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(Guid), FormulaFunctionOverloadParameterType.Parameter, "parameter")]
    StringParameter,

    /// <summary>
    /// The argument is a string, so the decimal value sits in the formula as text and comes back as
    /// a Decimal.
    /// </summary>
    [FormulaFunctionDescription("The decimal number written in the text.")]
    [FormulaFunctionOverload(0, typeof(decimal), DataType.Decimal)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(string), FormulaFunctionOverloadParameterType.Normal, "text")]
    DecimalLiteral,

    /// <summary>
    /// For example, 90 seconds is 900,000,000 ticks, and one day is 864,000,000,000.
    /// </summary>
    [FormulaFunctionDescription("The duration of the number of ticks (ten million to the second).")]
    [FormulaFunctionOverload(0, typeof(TimeSpan), DataType.TimeSpan)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(long), FormulaFunctionOverloadParameterType.Normal, "ticks")]
    TimeSpanLiteral,

    /// <summary>
    /// Gives a range rather than a moment: the range begins at the given moment.
    /// </summary>
    [FormulaFunctionDescription("The time from a date and time on.")]
    [FormulaFunctionOverload(0, typeof(DateTimeOffsetRange), DataType.DateTimeRange)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(DateTimeOffset), FormulaFunctionOverloadParameterType.Normal, "moment")]
    TimeframeAfter,

    /// <summary>
    /// The counterpart of TimeframeAfter: the range stops at the given moment.
    /// </summary>
    [FormulaFunctionDescription("The time up to a date and time.")]
    [FormulaFunctionOverload(0, typeof(DateTimeOffsetRange), DataType.DateTimeRange)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(DateTimeOffset), FormulaFunctionOverloadParameterType.Normal, "moment")]
    TimeframeBefore,

    /// <summary>
    /// Given "month" on the 17th, the range runs from the 1st of that month up to, but not
    /// including, the 1st of the next. Both bounds are taken in the workspace's time zone.
    /// </summary>
    [FormulaFunctionDescription("The current period.")]
    [FormulaFunctionOverload(0, typeof(DateTimeOffsetRange), DataType.DateTimeRange)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(string), FormulaFunctionOverloadParameterType.Normal, "period")]
    TimeframeCurrent,

    /// <summary>
    /// For "quarter" during February, the following quarter runs from April 1 up to July 1.
    /// </summary>
    [FormulaFunctionDescription("The period after the current one.")]
    [FormulaFunctionOverload(0, typeof(DateTimeOffsetRange), DataType.DateTimeRange)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(string), FormulaFunctionOverloadParameterType.Normal, "period")]
    TimeframeFollowing,

    /// <summary>
    /// For "week" on a Wednesday, the previous week runs from the Monday nine days earlier up to
    /// this week's Monday.
    /// </summary>
    [FormulaFunctionDescription("The period before the current one.")]
    [FormulaFunctionOverload(0, typeof(DateTimeOffsetRange), DataType.DateTimeRange)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(string), FormulaFunctionOverloadParameterType.Normal, "period")]
    TimeframePrevious,

    /// <summary>
    /// For "month" at noon on the 10th, nine and a half days of this month have passed. The result
    /// is therefore the previous month from its 1st up to noon on its 10th.
    /// </summary>
    [FormulaFunctionDescription("As much of the period before the current one as has passed of the current one.")]
    [FormulaFunctionOverload(0, typeof(DateTimeOffsetRange), DataType.DateTimeRange)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(string), FormulaFunctionOverloadParameterType.Normal, "period")]
    TimeframeSimilarBefore,

    /// <summary>
    /// The entity functions give the entity with the id they are given: Position an assignment (a
    /// person's place on a work item) and Status a list value.
    /// </summary>
    [FormulaFunctionDescription("The person with the id.")]
    [FormulaFunctionOverload(0, typeof(object), DataType.Person)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(Guid), FormulaFunctionOverloadParameterType.PersonEntity, "person")]
    Person,

    /// <summary>
    /// Its argument kind is WorkItemEntity rather than a plain Guid. The CLR return is object, and
    /// DataType.WorkItem carries the real type.
    /// </summary>
    [FormulaFunctionDescription("The work item with the id.")]
    [FormulaFunctionOverload(0, typeof(object), DataType.WorkItem)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(Guid), FormulaFunctionOverloadParameterType.WorkItemEntity, "workItem")]
    WorkItem,

    /// <summary>
    /// Same shape as Person, with argument kind ListValueEntity and DataType.ListValue.
    /// </summary>
    [FormulaFunctionDescription("The list value with the id.")]
    [FormulaFunctionOverload(0, typeof(object), DataType.ListValue)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(Guid), FormulaFunctionOverloadParameterType.ListValueEntity, "listValue")]
    Status,

    /// <summary>
    /// Same shape again, with argument kind AssignmentEntity and DataType.Assignment.
    /// </summary>
    [FormulaFunctionDescription("The assignment with the id.")]
    [FormulaFunctionOverload(0, typeof(object), DataType.Assignment)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(Guid), FormulaFunctionOverloadParameterType.AssignmentEntity, "assignment")]
    Position,

    /// <summary>
    /// Overload 0 reads a trait of the formula's own entity, and overload 1 reads a trait of an
    /// entity passed first. The result type follows the trait argument: position 0 in overload 0,
    /// position 1 in overload 1.
    /// </summary>
    [FormulaFunctionDescription("The value of a trait, of the entity the formula is about or of another entity.")]
    [FormulaFunctionOverload(0, typeof(object), DataType.None)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(Guid), FormulaFunctionOverloadParameterType.Trait, "trait")]
    [FormulaFunctionOverloadReturnTypeMatchesParameterType(0, 0)]
    [FormulaFunctionOverload(1, typeof(object), DataType.None)]
    [FormulaFunctionOverloadParameter(1, 0, typeof(object), FormulaFunctionOverloadParameterType.Normal, "entity")]
    [FormulaFunctionOverloadParameter(1, 1, typeof(Guid), FormulaFunctionOverloadParameterType.Trait, "trait")]
    [FormulaFunctionOverloadReturnTypeMatchesParameterType(1, 1)]
    TraitValue,

    /// <summary>
    /// The measure and the condition are QuotedFormula parameters, and the result type follows the
    /// measure at position 1. Overload 1 adds the condition as a third argument, and the condition
    /// must be a bool.
    /// </summary>
    [FormulaFunctionDescription("The sum of a measure over the entities of a subject that go with the entity the formula is about, optionally only those a condition holds for.")]
    [FormulaFunctionOverload(0, typeof(object), DataType.None)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(ITraitSubject), FormulaFunctionOverloadParameterType.Normal, "subject")]
    [FormulaFunctionOverloadParameter(0, 1, typeof(object), FormulaFunctionOverloadParameterType.QuotedFormula, "measure")]
    [FormulaFunctionOverloadReturnTypeMatchesParameterType(0, 1)]
    [FormulaFunctionOverload(1, typeof(object), DataType.None)]
    [FormulaFunctionOverloadParameter(1, 0, typeof(ITraitSubject), FormulaFunctionOverloadParameterType.Normal, "subject")]
    [FormulaFunctionOverloadParameter(1, 1, typeof(object), FormulaFunctionOverloadParameterType.QuotedFormula, "measure")]
    [FormulaFunctionOverloadParameter(1, 2, typeof(bool), FormulaFunctionOverloadParameterType.QuotedFormula, "condition")]
    [FormulaFunctionOverloadReturnTypeMatchesParameterType(1, 1)]
    Sum,

    /// <summary>
    /// Both parameters are declared object. The attribute listing positions 0 and 1 is what ties
    /// their types together.
    /// </summary>
    [FormulaFunctionDescription("Whether two values are the same.")]
    [FormulaFunctionOverload(0, typeof(bool), DataType.Boolean)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(object), FormulaFunctionOverloadParameterType.Normal, "value")]
    [FormulaFunctionOverloadParameter(0, 1, typeof(object), FormulaFunctionOverloadParameterType.Normal, "value")]
    [FormulaFunctionOverloadParametersMustBeSameType(0, 0, 1)]
    Equal,

    /// <summary>
    /// Both arguments must be IComparable and, through the attribute on positions 0 and 1, of the
    /// same type.
    /// </summary>
    [FormulaFunctionDescription("Whether the first value comes before the second.")]
    [FormulaFunctionOverload(0, typeof(bool), DataType.Boolean)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(IComparable), FormulaFunctionOverloadParameterType.Normal, "value")]
    [FormulaFunctionOverloadParameter(0, 1, typeof(IComparable), FormulaFunctionOverloadParameterType.Normal, "value")]
    [FormulaFunctionOverloadParametersMustBeSameType(0, 0, 1)]
    LessThan,

    /// <summary>
    /// The same shape as LessThan with the order reversed: GreaterThan(a, b) holds when b comes
    /// before a.
    /// </summary>
    [FormulaFunctionDescription("Whether the first value comes after the second.")]
    [FormulaFunctionOverload(0, typeof(bool), DataType.Boolean)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(IComparable), FormulaFunctionOverloadParameterType.Normal, "value")]
    [FormulaFunctionOverloadParameter(0, 1, typeof(IComparable), FormulaFunctionOverloadParameterType.Normal, "value")]
    [FormulaFunctionOverloadParametersMustBeSameType(0, 0, 1)]
    GreaterThan,

    /// <summary>
    /// A Normal condition followed by a Repeating one needs at least one argument. For example, in
    /// And(a, b, c), a fills position 0 and b and c fill the repeating position.
    /// </summary>
    [FormulaFunctionDescription("Whether every condition holds.")]
    [FormulaFunctionOverload(0, typeof(bool), DataType.Boolean)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(bool), FormulaFunctionOverloadParameterType.Normal, "condition")]
    [FormulaFunctionOverloadParameter(0, 1, typeof(bool), FormulaFunctionOverloadParameterType.Repeating, "conditions")]
    And,

    /// <summary>
    /// Same parameter layout as And: one required condition, then any number more.
    /// </summary>
    [FormulaFunctionDescription("Whether any condition holds.")]
    [FormulaFunctionOverload(0, typeof(bool), DataType.Boolean)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(bool), FormulaFunctionOverloadParameterType.Normal, "condition")]
    [FormulaFunctionOverloadParameter(0, 1, typeof(bool), FormulaFunctionOverloadParameterType.Repeating, "conditions")]
    Or,

    /// <summary>
    /// Takes exactly one bool condition and has no repeating part.
    /// </summary>
    [FormulaFunctionDescription("Whether the condition does not hold.")]
    [FormulaFunctionOverload(0, typeof(bool), DataType.Boolean)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(bool), FormulaFunctionOverloadParameterType.Normal, "condition")]
    Not,
}
