/*
 * Comparer that treats the same reference, or two nulls, as equal and a single null as unequal.
 * Otherwise it defers to the scopes' own Equals and GetHashCode.
 */
namespace Tachyon.Data;

public class EntityScopeEqualityComparer :
    IEqualityComparer<IEntityScope>
{
    private static readonly EntityScopeEqualityComparer instance = new();
    public static EntityScopeEqualityComparer Instance => instance;

    public bool Equals(IEntityScope? x, IEntityScope? y)
    {
        if (ReferenceEquals(x, y))
        {
            return true;
        }

        if (x is null || y is null)
        {
            return false;
        }

        return x.Equals(y);
    }

    public int GetHashCode(IEntityScope obj) => obj.GetHashCode();
}
