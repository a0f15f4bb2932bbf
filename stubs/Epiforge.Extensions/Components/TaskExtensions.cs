// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
namespace Epiforge.Extensions.Components;

/// <summary>
/// Extensions for tasks.
/// </summary>
public static class TaskExtensions
{
    /// <summary>
    /// Rethrows the fault of a completed task unless the task was canceled; a canceled task counts as done.
    /// </summary>
    public static void DismissCancellation(this Task task)
    {
        if (task.IsFaulted && task.Exception is { } exception && !exception.InnerExceptions.All(inner => inner is OperationCanceledException))
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception.InnerException ?? exception).Throw();
    }
}
