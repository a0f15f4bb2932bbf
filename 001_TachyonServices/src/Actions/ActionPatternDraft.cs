using System.Collections.Immutable;
using System.ComponentModel;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Actions;

/// <summary>
/// A thin wrapper that passes every member through to the inner FormulaPatternDraft; this class
/// stores no state of its own.
/// </summary>
public sealed class ActionPatternDraft : PropertyChangeNotifier, IActionPatternDraft
{
    readonly FormulaPatternDraft draft;

    public string? Description
    {
        get => draft.Description;
        set => draft.Description = value;
    }

    /// <summary>
    /// Read only. It reflects how complete the inner draft is, not anything tracked here.
    /// </summary>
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
