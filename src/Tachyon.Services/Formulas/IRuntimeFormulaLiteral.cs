/*
 * A runtime formula node that holds a fixed value and can be compared with other nodes.
 */
namespace Tachyon.Services.Formulas;

using System;
using Tachyon.Data;

public interface IRuntimeFormulaLiteral : IRuntimeFormulaNode, IEquatable<IRuntimeFormulaNode>, IEquatable<IRuntimeFormulaLiteral>
{
    object Value { get; }
}
