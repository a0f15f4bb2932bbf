/*
 * Base class for all entities, with an identity given by a Guid taken from whichever kind of init
 * args built it. Equality and hashing go by that id alone, so any two entities with the same id
 * are equal, even if they are of different classes. The owning core is attached after construction
 * through the internal setter.
 */
using Epiforge.Extensions.Components;
namespace Tachyon.Services.Dynamo;


public abstract class DynamoEntity : PropertyChangeNotifier, IDynamoEntity, IEquatable<DynamoEntity>
{
    Guid id;
    IDynamoCore? core;
    int? hashCode;

    protected DynamoEntity(DynamoAssignmentInitArgs args) : this(args.Id) { }

    protected DynamoEntity(DynamoListValueInitArgs args) : this(args.Id) { }

    protected DynamoEntity(DynamoPersonInitArgs args) : this(args.Id) { }

    protected DynamoEntity(DynamoTimeSliceInitArgs args) : this(args.Id) { }

    protected DynamoEntity(DynamoTraitInitArgs args) : this(args.Id) { }

    protected DynamoEntity(DynamoWorkItemInitArgs args) : this(args.Id) { }

    /// <summary>
    /// Every typed constructor funnels here, so the id is the only state the base class takes from
    /// init args.
    /// </summary>
    DynamoEntity(Guid id) => this.id = id;

    /// <summary>
    /// Set by the core that creates the entity, before anyone else sees it.
    /// </summary>
    public IDynamoCore Core
    {
        // Reading this before the core has set it gives null, despite the non-nullable type.
        get => core!;
        internal set => core = value;
    }

    /// <summary>
    /// An entity is associated with itself.
    /// </summary>
    public IDynamoEntity Entity => this;

    public Guid Id => id;

    public bool Equals(DynamoEntity? other) => other is not null && id == other.id;

    /// <summary>
    /// Compares against any entity by id, so an entity built by another class with the same id
    /// counts as equal.
    /// </summary>
    public bool Equals(IDynamoEntity? other) => other is not null && id == other.Id;

    public override bool Equals(object? obj) => obj is IDynamoEntity other && Equals(other);

    /// <summary>
    /// The hash is computed from the id on first use and then cached. The cache stays valid because
    /// the id is only set in the constructor.
    /// </summary>
    public override int GetHashCode() => hashCode ??= id.GetHashCode();
}
