namespace Tachyon.Services.Views;

using System.Collections.Generic;
using Tachyon.Data;

public static class ViewExtensions
{
    /// <summary>
    /// Maps built-in types to the data type, formula function, intrinsic value and display text
    /// used when offering entities for choice.
    /// </summary>
    private static readonly IReadOnlyDictionary<BuiltInType, (DataType DataType, FormulaFunction Function, IntrinsicValue IntrinsicValue, string Display)> choosableEntities;
}
