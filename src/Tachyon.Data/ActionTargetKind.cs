namespace Tachyon.Data;

/// <summary>
/// Row is zero and the default target.
/// </summary>
public enum ActionTargetKind
{
    /// <summary>The row named by the activation.</summary>
    Row,

    /// <summary>The running person's current assignment on that row's work item.</summary>
    MyAssignment,

    /// <summary>The row named by the binding's formula, resolved against the running person.</summary>
    Formula,
}
