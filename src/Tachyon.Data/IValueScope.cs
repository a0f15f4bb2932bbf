/*
 * Marks value scopes, a single entity or an entity set, as a MessagePack union keyed in
 * ValueScopeType order.
 */
using MessagePack;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

[JsonConverter(typeof(ValueScopeJsonConverter))]
[Union(0, typeof(EntityValueScope))]
[Union(1, typeof(EntitySetValueScope))]
public interface IValueScope
{
    ValueScopeType Type { get; }
}
