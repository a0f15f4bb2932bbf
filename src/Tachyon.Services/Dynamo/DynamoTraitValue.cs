/*
 * Keeps the init args for the entity and trait, and a separate field for the value, which only
 * code in the same assembly can set and which raises change notifications through Set.
 */
using Epiforge.Extensions.Components;
namespace Tachyon.Services.Dynamo;

using System.ComponentModel;

public readonly record struct DynamoTraitValueInitArgs
{
    public IDynamoEntity Entity { get; init; }

    public IDynamoTrait Trait { get; init; }

    public object? Value { get; init; }

    /// <summary>
    /// With this constructor, callers can build the args positionally, and the init accessors still
    /// allow object-initializer syntax.
    /// </summary>
    public DynamoTraitValueInitArgs(IDynamoEntity entity, IDynamoTrait trait, object? value)
    {
        Entity = entity;
        Trait = trait;
        Value = value;
    }
}

/// <summary>
/// Value of one trait on one entity; the entity and trait are fixed, only Value can change.
/// </summary>
public class DynamoTraitValue(DynamoTraitValueInitArgs args) : PropertyChangeNotifier, IDynamoTraitValue
{
    static readonly PropertyChangedEventArgs valueChangedEventArgs = new(nameof(Value));
    static readonly PropertyChangingEventArgs valueChangingEventArgs = new(nameof(Value));

    readonly DynamoTraitValueInitArgs args = args;
    /// <summary>
    /// Copied out of args, so setting Value later leaves args.Value at the value given at creation.
    /// </summary>
    object? value = args.Value;

    public IDynamoEntity Entity => args.Entity;

    public IDynamoTrait Trait => args.Trait;

    public object? Value { get => value; internal set => Set(valueChangingEventArgs, valueChangedEventArgs, ref this.value, value); }
}
