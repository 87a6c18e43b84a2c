/*
 * In-memory cache of IPoco items over a store, exposed as a dictionary keyed by each item's CID
 * from ContextualizationService. The constructor loads every stored item and registers the new
 * instance as both the static current cache and the query layer's active cache. Adds, replacements
 * and removals change the in-memory set at once and record the item as pending. Only Commit pushes
 * pending deletes, then pending saves, to the first store. Each key lookup scans the whole set and
 * computes a CID per item, so its cost grows with the item count.
 */
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Queries;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ContentEngine.Core.Caches
{
    public class HashCache : ICache<IPoco, Guid>, IDictionary<Guid, IPoco>, IDisposable
    {
        private HashSet<Guid> Dirty = new HashSet<Guid>();

        public IList<IPoco> CacheItems { get; set; }

        public IRepo<IPoco, Guid> Repository { get; set; }

        public IList<IStore<IPoco, Guid>> Stores { get; set; }

        /// <summary>
        /// Commit reads and writes only the first entry of Stores, while Dispose closes all of
        /// them.
        /// </summary>
        public IStore<IPoco, Guid> Store => Stores[0];

        private HashSet<IPoco> ItemCollection = new HashSet<IPoco>();

        private HashSet<IPoco> DeletePending = new HashSet<IPoco>();

        private HashSet<IPoco> AddPending = new HashSet<IPoco>();

        public static ICache<IPoco, Guid> Current;

        public HashCache(IRepo<IPoco, Guid> repo, IStore<IPoco, Guid> store)
        {
            Repository = repo;
            // Each construction overwrites both static slots, so with several caches the most
            // recently built one is what Current and queries see.
            Current = this;
            Stores = new List<IStore<IPoco, Guid>> { store };
            QueryBase<IPoco>.ActiveCache = this;

            // Items are loaded eagerly here, which is why Load itself is not supported.
            store.Load().ToList().ForEach(i => ItemCollection.Add(i));
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ItemCollection.GetEnumerator();
        }

        public void Commit()
        {
            // Deletes go first, as a list of CIDs, and saves second. An object removed and then
            // added again sits in both sets, so it is deleted and then saved back, and ends up
            // stored.
            if (DeletePending.Count > 0)
            {
                Store.Delete(DeletePending.Select(d => ContextualizationService.GetCID(d)).ToList());
            }

            if (AddPending.Count > 0)
            {
                Store.Save(AddPending.ToList());
            }

            // The pending sets are cleared only after both store calls return; if either throws,
            // the queued work stays for the next Commit.
            DeletePending.Clear();
            AddPending.Clear();
        }

        #region IDictionary

        /// <summary>
        /// The indexer setter replaces the item with the same CID, or adds it when none exists, and
        /// marks it for saving.
        /// </summary>
        public IPoco this[Guid key] { get => ItemCollection.FirstOrDefault(i => ContextualizationService.GetCID(i) == key); set
            {
                var item = ItemCollection.FirstOrDefault(i => ContextualizationService.GetCID(i) == key);
                if (item != null)
                {
                    ItemCollection.Remove(item);
                    // The replaced object is dropped from the pending saves so only the new value
                    // is written on Commit.
                    AddPending.Remove(item);
                    ItemCollection.Add(value);
                }
                else
                {
                    ItemCollection.Add(value);
                }
                AddPending.Add(value);
            }
        }

        public int Count => ItemCollection.Count;

        public bool IsReadOnly => false;

        /// <summary>
        /// Keys and Values are built as new lists on each call, so later changes to the cache do
        /// not show in them.
        /// </summary>
        public ICollection<Guid> Keys => ItemCollection.Select(i => ContextualizationService.GetCID(i)).ToList();

        public ICollection<IPoco> Values => ItemCollection.ToList();

        public void Add(KeyValuePair<Guid, IPoco> item)
        {
            ItemCollection.Add(item.Value);
            AddPending.Add(item.Value);
        }

        /// <summary>
        /// The key argument is ignored; the item is later found by its own CID, so a key that
        /// differs from that CID will not find it.
        /// </summary>
        public void Add(Guid key, IPoco value)
        {
            ItemCollection.Add(value);
            AddPending.Add(value);
        }

        public void Clear()
        {
            // Pending changes are discarded too, so a Commit after Clear writes nothing and the
            // store keeps its items.
            ItemCollection.Clear();
            AddPending.Clear();
            DeletePending.Clear();
        }

        public bool Contains(KeyValuePair<Guid, IPoco> item)
        {
            // Matches on the value only; the pair's key is not checked.
            return ItemCollection.Contains(item.Value);
        }

        public bool ContainsKey(Guid key)
        {
            return ItemCollection.Any(i => ContextualizationService.GetCID(i) == key);
        }

        public void CopyTo(KeyValuePair<Guid, IPoco>[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        public IEnumerator<KeyValuePair<Guid, IPoco>> GetEnumerator()
        {
            return ItemCollection.Select(i => new KeyValuePair<Guid, IPoco>(ContextualizationService.GetCID(i), i)).GetEnumerator();
        }

        public bool Remove(KeyValuePair<Guid, IPoco> item)
        {
            // The pending sets use the pair's value, while the in-memory removal uses the item
            // found by the pair's key. A key with no item makes this return false.
            AddPending.Remove(item.Value);
            DeletePending.Add(item.Value);
            return ItemCollection.Remove(this[item.Key]);
        }

        public bool Remove(Guid key)
        {
            // A missing key changes nothing; an item added since the last Commit is not saved.
            var item = this[key];
            if (item == null)
            {
                return false;
            }
            AddPending.Remove(item);
            DeletePending.Add(item);
            return ItemCollection.Remove(item);
        }

        public bool TryGetValue(Guid key, out IPoco value)
        {
            var item = ItemCollection.FirstOrDefault(i => ContextualizationService.GetCID(i) == key);

            if (item != null)
            {
                value = item;
                return true;
            }
            value = null;
            return false;
        }

        #endregion

        #region ICache

        public void Load()
        {
            // Loading happens only in the constructor.
            throw new NotSupportedException();
        }

        /// <summary>
        /// The items passed in are saved along with the pending changes.
        /// </summary>
        public void Commit(params IPoco[] items)
        {
            // Passed items join the pending saves but not the in-memory set, so lookups do not
            // find them unless they are also added.
            if (items != null)
            {
                AddPending.UnionWith(items);
            }
            Commit();
        }

        public void Dispose()
        {
            // Closes every store in the list, not only the one Commit uses.
            Stores.ToList().ForEach(s =>
            {
                s.Close();
            });
        }

        #endregion
    }
}
