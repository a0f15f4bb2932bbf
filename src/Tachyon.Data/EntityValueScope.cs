/*
 * Identifies one entity by its built-in type and Guid as a value scope, with the Entity type tag
 * at key 0.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class EntityValueScope(BuiltInType builtInType, Guid id) : IValueScope
{
    [Key(1)]
    public BuiltInType BuiltInType { get; } = builtInType;

    [Key(2)]
    public Guid Id { get; } = id;

    [Key(0)]
    public ValueScopeType Type { get; } = ValueScopeType.Entity;
}
