/*
 * Builds the formula function catalog once, by reflection over the attributes on each member of
 * the FormulaFunction enumeration. Each overload attribute becomes an overload object, gathering
 * its parameters and constraints from sibling attributes that carry the same overload index. An
 * overload is polymorphic when some of its parameters must share one type or its return type
 * follows a parameter. The overloads are then indexed by function, by return type for the
 * non-polymorphic ones, and listed apart when polymorphic.
 */
namespace Tachyon.Services.Formulas;

using System.Collections.Immutable;
using Tachyon.Data;

/// <summary>
/// A catalog of runtime formula functions.
/// </summary>
public class RuntimeFormulaFunctionCatalog : IRuntimeFormulaFunctionCatalog
{
    /// <summary>
    /// Reads the catalog from the FormulaFunction* attributes on the members of <see cref="FormulaFunction" />.
    /// </summary>
    public RuntimeFormulaFunctionCatalog()
    {
        var descriptions = new Dictionary<FormulaFunction, string>();
        var overloads = new List<IRuntimeFormulaFunctionOverload>();
        foreach (var formulaFunction in Enum.GetValues<FormulaFunction>())
        {
            // Attributes sit on the enum member's field, which is looked up by the value's name.
            var field = typeof(FormulaFunction).GetField(formulaFunction.ToString())!;
            // The list pattern matches only when exactly one description attribute is present, so
            // a function with none is left out of the descriptions.
            if (field.GetCustomAttributes(typeof(FormulaFunctionDescriptionAttribute), false) is [FormulaFunctionDescriptionAttribute description])
                descriptions.Add(formulaFunction, description.Description);
            // Each attribute kind is read once per function, then split by overload index inside
            // the loop below.
            var parameters = field.GetCustomAttributes(typeof(FormulaFunctionOverloadParameterAttribute), false).Cast<FormulaFunctionOverloadParameterAttribute>().ToList();
            var sameTypes = field.GetCustomAttributes(typeof(FormulaFunctionOverloadParametersMustBeSameTypeAttribute), false).Cast<FormulaFunctionOverloadParametersMustBeSameTypeAttribute>().ToList();
            var returnTypes = field.GetCustomAttributes(typeof(FormulaFunctionOverloadReturnTypeMatchesParameterTypeAttribute), false).Cast<FormulaFunctionOverloadReturnTypeMatchesParameterTypeAttribute>().ToList();
            // Declared inside the function loop, so polymorphic numbering restarts at zero for
            // each function.
            var polymorphicIndex = 0;
            // Overloads are visited in overload index order, which fixes the order of the
            // polymorphic indices assigned below.
            foreach (var overload in field.GetCustomAttributes(typeof(FormulaFunctionOverloadAttribute), false).Cast<FormulaFunctionOverloadAttribute>().OrderBy(overload => overload.OverloadIndex))
            {
                var overloadParameters = parameters.Where(parameter => parameter.OverloadIndex == overload.OverloadIndex).OrderBy(parameter => parameter.ParameterIndex)
                    .Select(parameter => (IRuntimeFormulaFunctionOverloadParameter)new RuntimeFormulaFunctionOverloadParameter(parameter.ParameterIndex, parameter.Type, parameter.ParameterType, parameter.Name)).ToList();
                // Indices in the attribute are positions in the ordered parameter list. For
                // example, indices 0 and 1 select the first two parameters.
                var mustBeSameType = sameTypes.Where(sameType => sameType.OverloadIndex == overload.OverloadIndex).SelectMany(sameType => sameType.ParameterIndices).Select(index => overloadParameters[index]).ToList();
                // Only the first matching return-type attribute is used.
                var returnTypeFromParameter = returnTypes.FirstOrDefault(returnType => returnType.OverloadIndex == overload.OverloadIndex) is { } matches ? overloadParameters[matches.ParameterIndex] : null;
                var isPolymorphic = mustBeSameType.Count > 0 || returnTypeFromParameter is not null;
                // For example, overloads 0 (plain), 1 and 2 (both polymorphic) get indices 0, 0
                // and 1.
                overloads.Add(new RuntimeFormulaFunctionOverload(formulaFunction, isPolymorphic ? polymorphicIndex++ : overload.OverloadIndex, overload.ReturnType, overload.DataType, overloadParameters, mustBeSameType, returnTypeFromParameter));
            }
        }
        FormulaFunctionDescriptions = descriptions;
        FormulaFunctionOverloads = overloads;
        FormulaFunctionOverloadsByFunction = overloads.GroupBy(overload => overload.FormulaFunction).ToDictionary(group => group.Key, group => (IReadOnlyList<IRuntimeFormulaFunctionOverload>)[.. group]);
        PolymorphicFormulaFunctionOverloads = [.. overloads.Where(IsPolymorphic)];
        // Polymorphic overloads are left out because their return type is not fixed.
        FormulaFunctionOverloadsByReturnType = overloads.Where(overload => !IsPolymorphic(overload)).GroupBy(overload => overload.ReturnType).ToDictionary(group => group.Key, group => (IReadOnlyList<IRuntimeFormulaFunctionOverload>)[.. group]);

        static bool IsPolymorphic(IRuntimeFormulaFunctionOverload overload) => overload.ParametersMustBeSameType.Count > 0 || overload.ReturnTypeFromParameter is not null;
    }

    /// <summary>
    /// Descriptions of formula functions available.
    /// </summary>
    public IReadOnlyDictionary<FormulaFunction, string> FormulaFunctionDescriptions { get; }

    /// <summary>
    /// The formula function overloads available.
    /// </summary>
    public IReadOnlyList<IRuntimeFormulaFunctionOverload> FormulaFunctionOverloads { get; }

    /// <summary>
    /// The formula function overloads available, grouped by function.
    /// </summary>
    public IReadOnlyDictionary<FormulaFunction, IReadOnlyList<IRuntimeFormulaFunctionOverload>> FormulaFunctionOverloadsByFunction { get; }

    /// <summary>
    /// The distinct formula function overloads available, grouped by return type.
    /// </summary>
    public IReadOnlyDictionary<Type, IReadOnlyList<IRuntimeFormulaFunctionOverload>> FormulaFunctionOverloadsByReturnType { get; }

    /// <summary>
    /// All polymorphic formula function overloads, from every formula function that has any.
    /// </summary>
    public IReadOnlyList<IRuntimeFormulaFunctionOverload> PolymorphicFormulaFunctionOverloads { get; }
}
