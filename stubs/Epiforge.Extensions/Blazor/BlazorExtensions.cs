// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
using System.ComponentModel;
using System.Diagnostics;
using Epiforge.Extensions.Components;

namespace Epiforge.Extensions.Blazor;

/// <summary>
/// Extension methods for components and the objects they show.
/// </summary>
public static class BlazorExtensions
{
    /// <summary>
    /// Gives the object as <see cref="INotifyPropertyChanged"/>, for an object whose own type hides that event.
    /// </summary>
    public static INotifyPropertyChanged AsINotifyPropertyChanged(this INotifyPropertyChanged source) => source;

    /// <summary>
    /// Lets a task run without awaiting it; a fault is traced rather than left unobserved.
    /// </summary>
    public static void Forget(this Task task) =>
        task.ContinueWith(static faulted => Trace.TraceError($"A task left to run failed: {faulted.Exception}"), CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);

    /// <summary>
    /// Subscribes <paramref name="handler"/> to <see cref="INotifyPropertyChanged.PropertyChanged"/>.
    /// </summary>
    /// <returns>An object whose disposal unsubscribes it.</returns>
    public static IDisposable ListenPropertyChanged(this INotifyPropertyChanged source, PropertyChangedEventHandler handler)
    {
        source.PropertyChanged += handler;
        return new DisposableAction(() => source.PropertyChanged -= handler);
    }
}
