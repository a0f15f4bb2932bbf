namespace Tachyon.Data;

/// <summary>
/// Gives the runtime type of an <see cref="IntrinsicValue" />; where that type is object, EntityType
/// names the kind of built-in entity returned instead.
/// </summary>
[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
public sealed class IntrinsicValueTypeAttribute(Type type) : Attribute
{
    /// <summary>
    /// A second constructor, since an attribute argument can't be a nullable enum.
    /// </summary>
    public IntrinsicValueTypeAttribute(Type type, BuiltInType entityType) : this(type) => EntityType = entityType;

    public BuiltInType? EntityType { get; }

    public Type Type => type;
}
