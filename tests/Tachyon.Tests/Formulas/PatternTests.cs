/*
 * Covers formula patterns and action patterns resolved from the workspace's scope. It applies a
 * built-in pattern by answering its holes, drafts a pattern from an existing formula and applies
 * it back, and recognizes built formulas and actions as answered patterns. An application starts
 * with no formula and becomes valid once its answers are set to values the context accepts.
 */
using Autofac;
using Epiforge.Extensions.Expressions.Observable;
using Tachyon.Data;
using Tachyon.Services.Actions;
using Tachyon.Services.Formulas;

namespace Tachyon.Tests.Formulas;

public sealed class PatternTests : IDisposable
{
    /// <summary>
    /// Shared empty parameter map for calls that take parameters.
    /// </summary>
    static readonly Dictionary<Guid, DataType> noParameters = [];
    readonly FormulaWorkspace workspace = new();

    public void Dispose() => workspace.Dispose();

    [Fact]
    public async Task BuiltInFormulaPatternAnsweredBuildsItsFormula()
    {
        var patterns = workspace.Scope.Resolve<IFormulaPatterns>();
        // The pattern is picked by its name from those offered for work items.
        var pattern = patterns.GetPatterns(BuiltInType.WorkItem).Single(pattern => pattern.Name == "Time in a period");
        var application = patterns.StartApplying(pattern, workspace.Context, noParameters, subject: BuiltInType.WorkItem);
        // Before any answer the application has no formula.
        Assert.Null(application.Formula);

        // The single answer takes the hole's week option, and the name and formula below are built
        // from that choice.
        Assert.Single(application.Answers).Choose(pattern.Holes[0].Options.Single(option => option.Text == "week"));

        Assert.True(application.IsValid);
        Assert.Equal("Time occurring within this week", application.Name);
        // The filter keeps slices whose range starts before the end of the week-long period and
        // ends after its start, so any slice that overlaps the period counts.
        Assert.Equal("Sum(TimeSlices, {TimeSliceRangeLength}, {And(LessThan(Start(TimeSliceRange), End(Add(Start(\"week\"), 6.00:00:00))), GreaterThan(End(TimeSliceRange), Start(Start(\"week\"))))})", workspace.Text().Format(application.Formula!));
        // The graph is created only now, because evaluation needs the work item while building the
        // formula does not.
        await workspace.CreateAsync();
        var runtime = workspace.Scope.Resolve<IRuntimeFormulaTranscoder>().Materialize(application.Formula!);
        using var time = workspace.Scope.Resolve<IExpressionObserver>().Observe(runtime.BuildExpression(new FormulaExpressionBuildingOptions()), workspace.Core.TryGetWorkItem(workspace.WorkItemId)!);
        // Both sample slices count, giving the full 1.5 hours.
        Assert.Equal((null, TimeSpan.FromHours(1.5)), time.Evaluation);

        // Recognizing the built formula gives back the same pattern and the week answer, while a
        // filter of just True matches no pattern.
        var recognized = patterns.TryRecognize(application.Formula!, BuiltInType.WorkItem, workspace.Context, noParameters);
        Assert.Equal((pattern, "week"), (recognized?.Pattern, recognized?.Answers[0].Option.Text));
        Assert.Null(patterns.TryRecognize(workspace.Text().Parse("Sum(TimeSlices, {TimeSliceRangeLength}, {True})").Formula!, BuiltInType.WorkItem, workspace.Context, noParameters));
    }

    [Fact]
    public void DraftedPatternAnsweredAsDraftedGivesTheFormulaBack()
    {
        var patterns = workspace.Scope.Resolve<IFormulaPatterns>();
        var formula = workspace.Text().Parse("LessThan(TraitValue([Due]), 2026-01-15)").Formula!;
        var draft = patterns.StartDrafting(formula, "Due before", BuiltInType.WorkItem, workspace.Context, new Dictionary<Guid, string>());
        // Drafting turns the trait reference and the date literal into holes, and only the trait
        // hole is asked by default.
        Assert.Equal([(FormulaPatternHoleKind.Trait, DataType.DateTime, true), (FormulaPatternHoleKind.Value, DataType.DateTime, false)], draft.Questions.Select(question => (question.Kind, question.DataType, question.IsAsked)));
        // Asking the value hole as well makes both holes answers when the draft is applied.
        draft.Questions[1].IsAsked = true;

        var application = patterns.StartApplying(draft.Build()!, workspace.Context, noParameters, subject: BuiltInType.WorkItem);
        // The trait hole is DateTime, so the text trait Name is refused.
        Assert.False(application.Answers[0].CanSetTrait(workspace.NameTraitId));
        application.Answers[0].SetTrait(workspace.DueTraitId, "Due");
        // A string does not fit the DateTime value hole, so SetValue throws.
        Assert.Throws<ArgumentException>(() => application.Answers[1].SetValue(new FormulaStringNode("soon")));
        // Reusing the date literal from the drafted formula rebuilds a formula equal to the
        // original.
        application.Answers[1].SetValue(((FormulaFunctionCallNode)formula).Parameters[1]);

        Assert.True(application.IsValid);
        Assert.Equal(formula, application.Formula, FormulaNodeEqualityComparer.Instance);
    }

    [Fact]
    public void BuiltInActionPatternAnsweredYieldsItsPredicateAndWrites()
    {
        var actionPatterns = workspace.Scope.Resolve<IActionPatterns>();
        // The Check pattern is applied with work items as the subject.
        var application = actionPatterns.StartApplying(actionPatterns.GetPatterns(BuiltInType.WorkItem).Single(pattern => pattern.Name == "Check"), new BuiltInTraitSubject(BuiltInType.WorkItem), workspace.Context);
        var trait = Assert.Single(application.Answers);
        // Name, a text trait, is refused for the single trait hole, while the boolean Done is
        // accepted below.
        Assert.False(trait.CanSetTrait(workspace.NameTraitId));

        trait.SetTrait(workspace.DoneTraitId, "Done");

        Assert.True(application.IsValid);
        var done = new FormulaGuidNode(BuiltInType.Trait, workspace.DoneTraitId);
        // The predicate selects items whose Done value is not true, and the one write sets Done to
        // true.
        Assert.Equal(new FormulaFunctionCallNode(FormulaFunction.Not, [new FormulaFunctionCallNode(FormulaFunction.TraitValue, [done])]), application.Predicate, FormulaNodeEqualityComparer.Instance);
        var write = Assert.Single(application.Writes);
        Assert.Equal(workspace.DoneTraitId, write.TraitId);
        Assert.Equal(new FormulaBooleanNode(true), write.Value, FormulaNodeEqualityComparer.Instance);

        // Recognition from the predicate and the writes gives back Done as the answer to the trait
        // hole.
        var recognized = actionPatterns.TryRecognize(application.Predicate!, application.Writes, new BuiltInTraitSubject(BuiltInType.WorkItem), workspace.Context);
        Assert.Equal(workspace.DoneTraitId, recognized?.Answers[0].TraitId);
    }
}
