/*
 * The workspace's action service. It holds an observable list of actions and an Initialization
 * task. It applies batches of action changes, lets callers observe the list, prepares and invokes
 * an action for a person on chosen rows, and is shut down through TerminateAsync or disposal.
 */
using System.Collections.ObjectModel;
using Autofac;
using Microsoft.Extensions.Logging;
using Microsoft.VisualStudio.Threading;
using System.Runtime.CompilerServices;
using System.Collections.Immutable;
using Tachyon.Data;
using System.Diagnostics.CodeAnalysis;

namespace Tachyon.Services.Actions;

[SuppressMessage("Style", "IDE0059", Justification = "The interaction of the remaining exit statements is complex.")]
[SuppressMessage("Style", "IDE0010", Justification = "The interaction of the remaining exit statements is complex.")]
public interface IActionManager : IDisposable
{
    ReadOnlyObservableCollection<IAction> Actions { get; }
    Task Initialization { get; }

    Task<bool> ApplyActionChangesAsync(ActionChanges changes);
    Task<ActionInvocationResult> InvokeAsync(Guid actionId, Guid personId, IReadOnlyList<Guid> rowIds);
    Task<IDisposable> ObserveActionsAsync(Action<IReadOnlyList<IAction>> observer);
    Task<ActionPreparation> PrepareAsync(Guid actionId, Guid personId, IReadOnlyList<Guid> rowIds);
    ValueTask TerminateAsync();
}
