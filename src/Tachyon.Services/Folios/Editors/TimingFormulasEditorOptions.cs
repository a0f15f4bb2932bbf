/*
 * Holds the required timing formula manager and an async callback that applies changes and returns
 * a bool.
 */
using Tachyon.Data;

namespace Tachyon.Services.Folios.Editors;

public class TimingFormulasEditorOptions
{
    public required Func<TimingFormulaChanges, Task<bool>> ApplyChangesAsync { get; init; }

    public required ITimingFormulaManager TimingFormulas { get; init; }
}
