using System.Collections.Immutable;
using Tachyon.Data;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Actions;

public sealed partial class ActionPatterns : IActionPatterns
{
    readonly IReadOnlyList<ActionPattern> factoryPatterns;
    readonly IFormulaChecker formulaChecker;
    /// <summary>
    /// The combined list is volatile, so readers see the latest rebuild without taking the lock.
    /// </summary>
    volatile IReadOnlyList<ActionPattern> patterns;
    readonly Lock workspacePatternsGate = new();
    volatile IReadOnlyList<ActionPattern>? workspacePatterns;

    public IReadOnlyList<ActionPattern> Patterns => patterns;

    public IReadOnlyList<ActionPattern>? WorkspacePatterns
    {
        get => workspacePatterns;
        set
        {
            // The lock makes each assignment and its rebuild happen together, so two writers
            // cannot interleave and leave the combined list stale.
            lock (workspacePatternsGate)
            {
                workspacePatterns = value;
                RebuildUnlocked();
            }
        }
    }
}
