/*
 * An editable action pattern: name, description, subject types and questions, with IsComplete and
 * Build producing the ActionPattern.
 */
using System.ComponentModel;
using Tachyon.Data;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Actions;

public interface IActionPatternDraft : INotifyPropertyChanged, INotifyPropertyChanging
{
    string Description { get; set; }
    bool IsComplete { get; }
    string Name { get; set; }
    IReadOnlyList<IFormulaPatternDraftQuestion> Questions { get; }
    IReadOnlyList<BuiltInType> Subjects { get; set; }

    ActionPattern Build();
}
