namespace Tachyon.Data;

/// <summary>
/// The functions a <see cref="FormulaFunctionCallNode" /> calls. Values are stored, so new functions
/// go at the end. Each field's FormulaFunction* attributes describe its overloads.
/// </summary>
public enum FormulaFunction
{
    Add,
    Subtract,
    Start,
    End,

    /// <summary>
    /// The parameter functions read the value of the view parameter whose id they are given.
    /// </summary>
    [FormulaFunctionOverload(0, typeof(DateTimeOffset), DataType.DateTime)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(Guid), FormulaFunctionOverloadParameterType.Parameter, "parameter")]
    DateTimeParameter,

    [FormulaFunctionOverload(0, typeof(Guid), DataType.Id)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(Guid), FormulaFunctionOverloadParameterType.Parameter, "parameter")]
    GuidParameter,

    [FormulaFunctionOverload(0, typeof(string), DataType.SingleLineText)]
    [FormulaFunctionOverloadParameter(0, 0, typeof(Guid), FormulaFunctionOverloadParameterType.Parameter, "parameter")]
    StringParameter,

    DecimalLiteral,
    TimeSpanLiteral,
    TimeframeAfter,
    TimeframeBefore,
    TimeframeCurrent,
    TimeframeFollowing,
    TimeframePrevious,
    TimeframeSimilarBefore,
    Person,
    WorkItem,
    Status,
    Position,
}
