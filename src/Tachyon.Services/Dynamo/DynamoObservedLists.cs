/*
 * Caches one observable collection per key. The collections are held weakly, so a list nobody
 * references can be collected. Get returns the live list, or builds a new one from the create
 * callback when the key is absent or its list was collected. TryGet only looks up and never
 * builds. All access goes through a single lock.
 */
namespace Tachyon.Services.Dynamo;

using System.Collections.ObjectModel;

internal sealed class DynamoObservedLists<TKey, TElement>(Func<TKey, IEnumerable<TElement>> create)
    where TKey : notnull
{
    readonly Lock access = new();
    readonly Dictionary<TKey, WeakReference<ObservableCollection<TElement>>> lists = [];
    /// <summary>
    /// The dictionary size at which the next new key first triggers a purge of dead entries. After
    /// a purge it becomes twice the number of live entries, but never less than 64. For example, 64
    /// entries of which 10 are dead leave 54, and the next purge comes at 108.
    /// </summary>
    int sweepAt = 64;

    public ObservableCollection<TElement> Get(TKey key)
    {
        lock (access)
        {
            if (lists.TryGetValue(key, out var weakList) && weakList.TryGetTarget(out var list))
                return list;
            // Created while the lock is held, so two callers asking for the same missing key get
            // the same list.
            list = new ObservableCollection<TElement>(create(key));
            if (weakList is null)
            {
                if (lists.Count >= sweepAt)
                {
                    foreach (var (deadKey, _) in lists.Where(kv => !kv.Value.TryGetTarget(out _)).ToList())
                        lists.Remove(deadKey);
                    sweepAt = Math.Max(64, lists.Count * 2);
                }
                lists.Add(key, new WeakReference<ObservableCollection<TElement>>(list));
            }
            else
                weakList.SetTarget(list);
            return list;
        }
    }

    public ObservableCollection<TElement>? TryGet(TKey key)
    {
        lock (access)
        {
            if (!lists.TryGetValue(key, out var weakList))
                return null;
            if (weakList.TryGetTarget(out var list))
                return list;
            // Drops the dead entry it finds, so stale keys also shrink between purges.
            lists.Remove(key);
            return null;
        }
    }
}
