using Tachyon.Data;

namespace Tachyon.Services.Actions;

/// <summary>
/// What invoking an action on some rows did: the rows it wrote, and the rows it skipped with the
/// reason for each.
/// </summary>
public sealed record ActionInvocationResult(IReadOnlyList<Guid> WrittenRowIds, IReadOnlyDictionary<Guid, ActionSkipReason> SkippedRows);
