// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Epiforge.Extensions.Components;

/// <summary>
/// A base for objects that raise <see cref="PropertyChanging"/> before a property changes and
/// <see cref="PropertyChanged"/> after it has.
/// </summary>
public abstract class PropertyChangeNotifier : INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    /// Occurs after a property value has changed.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Occurs before a property value changes.
    /// </summary>
    public event PropertyChangingEventHandler? PropertyChanging;

    /// <summary>
    /// Raises <see cref="PropertyChanged"/> with the given arguments.
    /// </summary>
    protected virtual void OnPropertyChanged(PropertyChangedEventArgs e) =>
        PropertyChanged?.Invoke(this, e);

    /// <summary>
    /// Raises <see cref="PropertyChanged"/> for the named property (the caller's name by default).
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

    /// <summary>
    /// Raises <see cref="PropertyChanging"/> with the given arguments.
    /// </summary>
    protected virtual void OnPropertyChanging(PropertyChangingEventArgs e) =>
        PropertyChanging?.Invoke(this, e);

    /// <summary>
    /// Raises <see cref="PropertyChanging"/> for the named property (the caller's name by default).
    /// </summary>
    protected void OnPropertyChanging([CallerMemberName] string? propertyName = null) =>
        OnPropertyChanging(new PropertyChangingEventArgs(propertyName));

    /// <summary>
    /// Sets a backing field when the value differs from it, raising <see cref="PropertyChanging"/>
    /// before the write and <see cref="PropertyChanged"/> after it.
    /// </summary>
    /// <returns><see langword="true"/> when the field changed; otherwise, <see langword="false"/> and no event is raised.</returns>
    protected bool SetBackedProperty<TValue>(ref TValue backingField, in TValue value, [CallerMemberName] string? propertyName = null) =>
        Set(new PropertyChangingEventArgs(propertyName), new PropertyChangedEventArgs(propertyName), ref backingField, in value);

    /// <inheritdoc cref="SetBackedProperty{TValue}(ref TValue, in TValue, string?)"/>
    protected bool Set<TValue>(ref TValue backingField, in TValue value, [CallerMemberName] string? propertyName = null) =>
        SetBackedProperty(ref backingField, in value, propertyName);

    /// <inheritdoc cref="SetBackedProperty{TValue}(ref TValue, in TValue, string?)"/>
    protected bool SetField<TValue>(ref TValue backingField, in TValue value, [CallerMemberName] string? propertyName = null) =>
        SetBackedProperty(ref backingField, in value, propertyName);

    /// <inheritdoc cref="SetBackedProperty{TValue}(ref TValue, in TValue, string?)"/>
    protected bool SetValue<TValue>(ref TValue backingField, in TValue value, [CallerMemberName] string? propertyName = null) =>
        SetBackedProperty(ref backingField, in value, propertyName);

    /// <inheritdoc cref="SetBackedProperty{TValue}(ref TValue, in TValue, string?)"/>
    protected bool SetProperty<TValue>(ref TValue backingField, in TValue value, [CallerMemberName] string? propertyName = null) =>
        SetBackedProperty(ref backingField, in value, propertyName);

    /// <summary>
    /// Sets a backing field when the value differs from it, raising the given event arguments.
    /// </summary>
    /// <returns><see langword="true"/> when the field changed.</returns>
    protected bool Set<TValue>(PropertyChangedEventArgs propertyChangedEventArgs, ref TValue backingField, in PropertyChangingEventArgs propertyChangingEventArgs, in TValue value) =>
        Set(propertyChangingEventArgs, propertyChangedEventArgs, ref backingField, in value);

    /// <summary>
    /// Sets a backing field when the value differs from it, raising the given event arguments.
    /// </summary>
    /// <returns><see langword="true"/> when the field changed.</returns>
    protected bool Set<TValue>(PropertyChangingEventArgs propertyChangingEventArgs, PropertyChangedEventArgs propertyChangedEventArgs, ref TValue backingField, in TValue value)
    {
        if (EqualityComparer<TValue>.Default.Equals(backingField, value))
            return false;
        OnPropertyChanging(propertyChangingEventArgs);
        backingField = value;
        OnPropertyChanged(propertyChangedEventArgs);
        return true;
    }
}
