using Tachyon.Data;
using Tachyon.Data.Search;
using static OneOf.Functions;

namespace Tachyon.Services.Actions;

static partial class ActionRules
{
    /// <summary>
    /// The CLR type that holds each scalar data type; types with no stored value map to void.
    /// </summary>
    private static readonly IReadOnlyDictionary<DataType, Type> valueTypes = new Dictionary<DataType, Type>
    {
        [DataType.Boolean] = typeof(bool),
        [DataType.DateTime] = typeof(DateTimeOffset),
        [DataType.DayOfWeek] = typeof(DayOfWeek),
        [DataType.Float] = typeof(double),
        [DataType.Integer] = typeof(long),
        [DataType.Reference] = typeof(Guid),
        [DataType.Text] = typeof(string),
        [DataType.TimeSpan] = typeof(TimeSpan),
        [DataType.None] = typeof(void),
        [DataType.Maybe] = typeof(void),
        [DataType.Owner] = typeof(void),
        [DataType.Void] = typeof(void)
    };

    /// <summary>
    /// Data types that stand for entities, with the built in type of each.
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
    /// Types an action formula may target; Settings and User are targets here although they are not
    /// entity data types above.
    /// </summary>
    private static readonly IReadOnlySet<BuiltInType> formulaTargetTypes = new HashSet<BuiltInType>
    {
        BuiltInType.Assignment,
        BuiltInType.ListValue,
        BuiltInType.Person,
        BuiltInType.Settings,
        BuiltInType.TimeSlice,
        BuiltInType.Trait,
        BuiltInType.User,
        BuiltInType.WorkItem
    };
}
