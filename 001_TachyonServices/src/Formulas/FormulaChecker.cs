using System.Collections.Concurrent;
using OneOf;
using Tachyon.Data;

namespace Tachyon.Services.Formulas;

/// <summary>
///   Determines the outcome of checking formulas against a context.
/// </summary>
public partial class FormulaChecker : IFormulaChecker
{
    /// <summary>
    /// Overload match scores, ranked so that a higher value is a better fit. A candidate scored
    /// noMatch (-1) ranks below an unknown one (0), so it is ruled out. Changing the order of these
    /// values changes which overload wins.
    /// </summary>
    const int exactMatch = 2;
    const int looseMatch = 1;
    const int noMatch = -1;
    const int unknownMatch = 0;

    static readonly IReadOnlyDictionary<DataType, BuiltInType> entityTypesByDataType = new Dictionary<DataType, BuiltInType>
    {
        [PrimitiveDataTypes.Person] = PrimitiveBuiltInTypes.Person,
        [PrimitiveDataTypes.Position] = PrimitiveBuiltInTypes.Position,
        [PrimitiveDataTypes.Status] = PrimitiveBuiltInTypes.Status,
        [PrimitiveDataTypes.Timeframe] = PrimitiveBuiltInTypes.Timeframe,
        [PrimitiveDataTypes.WorkItem] = PrimitiveBuiltInTypes.WorkItem,
    };

    /// <summary>
    /// ISubjectable maps to Position, the same as IParentedPosition, so a position argument can
    /// fill either parameter.
    /// </summary>
    static readonly IReadOnlyDictionary<FormulaFunctionOverloadParameterType, BuiltInType> entityParameterTypes = new Dictionary<FormulaFunctionOverloadParameterType, BuiltInType>
    {
        [FormulaFunctionOverloadParameterType.IParentedPosition] = PrimitiveBuiltInTypes.Position,
        [FormulaFunctionOverloadParameterType.ISubjectable] = PrimitiveBuiltInTypes.Position,
        [FormulaFunctionOverloadParameterType.Person] = PrimitiveBuiltInTypes.Person,
        [FormulaFunctionOverloadParameterType.Position] = PrimitiveBuiltInTypes.Position,
        [FormulaFunctionOverloadParameterType.Status] = PrimitiveBuiltInTypes.Status,
        [FormulaFunctionOverloadParameterType.Timeframe] = PrimitiveBuiltInTypes.Timeframe,
        [FormulaFunctionOverloadParameterType.WorkItem] = PrimitiveBuiltInTypes.WorkItem,
    };

    /// <summary>
    /// Trait parameters map to the data type of the trait's value, not to an entity type. A trait
    /// argument is checked by the data type of the trait it names.
    /// </summary>
    static readonly IReadOnlyDictionary<FormulaFunctionOverloadParameterType, DataType> traitReferenceParameterTypes = new Dictionary<FormulaFunctionOverloadParameterType, DataType>
    {
        [FormulaFunctionOverloadParameterType.PersonTrait] = PrimitiveDataTypes.Person,
        [FormulaFunctionOverloadParameterType.PositionTrait] = PrimitiveDataTypes.Position,
        [FormulaFunctionOverloadParameterType.StatusTrait] = PrimitiveDataTypes.Status,
        [FormulaFunctionOverloadParameterType.TimeframeTrait] = PrimitiveDataTypes.Timeframe,
        [FormulaFunctionOverloadParameterType.WorkItemTrait] = PrimitiveDataTypes.WorkItem,
    };

    /// <summary>
    /// Plain, list and dictionary shapes of an intrinsic value all map to one entity type. A lookup
    /// by parameter type yields only that entity, not the shape.
    /// </summary>
    static readonly IReadOnlyDictionary<FormulaFunctionOverloadParameterType, BuiltInType> intrinsicValueParameterTypes = new Dictionary<FormulaFunctionOverloadParameterType, BuiltInType>
    {
        [FormulaFunctionOverloadParameterType.IPositionValue] = PrimitiveBuiltInTypes.Position,
        [FormulaFunctionOverloadParameterType.IPositionValueList] = PrimitiveBuiltInTypes.Position,
        [FormulaFunctionOverloadParameterType.IPositionValueListValue] = PrimitiveBuiltInTypes.Position,
        [FormulaFunctionOverloadParameterType.IStatusValue] = PrimitiveBuiltInTypes.Status,
        [FormulaFunctionOverloadParameterType.IStatusValueList] = PrimitiveBuiltInTypes.Status,
        [FormulaFunctionOverloadParameterType.IStatusValueListValue] = PrimitiveBuiltInTypes.Status,
        [FormulaFunctionOverloadParameterType.IStatusValueSubjectAlertDictionary] = PrimitiveBuiltInTypes.Status,
        [FormulaFunctionOverloadParameterType.IStatusValueSubjectAlertDictionaryValue] = PrimitiveBuiltInTypes.Status,
    };

