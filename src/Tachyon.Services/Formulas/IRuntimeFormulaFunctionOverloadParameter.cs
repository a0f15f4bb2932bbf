/*
 * Describes one parameter of a formula function overload: its parameter kind, position, name and
 * CLR type.
 */
namespace Tachyon.Services.Formulas;

using System;
using Tachyon.Data;

public interface IRuntimeFormulaFunctionOverloadParameter
{
    FormulaFunctionOverloadParameterType FormulaFunctionOverloadParameterType { get; }

    int Index { get; }

    string Name { get; }

    Type Type { get; }
}
