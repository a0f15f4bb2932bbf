using Epiforge.Extensions.Components;
using Microsoft.Extensions.Logging;

namespace Tachyon.Services;

/// <summary>
/// Runs an action when disposed, holding an optional disposable and logger.
/// </summary>
public class ActionOnDispose : SyncDisposable
{
    private IDisposable? disposable;
    private ILogger? logger;
    private Action? action;
}
