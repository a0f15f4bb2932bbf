using System.Reflection;
using MessagePack;
using MessagePack.Formatters;
using MessagePack.Resolvers;

namespace Tachyon.Data;

/// <summary>
/// Writes the [MessagePackObject] classes of this assembly as arrays by key, as the standard resolver
/// does, and reads them back through their widest public constructor, matching its parameters to
/// keyed members by name. The standard resolver matches parameters by position instead, which fails
/// for the many classes that keep a computed Type at key 0 or take their data in another order.
/// </summary>
public sealed class KeyedObjectResolver : IFormatterResolver
{
    /// <summary>
    /// The options every Tachyon.Data value is written and read with.
    /// </summary>
    public static MessagePackSerializerOptions Options { get; } =
        MessagePackSerializerOptions.Standard.WithResolver(CompositeResolver.Create(new KeyedObjectResolver(), StandardResolver.Instance));

    public IMessagePackFormatter<T>? GetFormatter<T>() => Cache<T>.Formatter;

    private static class Cache<T>
    {
        public static readonly IMessagePackFormatter<T>? Formatter =
            typeof(T).IsClass && typeof(T).Assembly == typeof(KeyedObjectResolver).Assembly && typeof(T).IsDefined(typeof(MessagePackObjectAttribute))
                ? new KeyedObjectFormatter<T>()
                : null;
    }

    private sealed class KeyedObjectFormatter<T> : IMessagePackFormatter<T>
    {
        /// <summary>
        /// Keyed properties by key; a key no property has is written as nil.
        /// </summary>
        private readonly PropertyInfo?[] members;
        private readonly ConstructorInfo constructor;
        private readonly int[] parameterKeys;

        public KeyedObjectFormatter()
        {
            var keyed = typeof(T).GetProperties().Where(property => property.IsDefined(typeof(KeyAttribute))).ToList();
            members = new PropertyInfo?[keyed.Select(property => property.GetCustomAttribute<KeyAttribute>()!.IntKey!.Value + 1).DefaultIfEmpty().Max()];
            foreach (var property in keyed)
                members[property.GetCustomAttribute<KeyAttribute>()!.IntKey!.Value] = property;
            int KeyOf(ParameterInfo parameter) =>
                Array.FindIndex(members, member => string.Equals(member?.Name, parameter.Name, StringComparison.OrdinalIgnoreCase));
            constructor = typeof(T).GetConstructors().Where(ctor => ctor.GetParameters().All(parameter => KeyOf(parameter) >= 0)).MaxBy(ctor => ctor.GetParameters().Length)
                ?? throw new MessagePackSerializationException($"{typeof(T)} has no public constructor whose parameters all name keyed members.");
            parameterKeys = [.. constructor.GetParameters().Select(KeyOf)];
        }

        public void Serialize(ref MessagePackWriter writer, T value, MessagePackSerializerOptions options)
        {
            if (value is null)
            {
                writer.WriteNil();
                return;
            }
            writer.WriteArrayHeader(members.Length);
            foreach (var member in members)
            {
                if (member is null)
                    writer.WriteNil();
                else
                    MessagePackSerializer.Serialize(member.PropertyType, ref writer, member.GetValue(value), options);
            }
        }

        public T Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
                return default!;
            var count = reader.ReadArrayHeader();
            var values = new object?[members.Length];
            for (var key = 0; key < count; key++)
            {
                if (key < members.Length && members[key] is { } member)
                    values[key] = MessagePackSerializer.Deserialize(member.PropertyType, ref reader, options);
                else
                    reader.Skip();
            }
            var result = (T)constructor.Invoke([.. parameterKeys.Select(key => values[key])]);
            // Keys read but not taken by the constructor are set where the property can be written,
            // so a missing key leaves an initializer's default in place.
            for (var key = 0; key < Math.Min(count, members.Length); key++)
            {
                if (members[key] is { CanWrite: true } member && !parameterKeys.Contains(key))
                    member.SetValue(result, values[key]);
            }
            return result;
        }
    }
}
