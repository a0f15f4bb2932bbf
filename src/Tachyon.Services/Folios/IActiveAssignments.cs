namespace Tachyon.Services.Folios;

/// <summary>
///   Defines a lookup of active assignments.
/// </summary>
public interface IActiveAssignments
{
    /// <summary>
    ///   Finds the active assignment of the specified person to the specified work item.
    /// </summary>
    ValueTask<(bool, Guid?, IReadOnlyList<Guid>)> FindAsync(Guid personId, Guid workItemId);
}
