/*
 * Lookup tables for actions: the CLR type that carries each plain data type's value, the built-in
 * entity type that each entity data type refers to, and the built-in types an action formula may
 * target.
 */
using Tachyon.Data;

namespace Tachyon.Services.Actions;

static partial class ActionRules
{
    /// <summary>
    /// The None, Subject and DataType data types map to void. Single-line and multi-line text both
    /// map to string. Every other entry maps to one value type.
    /// </summary>
    private static readonly IReadOnlyDictionary<DataType, Type> valueTypes = new Dictionary<DataType, Type>
    {
        [DataType.Boolean] = typeof(bool),
        [DataType.DateTime] = typeof(DateTimeOffset),
        [DataType.DateTimeRange] = typeof(DateTimeOffsetRange),
        [DataType.Float] = typeof(double),
        [DataType.Integer] = typeof(long),
        [DataType.Id] = typeof(Guid),
        [DataType.SingleLineText] = typeof(string),
        [DataType.TimeSpan] = typeof(TimeSpan),
        [DataType.None] = typeof(void),
        [DataType.Subject] = typeof(void),
        [DataType.DataType] = typeof(void),
        [DataType.MultiLineText] = typeof(string),
        [DataType.Decimal] = typeof(decimal)
    };

    /// <summary>
    /// Each entry pairs an entity data type with the built-in type of the same name. The six values
    /// here are the same six listed in formulaTargetTypes.
    /// </summary>
    private static readonly IReadOnlyDictionary<DataType, BuiltInType> entityTypes = new Dictionary<DataType, BuiltInType>
    {
        [DataType.Assignment] = BuiltInType.Assignment,
        [DataType.ListValue] = BuiltInType.ListValue,
        [DataType.Person] = BuiltInType.Person,
        [DataType.TimeSlice] = BuiltInType.TimeSlice,
        [DataType.Trait] = BuiltInType.Trait,
        [DataType.WorkItem] = BuiltInType.WorkItem
    };

    /// <summary>
    /// Types an action formula may target: the entity types above.
    /// </summary>
    private static readonly IReadOnlySet<BuiltInType> formulaTargetTypes = new HashSet<BuiltInType>
    {
        BuiltInType.Assignment,
        BuiltInType.ListValue,
        BuiltInType.Person,
        BuiltInType.TimeSlice,
        BuiltInType.Trait,
        BuiltInType.WorkItem
    };
}
