/*
 * Builds the fixed list of time formula patterns once, in static initializers. Each pattern's Root
 * is a Sum call whose arguments are the time slice subject and a quoted time slice range length.
 * The second pattern adds a third argument, a guid node that names a choice hole. That hole's
 * options come from the Periods table: each row's start and end nodes become an overlap test built
 * by Occurring.
 */
using System.Collections.Generic;
using System.Linq;
using Tachyon.Data;
using Tachyon.Services.Dynamo;

namespace Tachyon.Services.Formulas;

internal static class FactoryFormulaPatterns
{
    /// <summary>
    /// People and work items can be the subject of any pattern. The timed list adds assignments and
    /// time slices to them.
    /// </summary>
    private static readonly IReadOnlyList<BuiltInType> everySubject = [BuiltInType.Person, BuiltInType.WorkItem];
    /// <summary>
    /// Holds four subjects: the two from everySubject, followed by Assignment and TimeSlice. It
    /// reads everySubject while initializing, so it must stay declared after it.
    /// </summary>
    private static readonly IReadOnlyList<BuiltInType> timedSubjects = everySubject.Concat([BuiltInType.Assignment, BuiltInType.TimeSlice]).ToList();

    private static FormulaFunctionCallNode StartOfMonth { get; } = new(FormulaFunction.Start, [new FormulaStringNode("month")]);

    /// <summary>
    /// Shared by the start and the end of the week row; the end adds six days to it.
    /// </summary>
    private static FormulaFunctionCallNode StartOfWeek { get; } = new(FormulaFunction.Start, [new FormulaStringNode("week")]);

    /// <summary>
    /// Each row gives the option text (Noun), the verb used in its name text, and the start and end
    /// nodes. Every row except the week passes its unit name to End; the week takes its end from
    /// its start plus six days. Occurring compares strictly, so a slice that ends exactly at a
    /// period's start is left out.
    /// </summary>
    private static IReadOnlyList<(string Noun, string Verb, IFormulaNode Start, IFormulaNode End)> Periods { get; } =
    [
        ("day", "occurring during", new FormulaFunctionCallNode(FormulaFunction.Start, [new FormulaStringNode("day")]), new FormulaFunctionCallNode(FormulaFunction.End, [new FormulaStringNode("day")])),
        ("week", "occurring within", new FormulaFunctionCallNode(FormulaFunction.Start, [StartOfWeek]), new FormulaFunctionCallNode(FormulaFunction.End, [new FormulaFunctionCallNode(FormulaFunction.Add, [StartOfWeek, new FormulaTimeSpanNode(TimeSpan.FromDays(6))])])),
        ("month", "occurring within", new FormulaFunctionCallNode(FormulaFunction.Start, [StartOfMonth]), new FormulaFunctionCallNode(FormulaFunction.End, [new FormulaStringNode("month")])),
        ("quarter", "occurring within", new FormulaFunctionCallNode(FormulaFunction.Start, [new FormulaStringNode("quarter")]), new FormulaFunctionCallNode(FormulaFunction.End, [new FormulaStringNode("quarter")])),
        ("year", "occurring within", new FormulaFunctionCallNode(FormulaFunction.Start, [new FormulaStringNode("year")]), new FormulaFunctionCallNode(FormulaFunction.End, [new FormulaStringNode("year")])),
        ("decade", "occurring within", new FormulaFunctionCallNode(FormulaFunction.Start, [new FormulaStringNode("decade")]), new FormulaFunctionCallNode(FormulaFunction.End, [new FormulaStringNode("decade")]))
    ];

    /// <summary>
    /// The built-in patterns: the time of an entity's time slices, in all or in the current period.
    /// </summary>
    internal static IReadOnlyList<FormulaPattern> Patterns { get; } =
    [
        new()
        {
            // The pattern and hole ids share one prefix and differ in their final digits: 01 and
            // 02 for the patterns, 03 for the hole, and 10 to 15 for the options.
            Id = new("5b0d64a2-3f37-4c3e-9b0e-7a1c2d9e4f01"),
            Name = "Time",
            Description = "The time of the time slices.",
            Subjects = timedSubjects,
            Root = new FormulaFunctionCallNode(FormulaFunction.Sum, [TimeSlices, TimeSliceLength]),
            Holes = []
        },
        new()
        {
            Id = new("5b0d64a2-3f37-4c3e-9b0e-7a1c2d9e4f02"),
            Name = "Time in a period",
            Description = "The time of the time slices occurring in the current day, week, month, quarter, year or decade.",
            NameFormat = "Time {0}",
            Subjects = timedSubjects,
            Root = new FormulaFunctionCallNode(FormulaFunction.Sum, [TimeSlices, TimeSliceLength, new FormulaGuidNode(null, PeriodHoleId)]),
            Holes =
            [
                new()
                {
                    // This is the same PeriodHoleId that the root's third argument names. Option
                    // ids append index + 10: index 0 gives ...4f10 and index 5 gives ...4f15, so
                    // the last group stays twelve hex digits.
                    Id = PeriodHoleId,
                    Kind = FormulaPatternHoleKind.Choice,
                    Question = "Which period?",
                    DataType = DataType.Boolean,
                    TraitDataTypes = [],
                    Options = [.. Periods.Select((period, index) => new FormulaPatternOption
                    {
                        Id = new($"5b0d64a2-3f37-4c3e-9b0e-7a1c2d9e4f{index + 10}"),
                        Text = period.Noun,
                        NameText = $"{period.Verb} this {period.Noun}",
                        Fragment = new FormulaFormulaNode(Occurring(period.Start, period.End))
                    })]
                }
            ]
        }
    ];

    static readonly Guid PeriodHoleId = new("5b0d64a2-3f37-4c3e-9b0e-7a1c2d9e4f03");

    /// <summary>
    /// These are expression-bodied properties, so each read builds a new node and the two patterns
    /// share no subject or quote instances.
    /// </summary>
    static IFormulaNode TimeSlices => new FormulaSubjectNode(new BuiltInTraitSubject(BuiltInType.TimeSlice));

    static IFormulaNode TimeSliceLength => new FormulaFormulaNode(new FormulaIntrinsicValueNode(IntrinsicValue.TimeSliceRangeLength));

    /// <summary>
    /// Whether a time slice falls (at least partly) between the start and the end.
    /// </summary>
    static IFormulaNode Occurring(IFormulaNode start, IFormulaNode end) =>
        new FormulaFunctionCallNode(FormulaFunction.And,
        [
            new FormulaFunctionCallNode(FormulaFunction.LessThan, [new FormulaFunctionCallNode(FormulaFunction.Start, [new FormulaIntrinsicValueNode(IntrinsicValue.TimeSliceRange)]), end]),
            new FormulaFunctionCallNode(FormulaFunction.GreaterThan, [new FormulaFunctionCallNode(FormulaFunction.End, [new FormulaIntrinsicValueNode(IntrinsicValue.TimeSliceRange)]), start])
        ]);
}
