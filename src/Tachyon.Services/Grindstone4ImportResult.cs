namespace Tachyon.Services;

/// <summary>
/// What a Grindstone 4 import did not carry over: the views and the columns left behind, by name.
/// </summary>
public sealed record Grindstone4ImportResult(IReadOnlyList<string> ViewsLeftBehind, IReadOnlyList<string> ColumnsLeftBehind);
