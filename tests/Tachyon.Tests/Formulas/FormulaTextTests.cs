/*
 * Checks the formula text service from FormulaWorkspace.Text. Parse faults are reported with their
 * kind and the span they cover, and a wrong root type is flagged. Number literals take the type
 * the enclosing call needs. Formatting a parsed formula reproduces the text exactly, and
 * completion and signature help fit the cursor position.
 */
using Tachyon.Data;
using Tachyon.Services.Formulas;

namespace Tachyon.Tests.Formulas;

public sealed class FormulaTextTests : IDisposable
{
    readonly FormulaWorkspace workspace = new();

    public void Dispose() => workspace.Dispose();

    /// <summary>
    /// Start and length index into the text. For example, TraitValue([Name]) inside Not begins at 4
    /// and is 18 characters long; [Nmae] is counted with its brackets from 11; an unterminated
    /// string runs from its quote at 10 to the end of the text; and faults of the whole call span
    /// all the text from 0.
    /// </summary>
    [Theory]
    [InlineData("Not(TraitValue([Name]))", FormulaTextDiagnosticKind.NoMatchingOverload, 4, 18)]
    [InlineData("Add(TraitValue([Name]), 1)", FormulaTextDiagnosticKind.NoMatchingOverload, 0, 26)]
    [InlineData("TraitValue([Nmae])", FormulaTextDiagnosticKind.UnknownName, 11, 6)]
    [InlineData("Equal(@[Since], Sume(1))", FormulaTextDiagnosticKind.UnknownFunction, 16, 4)]
    [InlineData("And(True, \"open", FormulaTextDiagnosticKind.UnterminatedString, 10, 5)]
    [InlineData("Not(True, False)", FormulaTextDiagnosticKind.ArgumentCount, 0, 16)]
    public void FaultIsReportedWhereItIs(string text, FormulaTextDiagnosticKind kind, int start, int length)
    {
        var parse = workspace.Text().Parse(text);

        Assert.False(parse.IsValid);
        var diagnostic = Assert.Single(parse.Diagnostics);
        Assert.Equal((kind, start, length), (diagnostic.Kind, diagnostic.Start, diagnostic.Length));
    }

    [Fact]
    public void FormulaOfTheWrongTypeForItsPlaceIsReported()
    {
        // With a boolean root type, a date-time trait value is a complete formula of the wrong
        // type.
        var parse = workspace.Text(typeof(bool)).Parse("TraitValue([Due])");

        Assert.Equal(FormulaTextDiagnosticKind.WrongResultType, Assert.Single(parse.Diagnostics).Kind);
    }

    [Fact]
    public void NumbersAreReadAsTheTypeTheirCallTakes()
    {
        var text = workspace.Text();

        // Beside another whole number the first 1 is read as a long; beside 2.5 the same 1 becomes
        // a double.
        Assert.IsType<FormulaLongNode>(((FormulaFunctionCallNode)text.Parse("Add(1, 2)").Formula!).Parameters[0]);
        Assert.IsType<FormulaDoubleNode>(((FormulaFunctionCallNode)text.Parse("Add(1, 2.5)").Formula!).Parameters[0]);
        // With a DecimalLiteral argument, the other literal is expected to be wrapped in a
        // DecimalLiteral call too.
        Assert.Equal(FormulaFunction.DecimalLiteral, ((FormulaFunctionCallNode)((FormulaFunctionCallNode)text.Parse("Add(1, DecimalLiteral(\"2.5\"))").Formula!).Parameters[0]).FormulaFunction);
    }

    /// <summary>
    /// The cases cover a filtered sum with a parameter reference, a work item named by lookup with
    /// quotes doubled inside a string, and date, date-time-with-offset and time-span literals.
    /// </summary>
    [Theory]
    [InlineData("Sum(TimeSlices, {TimeSliceRangeLength}, {LessThan(Start(TimeSliceRange), @[Since])})")]
    [InlineData("Equal(TraitValue(WorkItem(WorkItems#[Report]), [Name]), \"Say \"\"hi\"\"\")")]
    [InlineData("And(GreaterThan(Subtract(2026-01-10, 2026-01-09T12:30:00+02:00), 1.02:03:04.5000000), Not(False))")]
    public void FormattedFormulaReadsBackTheSame(string text)
    {
        var formulaText = workspace.Text();
        var parse = formulaText.Parse(text);

        // The message gives each diagnostic as kind@start, so a failed parse shows where it went
        // wrong.
        Assert.True(parse.IsValid, string.Join(", ", parse.Diagnostics.Select(diagnostic => $"{diagnostic.Kind}@{diagnostic.Start}")));
        Assert.Equal(text, formulaText.Format(parse.Formula!));
    }

    [Fact]
    public void CompletionOffersWhatFitsAtThePosition()
    {
        var text = workspace.Text();

        // The cursor at 6 sits right after Ti, so the completion replaces the two characters
        // starting at 4.
        var subject = Assert.Single(text.Complete("Sum(Ti", 6));
        Assert.Equal((FormulaBuilderChoiceKind.Subject, "TimeSlices", 4, 2), (subject.Kind, subject.Label, subject.Start, subject.Length));
        // Trait names are expected in alphabetical order, not the Name, Due, Done order that
        // GetNames gives.
        Assert.Equal(["Done", "Due", "Name"], text.Complete("TraitValue([", 12).Select(completion => completion.Label));
        Assert.Equal(["Report"], text.Complete("WorkItem(WorkItems#[R", 21).Select(completion => completion.Label));
        Assert.Contains(text.Complete("Not(", 4), completion => completion is { Label: "LessThan", Kind: FormulaBuilderChoiceKind.Function });
        // Add and TimeSliceRangeLength are expected to be left out of what is offered under Not.
        Assert.DoesNotContain(text.Complete("Not(", 4), completion => completion.Label is "Add" or "TimeSliceRangeLength");
        // After the comma the cursor is in the second argument, whose index is 1.
        Assert.Equal((FormulaFunction.LessThan, 1), (text.GetSignature("LessThan(1, ", 12)!.Function, text.GetSignature("LessThan(1, ", 12)!.ActiveArgument));
    }
}
