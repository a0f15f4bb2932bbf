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
        [DataType.Person] = BuiltInType.Person,
        [DataType.Assignment] = BuiltInType.Assignment,
        [DataType.ListValue] = BuiltInType.ListValue,
        [DataType.TimeSlice] = BuiltInType.TimeSlice,
        [DataType.WorkItem] = BuiltInType.WorkItem,
        [DataType.Trait] = BuiltInType.Trait,
    };

    /// <summary>
    /// Each entity parameter takes the id of an entity of its built-in type, such as an entity
    /// reference of that type.
    /// </summary>
    static readonly IReadOnlyDictionary<FormulaFunctionOverloadParameterType, BuiltInType> entityParameterTypes = new Dictionary<FormulaFunctionOverloadParameterType, BuiltInType>
    {
        [FormulaFunctionOverloadParameterType.AssignmentEntity] = BuiltInType.Assignment,
        [FormulaFunctionOverloadParameterType.TraitEntity] = BuiltInType.Trait,
        [FormulaFunctionOverloadParameterType.PersonEntity] = BuiltInType.Person,
        [FormulaFunctionOverloadParameterType.ListValueEntity] = BuiltInType.ListValue,
        [FormulaFunctionOverloadParameterType.TimeSliceEntity] = BuiltInType.TimeSlice,
        [FormulaFunctionOverloadParameterType.WorkItemEntity] = BuiltInType.WorkItem,
    };

    /// <summary>
    /// Trait parameters map to the data type of the trait's value, not to an entity type. A trait
    /// argument is checked by the data type of the trait it names.
    /// </summary>
    static readonly IReadOnlyDictionary<FormulaFunctionOverloadParameterType, DataType> traitReferenceParameterTypes = new Dictionary<FormulaFunctionOverloadParameterType, DataType>
    {
        [FormulaFunctionOverloadParameterType.PersonTrait] = DataType.Person,
        [FormulaFunctionOverloadParameterType.AssignmentTrait] = DataType.Assignment,
        [FormulaFunctionOverloadParameterType.ListValueTrait] = DataType.ListValue,
        [FormulaFunctionOverloadParameterType.TimeSliceTrait] = DataType.TimeSlice,
        [FormulaFunctionOverloadParameterType.WorkItemTrait] = DataType.WorkItem,
        [FormulaFunctionOverloadParameterType.TraitTrait] = DataType.Trait,
    };

    /// <summary>
    /// Each intrinsic value parameter takes an intrinsic value of one entity type. A lookup by
    /// parameter type yields that entity type.
    /// </summary>
    static readonly IReadOnlyDictionary<FormulaFunctionOverloadParameterType, BuiltInType> intrinsicValueParameterTypes = new Dictionary<FormulaFunctionOverloadParameterType, BuiltInType>
    {
        [FormulaFunctionOverloadParameterType.AssignmentIntrinsicValue] = BuiltInType.Assignment,
        [FormulaFunctionOverloadParameterType.PersonIntrinsicValue] = BuiltInType.Person,
        [FormulaFunctionOverloadParameterType.TimeSliceIntrinsicValue] = BuiltInType.TimeSlice,
        [FormulaFunctionOverloadParameterType.TraitIntrinsicValue] = BuiltInType.Trait,
        [FormulaFunctionOverloadParameterType.WorkItemIntrinsicValue] = BuiltInType.WorkItem,
    };

    static readonly IReadOnlyDictionary<FormulaFunctionOverloadParameterType, BuiltInType> quotedFormulaParameterTypes = new Dictionary<FormulaFunctionOverloadParameterType, BuiltInType>
    {
        [FormulaFunctionOverloadParameterType.QuotedPersonFormula] = BuiltInType.Person,
        [FormulaFunctionOverloadParameterType.QuotedAssignmentFormula] = BuiltInType.Assignment,
        [FormulaFunctionOverloadParameterType.QuotedListValueFormula] = BuiltInType.ListValue,
        [FormulaFunctionOverloadParameterType.QuotedTimeSliceFormula] = BuiltInType.TimeSlice,
        [FormulaFunctionOverloadParameterType.QuotedWorkItemFormula] = BuiltInType.WorkItem,
        [FormulaFunctionOverloadParameterType.QuotedTraitFormula] = BuiltInType.Trait,
    };

    /// <summary>
    /// Read once from the attributes on the members of IntrinsicValue, and read-only through its
    /// declared type.
    /// </summary>
    static readonly IReadOnlyDictionary<IntrinsicValue, IntrinsicValueTypeAttribute> intrinsicValueTypes = Enum.GetValues<IntrinsicValue>().ToDictionary(value => value, value => (IntrinsicValueTypeAttribute)Attribute.GetCustomAttribute(typeof(IntrinsicValue).GetField(value.ToString())!, typeof(IntrinsicValueTypeAttribute))!);

    /// <summary>
    /// None maps to object, so a value of unknown type can stand in for any of them. Each entity
    /// data type maps to Guid, the id its trait values hold, but a list value is the entity itself.
    /// </summary>
    static readonly IReadOnlyDictionary<DataType, Type> valueTypesByDataType = new Dictionary<DataType, Type>
    {
        [DataType.Boolean] = typeof(bool),
        [DataType.DateTime] = typeof(DateTimeOffset),
        [DataType.Float] = typeof(double),
        [DataType.Person] = typeof(Guid),
        [DataType.Assignment] = typeof(Guid),
        [DataType.ListValue] = typeof(object),
        [DataType.SingleLineText] = typeof(string),
        [DataType.TimeSlice] = typeof(Guid),
        [DataType.WorkItem] = typeof(Guid),
        [DataType.MultiLineText] = typeof(string),
        [DataType.Id] = typeof(Guid),
        [DataType.Integer] = typeof(long),
        [DataType.Decimal] = typeof(decimal),
        [DataType.None] = typeof(object),
        [DataType.TimeSpan] = typeof(TimeSpan),
        [DataType.DateTimeRange] = typeof(DateTimeOffsetRange),
        [DataType.Subject] = typeof(ITraitSubject),
        [DataType.DataType] = typeof(DataType),
        [DataType.Trait] = typeof(Guid),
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