    static readonly IReadOnlyDictionary<FormulaFunctionOverloadParameterType, BuiltInType> quotedFormulaParameterTypes = new Dictionary<FormulaFunctionOverloadParameterType, BuiltInType>
    {
        [FormulaFunctionOverloadParameterType.QuotedFormulaPerson] = PrimitiveBuiltInTypes.Person,
        [FormulaFunctionOverloadParameterType.QuotedFormulaPosition] = PrimitiveBuiltInTypes.Position,
        [FormulaFunctionOverloadParameterType.QuotedFormulaStatus] = PrimitiveBuiltInTypes.Status,
        [FormulaFunctionOverloadParameterType.QuotedFormulaTimeframe] = PrimitiveBuiltInTypes.Timeframe,
        [FormulaFunctionOverloadParameterType.QuotedFormulaWorkItem] = PrimitiveBuiltInTypes.WorkItem,
    };

    /// <summary>
    /// This table starts empty and is read-only through its declared type, so lookups in it find
    /// nothing unless it is filled elsewhere.
    /// </summary>
    static readonly IReadOnlyDictionary<IntrinsicValue, IntrinsicValueTypeAttribute> intrinsicValueTypes = new Dictionary<IntrinsicValue, IntrinsicValueTypeAttribute>();

    /// <summary>
    /// Unknown maps to a OneOf over every value type, so an argument of unknown type can stand in
    /// for any of them. Each list data type maps to its reference-list type, not to the interface
    /// listed in the OneOf.
    /// </summary>
    static readonly IReadOnlyDictionary<DataType, Type> valueTypesByDataType = new Dictionary<DataType, Type>
    {
        [PrimitiveDataTypes.Boolean] = typeof(bool),
        [PrimitiveDataTypes.DateTimeOffset] = typeof(DateTimeOffset),
        [PrimitiveDataTypes.Double] = typeof(double),
        [PrimitiveDataTypes.Person] = typeof(PersonReference),
        [PrimitiveDataTypes.Position] = typeof(PositionReference),
        [PrimitiveDataTypes.Status] = typeof(StatusReference),
        [PrimitiveDataTypes.Text] = typeof(string),
        [PrimitiveDataTypes.Timeframe] = typeof(TimeframeReference),
        [PrimitiveDataTypes.WorkItem] = typeof(WorkItemReference),
        [PrimitiveDataTypes.PersonList] = typeof(PersonReferenceList),
        [PrimitiveDataTypes.PositionList] = typeof(PositionReferenceList),
        [PrimitiveDataTypes.StatusList] = typeof(StatusReferenceList),
        [PrimitiveDataTypes.TimeframeList] = typeof(TimeframeReferenceList),
        [PrimitiveDataTypes.Unknown] = typeof(OneOf<PersonReference, PositionReference, StatusReference, TimeframeReference, WorkItemReference, bool, DateTimeOffset, double, string, IPersonList, IPositionList, IStatusList, ITimeframeList>),
        [PrimitiveDataTypes.WorkItemList] = typeof(WorkItemReferenceList),
    };

    readonly HashSet<IRuntimeFormulaFunctionOverloadParameter> booleanCoercingParameters = [];
    readonly HashSet<IRuntimeFormulaFunctionOverload> plainOverloadsBesideSpecialForms = [];
    readonly HashSet<Tachyon.Data.FormulaFunction> scopedFunctions;
    readonly IRuntimeFormulaFunctionCatalog runtimeFormulaFunctionCatalog;
}

/// <summary>
///   Provides a concrete implementation of a static formula checking context.
/// </summary>
public sealed partial class FormulaCheckingContext : IFormulaCheckingContext
{
    /// <summary>
    /// Each of these stays null until set, and a lookup against a null table finds no type.
    /// </summary>
    IReadOnlyDictionary<Guid, DataType>? parameterDataTypesById;
    IReadOnlyDictionary<Guid, DataType>? traitDataTypesById;
    IReadOnlyDictionary<Guid, ITraitSubject>? traitSubjectsById;
}
