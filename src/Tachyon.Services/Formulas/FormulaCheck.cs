/*
 * Holds the result of checking one formula node: its fault, result type and chosen overload, with
 * a check for each argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tachyon.Data;

namespace Tachyon.Services.Formulas;

public sealed record FormulaCheck
{
    public required IFormulaNode Node { get; init; }
    public FormulaCheckFault Fault { get; init; } = FormulaCheckFault.None;
    public Type? ResultType { get; init; }
    public BuiltInType? ResultEntityType { get; init; }
    public IRuntimeFormulaFunctionOverload? Overload { get; init; }
    public IReadOnlyList<FormulaCheck> Arguments { get; init; } = [];
    /// <summary>
    /// Recursive: a check is valid only when it and every nested argument check have no fault.
    /// </summary>
    public bool IsValid => Fault == FormulaCheckFault.None && Arguments.All(argument => argument.IsValid);
}
