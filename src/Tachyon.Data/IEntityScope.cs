/*
 * Marks entity scopes, built-in or trait-based, as an equatable MessagePack union with a JSON
 * converter.
 */
using MessagePack;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

[JsonConverter(typeof(EntityScopeJsonConverter))]
[Union(0, typeof(BuiltInEntityScope))]
[Union(1, typeof(TraitEntityScope))]
public interface IEntityScope : IEquatable<IEntityScope>
{
    EntityScopeType Type { get; }
}
