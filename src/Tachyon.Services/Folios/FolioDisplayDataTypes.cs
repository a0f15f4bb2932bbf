/*
 * Maps formula functions and result types to the data type their results always have, using two
 * fixed lookup tables that are built once and never change.
 */
using Tachyon.Data;
using Tachyon.Services.Dynamo;

namespace Tachyon.Services.Folios;

/// <summary>
///   The data types of Dynamo formula function results whose type is known statically.
/// </summary>
public static class FolioDisplayDataTypes
{
    /// <summary>
    /// Keyed by function, so a call's data type is known from its head alone; for example, Status
    /// gives ListValue and all six timeframe functions give DateTimeRange, while any other function
    /// has no entry.
    /// </summary>
    static readonly IReadOnlyDictionary<FormulaFunction, DataType> dataTypesByReferencingFunction = new Dictionary<FormulaFunction, DataType>
    {
        [FormulaFunction.Person] = DataType.Person,
        [FormulaFunction.Position] = DataType.Assignment,
        [FormulaFunction.Status] = DataType.ListValue,
        [FormulaFunction.TimeframeAfter] = DataType.DateTimeRange,
        [FormulaFunction.TimeframeBefore] = DataType.DateTimeRange,
        [FormulaFunction.TimeframeCurrent] = DataType.DateTimeRange,
        [FormulaFunction.TimeframeFollowing] = DataType.DateTimeRange,
        [FormulaFunction.TimeframePrevious] = DataType.DateTimeRange,
        [FormulaFunction.TimeframeSimilarBefore] = DataType.DateTimeRange,
        [FormulaFunction.WorkItem] = DataType.WorkItem,
    };

    /// <summary>
    /// Keys are matched by exact Type equality, so a concrete class implementing IDynamoPerson is
    /// not found under the interface's key.
    /// </summary>
    static readonly IReadOnlyDictionary<Type, DataType> dataTypesByResultType = new Dictionary<Type, DataType>
    {
        [typeof(IDynamoPerson)] = DataType.Person,
        [typeof(IDynamoAssignment)] = DataType.Assignment,
        [typeof(IDynamoListValue)] = DataType.ListValue,
        [typeof(DateTimeOffsetRange)] = DataType.DateTimeRange,
        [typeof(IDynamoWorkItem)] = DataType.WorkItem,
    };
}
