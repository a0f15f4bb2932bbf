using Tachyon.Data;

namespace Tachyon.Services.Actions;

/// <summary>
/// What invoking an action on some rows would do: the rows it would write, and the rows it would
/// skip with the reason for each.
/// </summary>
public sealed record ActionPreparation(IReadOnlyList<Guid> WrittenRowIds, IReadOnlyDictionary<Guid, ActionSkipReason> SkippedRows);
