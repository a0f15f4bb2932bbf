/*
 * Marks trait subjects, built-in or trait, as an equatable MessagePack union whose keys follow
 * TraitSubjectType.
 */
using MessagePack;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

[JsonConverter(typeof(TraitSubjectJsonConverter))]
[Union(0, typeof(BuiltInTraitSubject))]
[Union(1, typeof(TraitTraitSubject))]
public interface ITraitSubject : IEquatable<ITraitSubject>
{
    TraitSubjectType Type { get; }
}
