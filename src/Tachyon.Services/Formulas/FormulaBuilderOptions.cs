/*
 * Configures a formula builder: what it checks against, any starting formula, and what the result
 * must be.
 */
using System;
using System.Collections.Generic;
using Tachyon.Data;

namespace Tachyon.Services.Formulas;

public class FormulaBuilderOptions
{
    public required IFormulaCheckingContext Context { get; init; }
    public IFormulaNode? Formula { get; init; }
    /// <summary>
    /// When true, an empty root makes the builder invalid.
    /// </summary>
    public bool IsRequired { get; init; } = true;
    public required IReadOnlyDictionary<Guid, DataType> Parameters { get; init; }
    public Type? RootType { get; init; }
}
