using Tachyon.Data;

namespace Tachyon.Services.Folios;

/// <summary>
///   The data types of Dynamo formula function results whose type is known statically.
/// </summary>
public static class FolioDisplayDataTypes
{
    /// <summary>
    /// Maps a referencing function to the data type of its result, so a display built from one of
    /// these calls gets its type without evaluating it.
    /// </summary>
    static readonly IReadOnlyDictionary<FormulaFunction, DataType> dataTypesByReferencingFunction = new Dictionary<FormulaFunction, DataType>
    {
        [FormulaFunction.Person] = PrimitiveDataTypes.Person,
        [FormulaFunction.Position] = PrimitiveDataTypes.Position,
        [FormulaFunction.Status] = PrimitiveDataTypes.Status,
        [FormulaFunction.TimeframeAfter] = PrimitiveDataTypes.Timeframe,
        [FormulaFunction.TimeframeBefore] = PrimitiveDataTypes.Timeframe,
        [FormulaFunction.TimeframeCurrent] = PrimitiveDataTypes.Timeframe,
        [FormulaFunction.TimeframeFollowing] = PrimitiveDataTypes.Timeframe,
        [FormulaFunction.TimeframePrevious] = PrimitiveDataTypes.Timeframe,
        [FormulaFunction.TimeframeSimilarBefore] = PrimitiveDataTypes.Timeframe,
        [FormulaFunction.WorkItem] = PrimitiveDataTypes.WorkItem,
    };

    /// <summary>
    /// Maps a runtime result type to its data type. Only the five entity reference types are
    /// listed, so any other result type has no entry here.
    /// </summary>
    static readonly IReadOnlyDictionary<Type, DataType> dataTypesByResultType = new Dictionary<Type, DataType>
    {
        [typeof(PersonReference)] = PrimitiveDataTypes.Person,
        [typeof(PositionReference)] = PrimitiveDataTypes.Position,
        [typeof(StatusReference)] = PrimitiveDataTypes.Status,
        [typeof(TimeframeReference)] = PrimitiveDataTypes.Timeframe,
        [typeof(WorkItemReference)] = PrimitiveDataTypes.WorkItem,
    };
}
