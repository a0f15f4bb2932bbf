namespace Tachyon.Services.Formulas;

using Autofac;
using Tachyon.Data;
using Tachyon.Services.Dynamo;

/// <summary>
/// Converts between stored formula nodes and runtime nodes that can build expressions.
/// </summary>
public interface IRuntimeFormulaTranscoder
{
    IFormulaNode Dematerialize(IRuntimeFormulaNode runtimeFormulaNode);

    IRuntimeFormulaNode Materialize(IFormulaNode formulaNode);
}

/// <summary>
/// Needs an entity lookup and a lifetime scope to materialize nodes that refer to entities.
/// </summary>
public class RuntimeFormulaTranscoder : IRuntimeFormulaTranscoder
{
    private readonly IDynamoEntityLookup dynamoEntityLookup;
    private readonly ILifetimeScope lifetimeScope;
}
