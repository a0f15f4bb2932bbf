using System.Collections.Generic;
using System.Linq;
using Tachyon.Data;
using Tachyon.Services.Dynamo;

namespace Tachyon.Services.Formulas;

internal static class FactoryFormulaPatterns
{
    /// <summary>
    /// Entity and Application can be the subject of any pattern. The timed list adds Event and Task
    /// to them.
    /// </summary>
    private static readonly IReadOnlyList<BuiltInType> everySubject = [BuiltInType.Entity, BuiltInType.Application];
    private static readonly IReadOnlyList<BuiltInType> timedSubjects = everySubject.Concat([BuiltInType.Event, BuiltInType.Task]).ToList();

    private static FormulaFunctionCallNode StartOfMonth { get; } = new(FormulaFunction.Start, ["month"]);

    private static FormulaFunctionCallNode StartOfWeek { get; } = new(FormulaFunction.Start, ["week"]);

    private static IReadOnlyList<(string Noun, string Verb, IFormulaNode Start, IFormulaNode End)> Periods { get; } =
    [
        ("day", "occurring during", new FormulaFunctionCallNode(FormulaFunction.Start, ["day"]), new FormulaFunctionCallNode(FormulaFunction.End, ["day"])),
        ("week", "occurring within", new FormulaFunctionCallNode(FormulaFunction.Start, [StartOfWeek]), new FormulaFunctionCallNode(FormulaFunction.End, [new FormulaFunctionCallNode(FormulaFunction.Add, [StartOfWeek, new BinaryIntervalNode("d", new LiteralNode(6))])])),
        ("month", "occurring within", new FormulaFunctionCallNode(FormulaFunction.Start, [StartOfMonth]), new FormulaFunctionCallNode(FormulaFunction.End, [new FormulaFunctionCallNode(FormulaFunction.Subtract, [new FormulaFunctionCallNode(FormulaFunction.Add, [StartOfMonth, new BinaryIntervalNode("n", new LiteralNode(1))]), new UnaryIntervalNode("d")])])),
        ("quarter", "occurring within", new FormulaFunctionCallNode(FormulaFunction.Start, ["quarter"]), new FormulaFunctionCallNode(FormulaFunction.End, ["quarter"])),
        ("year", "occurring within", new FormulaFunctionCallNode(FormulaFunction.Start, ["year"]), new FormulaFunctionCallNode(FormulaFunction.End, ["year"])),
        ("decade", "occurring within", new FormulaFunctionCallNode(FormulaFunction.Start, ["decade"]), new FormulaFunctionCallNode(FormulaFunction.End, ["decade"]))
    ];
}
