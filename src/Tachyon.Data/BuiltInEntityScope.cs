/*
 * Entity scope identified only by its built-in type. Two instances are equal when their
 * BuiltInType matches, whether compared as object, as IEntityScope or as the concrete class.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class BuiltInEntityScope(
    BuiltInType builtInType
) : IEntityScope,
    IEquatable<IEntityScope>,
    IEquatable<BuiltInEntityScope>
{
    [Key(0)] public EntityScopeType Type => EntityScopeType.BuiltIn;
    [Key(1)] public BuiltInType BuiltInType => builtInType;

    public bool Equals(IEntityScope? other) => other is BuiltInEntityScope scope && Equals(scope);

    public bool Equals(BuiltInEntityScope? other) => other is not null && BuiltInType == other.BuiltInType;

    public override bool Equals(object? obj) => obj is BuiltInEntityScope scope && Equals(scope);

    /// <summary>
    /// Type is constant, so the hash varies only with BuiltInType, which keeps it consistent with
    /// Equals.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Type, BuiltInType);
}
