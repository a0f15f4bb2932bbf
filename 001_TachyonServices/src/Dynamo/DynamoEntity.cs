using Epiforge.Extensions.Components;
namespace Tachyon.Services.Dynamo;


/// <summary>
/// Base for stored records; equality and hashing go by id, with the hash cached after first use.
/// </summary>
public abstract class DynamoEntity : PropertyChangeNotifier, IDynamoEntity, IEquatable<DynamoEntity>
{
    Guid id;
    IDynamoCore? core;
    int? hashCode;
}
