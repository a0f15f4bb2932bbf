/*
 * Lets an action pattern be drafted by wrapping a formula pattern draft built over the predicate
 * and writes joined into one formula. The inner draft's property-change events are passed on, and
 * its properties are forwarded. Build then splits the built formula pattern back into a predicate
 * and writes.
 */
using System.Collections.Immutable;
using System.ComponentModel;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Actions;

public sealed class ActionPatternDraft : PropertyChangeNotifier, IActionPatternDraft
{
    readonly FormulaPatternDraft draft;

    internal ActionPatternDraft(FormulaPatternDraft draft)
    {
        this.draft = draft;
        // The event arguments are passed on unchanged, so listeners see the inner draft's property
        // names.
        draft.PropertyChanging += (_, e) => OnPropertyChanging(e);
        draft.PropertyChanged += (_, e) => OnPropertyChanged(e);
    }

    /// <summary>
    /// Builds the action pattern from the formula pattern the inner draft builds over the predicate
    /// and the writes.
    /// </summary>
    public ActionPattern Build()
    {
        var built = draft.Build() ?? throw new InvalidOperationException("The draft is not complete.");
        // The root is read as a call whose first parameter is the predicate and whose remaining
        // parameters alternate trait guid node and value; for example, [p, t1, v1, t2, v2] yields
        // predicate p and writes (t1, v1) and (t2, v2). The casts throw on any other shape.
        var parts = ((FormulaFunctionCallNode)built.Root).Parameters;
        return new()
        {
            Id = built.Id,
            Name = built.Name,
            Description = built.Description,
            Subjects = built.Subjects,
            Predicate = parts[0],
            Writes = [.. parts.Skip(1).Chunk(2).Select(write => new ActionWrite { TraitId = ((FormulaGuidNode)write[0]).Guid, Value = write[1] })],
            Holes = built.Holes
        };
    }

    public string? Description
    {
        get => draft.Description;
        set => draft.Description = value;
    }

    public bool IsComplete => draft.IsComplete;

    public string? Name
    {
        get => draft.Name;
        set => draft.Name = value;
    }

    public IReadOnlyList<IFormulaPatternDraftQuestion> Questions => draft.Questions;

    public IReadOnlyList<BuiltInType> Subjects
    {
        get => draft.Subjects;
        set => draft.Subjects = value;
    }
}
