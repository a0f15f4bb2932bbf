/*
 * Trait subject identified only by its built-in type. Equality and hashing depend on BuiltInType
 * alone, because Type is the same for every instance.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class BuiltInTraitSubject(
    BuiltInType builtInType
) : ITraitSubject,
    IEquatable<ITraitSubject>,
    IEquatable<BuiltInTraitSubject>
{
    [Key(0)] public TraitSubjectType Type => TraitSubjectType.BuiltIn;
    [Key(1)] public BuiltInType BuiltInType => builtInType;

    /// <summary>
    /// Any other ITraitSubject implementation compares unequal, even if it carries the same
    /// built-in type.
    /// </summary>
    public bool Equals(ITraitSubject? other) => other is BuiltInTraitSubject subject && Equals(subject);

    public bool Equals(BuiltInTraitSubject? other) => other is not null && BuiltInType == other.BuiltInType;

    public override bool Equals(object? obj) => obj is BuiltInTraitSubject subject && Equals(subject);

    public override int GetHashCode() => HashCode.Combine(Type, BuiltInType);
}
