// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
using System.Collections.Specialized;
using System.ComponentModel;
using Microsoft.AspNetCore.Components;

namespace Epiforge.Extensions.Blazor;

/// <summary>
/// A component that renders again when an object it watches raises
/// <see cref="INotifyPropertyChanged.PropertyChanged"/> or <see cref="INotifyCollectionChanged.CollectionChanged"/>.
/// </summary>
public abstract class ReactiveComponentBase : ComponentBase, IDisposable
{
    readonly Dictionary<object, int> watched = new(ReferenceEqualityComparer.Instance);

    /// <summary>
    /// Gets or sets whether a parameter has changed since parameters were last set: parameter
    /// setters set it, and it is cleared once the new parameters have been applied.
    /// </summary>
    protected bool HasChangedSinceLastSet { get; set; }

    /// <summary>
    /// Gets whether the component has been disposed.
    /// </summary>
    protected bool IsDisposed { get; private set; }

    /// <summary>
    /// Stops watching and disposes the component.
    /// </summary>
    public void Dispose()
    {
        if (IsDisposed)
            return;
        IsDisposed = true;
        foreach (var value in watched.Keys.ToList())
            Unwatch(value);
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases what a component holds; called once, by <see cref="Dispose()"/>.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
    }

    /// <inheritdoc/>
    public override async Task SetParametersAsync(ParameterView parameters)
    {
        await base.SetParametersAsync(parameters);
        HasChangedSinceLastSet = false;
    }

    /// <summary>
    /// Stores <paramref name="value"/> in <paramref name="field"/> and renders again whenever it
    /// changes, until the component is disposed.
    /// </summary>
    protected void Watch<T>(T? value, out T? field)
        where T : class
    {
        field = value;
        if (value is null || IsDisposed)
            return;
        if (watched.TryGetValue(value, out var count))
        {
            watched[value] = count + 1;
            return;
        }
        watched.Add(value, 1);
        if (value is INotifyPropertyChanged notifying)
            notifying.PropertyChanged += HandlePropertyChanged;
        if (value is INotifyCollectionChanged collection)
            collection.CollectionChanged += HandleCollectionChanged;
    }

    /// <summary>
    /// Renders the component again because data it shows has changed.
    /// </summary>
    protected void NotifyDataChanged() => Render();

    void HandleCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) => Render();

    void HandlePropertyChanged(object? sender, PropertyChangedEventArgs e) => Render();

    void Render()
    {
        if (!IsDisposed)
            InvokeAsync(StateHasChanged).Forget();
    }

    void Unwatch(object value)
    {
        watched.Remove(value);
        if (value is INotifyPropertyChanged notifying)
            notifying.PropertyChanged -= HandlePropertyChanged;
        if (value is INotifyCollectionChanged collection)
            collection.CollectionChanged -= HandleCollectionChanged;
    }
}
