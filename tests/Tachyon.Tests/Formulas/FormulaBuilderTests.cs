/*
 * Exercises the formula builder, resolved through a factory with the workspace's checking context,
 * no parameters and a boolean root type. Choosing a function in a slot opens argument slots whose
 * choices are limited to what fits. The formula becomes valid only once every slot is filled and
 * it type-checks. A prefilled formula can be complete yet still invalid.
 */
using Autofac;
using Tachyon.Data;
using Tachyon.Services.Formulas;

namespace Tachyon.Tests.Formulas;

public sealed class FormulaBuilderTests : IDisposable
{
    readonly FormulaWorkspace workspace = new();

    public void Dispose() => workspace.Dispose();

    /// <summary>
    /// Each call resolves a new builder; a formula starts it prefilled, and null starts it empty.
    /// </summary>
    IFormulaBuilder Build(IFormulaNode? formula = null) =>
        workspace.Scope.Resolve<Func<FormulaBuilderOptions, IFormulaBuilder>>()(new() { Context = workspace.Context, Parameters = new Dictionary<Guid, DataType>(), RootType = typeof(bool), Formula = formula });

    [Fact]
    public void SlotsOfferWhatFitsAndBuildTheCheckedFormula()
    {
        var builder = Build();
        Assert.False(builder.IsValid);

        // The root must yield a boolean, and choosing Not opens one argument slot.
        builder.Root.Choose(builder.Root.Choices.Single(choice => choice.Function == FormulaFunction.Not));
        var condition = Assert.Single(builder.Root.Arguments);
        // The slot under Not is expected to leave Add out of its choices.
        Assert.DoesNotContain(condition.Choices, choice => choice.Function == FormulaFunction.Add);
        condition.Choose(condition.Choices.Single(choice => choice.Function == FormulaFunction.TraitValue));
        var trait = Assert.Single(condition.Arguments);
        // Of the context's three traits only Done is boolean, so the trait choices carry just
        // DataType.Boolean.
        Assert.Equal([DataType.Boolean], trait.Choices.Where(choice => choice.Kind == FormulaBuilderChoiceKind.Trait).Select(choice => choice.TraitDataType));
        // TraitValue can still take another argument, and the formula is not complete while its
        // trait slot is empty.
        Assert.True(condition.CanAddArgument);
        Assert.False(builder.IsComplete);

        trait.Set(new FormulaGuidNode(BuiltInType.Trait, workspace.DoneTraitId));

        Assert.True(builder.IsValid);
        Assert.Equal(new FormulaFunctionCallNode(FormulaFunction.Not, [new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, workspace.DoneTraitId)])]), builder.Formula, FormulaNodeEqualityComparer.Instance);
    }

    [Fact]
    public void FormulaThatDoesNotCheckIsNotValid()
    {
        // Name is a single-line text trait, so Not over its value has no matching overload even
        // though every slot is filled.
        var builder = Build(new FormulaFunctionCallNode(FormulaFunction.Not, [new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, workspace.NameTraitId)])]));

        Assert.True(builder.IsComplete);
        Assert.False(builder.IsValid);
        Assert.Equal(FormulaCheckFault.NoMatchingOverload, builder.Root.Check.Fault);
    }
}
