/*
 * Defines the built-in action patterns offered for every type that has a target predicate, each
 * made of a predicate, writes and holes. A pattern's predicate and writes refer to its holes by
 * id, and each such id is also the Id of one entry in that pattern's Holes, where the hole's
 * question and allowed data types are given. TraitValueOf builds the trait lookup that both
 * predicates use.
 */
using System.Collections.Immutable;
using Tachyon.Data;

namespace Tachyon.Services.Actions;

static class FactoryActionPatterns
{
    /// <summary>
    /// Factory patterns apply to every type that has a target predicate.
    /// </summary>
    private static readonly IReadOnlyList<BuiltInType> everySubject = [.. ActionRules.TargetPredicates.Keys];

    /// <summary>
    /// Each hole id must match the Id of one hole in the same pattern, so these three must stay
    /// distinct.
    /// </summary>
    static readonly Guid boxTraitHoleId = new("7e3a9c51-0b6d-4f2e-8a47-1d5c3b9e2a01");
    static readonly Guid textTraitHoleId = new("7e3a9c51-0b6d-4f2e-8a47-1d5c3b9e2a02");
    static readonly Guid textHoleId = new("7e3a9c51-0b6d-4f2e-8a47-1d5c3b9e2a03");

    /// <summary>
    /// The built-in patterns: checking a yes-or-no trait on the rows where it is not checked yet, and
    /// setting a text trait on the rows where it is something else.
    /// </summary>
    internal static IReadOnlyList<ActionPattern> Patterns { get; } =
    [
        new()
        {
            // Each predicate tests the trait that its write sets, so a written row stops matching:
            // after Check writes true, Not(true) is false.
            Id = new("7e3a9c51-0b6d-4f2e-8a47-1d5c3b9e2a10"),
            Name = "Check",
            Description = "Checks a yes-or-no trait where it is not checked.",
            Subjects = everySubject,
            Predicate = new FormulaFunctionCallNode(FormulaFunction.Not, [TraitValueOf(boxTraitHoleId)]),
            Writes = [new() { TraitId = boxTraitHoleId, Value = new FormulaBooleanNode(true) }],
            Holes = [new() { Id = boxTraitHoleId, Kind = FormulaPatternHoleKind.Trait, Question = "Which trait?", DataType = DataType.Boolean, Options = [], TraitDataTypes = [DataType.Boolean] }]
        },
        new()
        {
            Id = new("7e3a9c51-0b6d-4f2e-8a47-1d5c3b9e2a11"),
            Name = "Set text",
            Description = "Sets a text trait where it is something else.",
            Subjects = everySubject,
            Predicate = new FormulaFunctionCallNode(FormulaFunction.Not, [new FormulaFunctionCallNode(FormulaFunction.Equal, [TraitValueOf(textTraitHoleId), new FormulaGuidNode(null, textHoleId)])]),
            Writes = [new() { TraitId = textTraitHoleId, Value = new FormulaGuidNode(null, textHoleId) }],
            Holes =
            [
                new() { Id = textTraitHoleId, Kind = FormulaPatternHoleKind.Trait, Question = "Which trait?", DataType = DataType.SingleLineText, Options = [], TraitDataTypes = [DataType.SingleLineText] },
                new() { Id = textHoleId, Kind = FormulaPatternHoleKind.Value, Question = "Which text?", DataType = DataType.SingleLineText, Options = [], TraitDataTypes = [] }
            ]
        }
    ];

    /// <summary>
    /// The guid node gets a null type and the hole id, the same form the Set text pattern uses for
    /// its text value.
    /// </summary>
    static IFormulaNode TraitValueOf(Guid traitHoleId) => new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(null, traitHoleId)]);
}
