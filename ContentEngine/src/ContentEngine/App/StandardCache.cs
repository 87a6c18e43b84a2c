/*
 * Keeps an in-memory dictionary of pocos keyed by UID in front of one store. Writes through the
 * indexer, Add, Remove and Commit update the dictionary, save to or delete from the store, and
 * publish PocoAdded, PocoChanged or PocoDeleted through CE.Events. CacheItems stays null until
 * Load or the CacheItems setter fills it, so one of them must run first. Changes the store reports
 * from outside this runtime arrive through three handlers, which refresh only the dictionary and
 * publish one batched event each.
 */
namespace ContentEngine.App
{
    using ContentEngine.Core.Interfaces;
    using ContentEngine.JsonNetHelpers;
    using static ContentEngine.Services.Events.DataEvents;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class StandardCache : ICache<IPoco, Guid>
    {
        /// <summary>
        /// Stores starts with just this store, and Store, Load and every write read index 0, so
        /// stores added to the list later are not used here.
        /// </summary>
        public StandardCache(IRepo<IPoco, Guid> repo, IStore<IPoco, Guid> store)
        {
            Repository = repo;
            Stores = new List<IStore<IPoco, Guid>>{store};

            // Called when changes occur to underlying data storage outside of this runtime.
            store.ItemsAddedExternally += Store_ItemsAddedExternally;
            store.ItemsChangedExternally += Store_ItemsChangedExternally;
            store.ItemsDeletedExternally += Store_ItemsDeletedExternally;
        }

        /// <summary>
        /// The getter copies the values into a new list, so editing that list does not touch the
        /// cache; the setter rebuilds the dictionary and throws ArgumentException when two items
        /// share a UID.
        /// </summary>
        IList<IPoco> ICache<IPoco, Guid>.CacheItems
        {
            get
            {
                return CacheItems.Values.ToList();
            }
            set
            {
                CacheItems = value.ToDictionary(p => p.UID);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return CacheItems.GetEnumerator();
        }

        public Dictionary<Guid, IPoco> CacheItems { get; set; }
        /// <summary>
        /// Replaces the whole dictionary with the first store's contents and publishes no events.
        /// </summary>
        public void Load()
        {
            CacheItems = Stores[0].Load().ToDictionary(p => p.UID);
        }

        public IStore<IPoco, Guid> Store { get { return Stores[0]; } }
        public IList<IStore<IPoco, Guid>> Stores { get; set; }
        public IRepo<IPoco, Guid> Repository { get; set; }

        public ICollection<Guid> Keys
        {
            get
            {
                return CacheItems.Keys;
            }
        }

        public ICollection<IPoco> Values
        {
            get
            {
                return CacheItems.Values;
            }
        }

        public int Count
        {
            get
            {
                return CacheItems.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The setter decides by reference. The same non-null instance is saved and published as
        /// PocoChanged, while a different instance replaces the old one. For example, moving key K
        /// from A to B gives Store.Delete K, PocoDeleted [A], save [B], PocoAdded [B]. Setting null
        /// over A only deletes, and setting null over a missing key stores a null entry and
        /// publishes nothing. The dictionary is written first, so subscribers already see the new
        /// entry.
        /// </summary>
        public IPoco this[ Guid key ]
        {
            get => CacheItems[key];
            set
            {
                var existingValue = CacheItems.ContainsKey(key) ? CacheItems[key] : null;
                CacheItems[key] = value;
                var item = new IPoco[] { value };
                if (existingValue == value && existingValue != null)
                {
                    Store.Save(item);
                    CE.Events.Publish(item, EventTypes.PocoChanged);
                }
                else if (existingValue != value)
                {
                    if (existingValue != null)
                    {
                        Store.Delete(new Guid[] { key });
                        CE.Events.Publish(new IPoco[] { existingValue }, EventTypes.PocoDeleted);
                    }
                    if (value != null)
                    {
                        Store.Save(item);
                        CE.Events.Publish(item, EventTypes.PocoAdded);
                    }
                }
            }
        }

        /// <summary>
        /// Gives default(T2) when the key is absent or the entry is not a T2, including a stored
        /// null, which fails the is test.
        /// </summary>
        public T2 Get<T2>(Guid UID) where T2 : IPoco
        {
            return
                CacheItems.ContainsKey(UID) && CacheItems[UID] is T2 ?
                (T2)CacheItems[UID] :
                default(T2);
        }

        /// <summary>
        /// The indexer already saves and publishes PocoAdded or PocoChanged; the next two lines
        /// assign the same entry again and save it once more.
        /// </summary>
        public void Add(Guid key, IPoco value)
        {
            this[key] = value;

            CacheItems[key] = value;

            Store.Save(new IPoco[] { value });
        }

        public void Add(KeyValuePair<Guid, IPoco> item)
        {
            Add(item.Key, item.Value);
        }

        /// <summary>
        /// PocoDeleted is published before Store.Delete, while the store still holds the item; an
        /// unknown key returns false with no side effects.
        /// </summary>
        public bool Remove(Guid key)
        {
            if (CacheItems.ContainsKey(key))
            {
                var existingValue = CacheItems[key];
                CacheItems.Remove(key);
                CE.Events.Publish(new IPoco[] { existingValue }, EventTypes.PocoDeleted);
                Store.Delete(new Guid[] { key });
                return true;
            }
            return false;
        }

        public bool Remove(KeyValuePair<Guid, IPoco> item)
        {
            if (Get<IPoco>(item.Key) == item.Value)
            {
                return Remove(item.Key);
            }
            return false;

        }

        // All changes to cache items should be followed by a call to commit.
        public void Commit(params IPoco[] items)
        {
            // Every item is published as PocoChanged, but items tagged sys_temporary are filtered
            // out of the save, so their changes live only in memory. A null array does nothing.
            if (items != null)
            {
                CE.Events.Publish(items, EventTypes.PocoChanged);
                Store.Save(items.Where(i => i.SysTags == null || !i.SysTags.Contains("sys_temporary")).ToArray());
            }
        }



        //-----------------------------------------------------------------------------------
        // Event handlers for changes in the underlying data store.

        void Store_ItemsAddedExternally(IList<Guid> uids)
        {
            IList<IPoco> changedItems = null;

            var pocos = Store.Find(uids);
            if (pocos != null && pocos.Count > 0)
            {
                for (var i = 0; i < pocos.Count; ++i)
                {
                    var poco = pocos[i];
                    if (CacheItems.ContainsKey(poco.UID))
                        Console.Write("stop");
                    // An entry already cached under that UID is overwritten by the store's
                    // instance and is still reported as added.
                    CacheItems[poco.UID] = poco;
                    if (changedItems == null)
                        changedItems = new List<IPoco>();
                    changedItems.Add(poco);
                }
            }
            if (changedItems != null)
            {
                CE.Events.Publish(changedItems, EventTypes.PocoAdded);
            }
        }

        /// <summary>
        /// Cached pocos get the fresh data copied into the existing instance, so references held
        /// elsewhere stay current, and all of them go out together as PocoChanged. A UID missing
        /// from the cache goes through the added handler instead, which publishes its own separate
        /// PocoAdded event.
        /// </summary>
        void Store_ItemsChangedExternally(IList<Guid> uids)
        {
            IList<IPoco> changedItems = null;

            var pocos = Store.Find(uids);
            if (pocos != null && pocos.Count > 0)
            {
                for (var i = 0; i < pocos.Count; ++i)
                {
                    var poco = pocos[i];
                    var existingPoco = Get<IPoco>(poco.UID);
                    if (existingPoco != null)
                    {
                        existingPoco.CopyFrom(poco, true);
                        if (changedItems == null)
                            changedItems = new List<IPoco>();
                        changedItems.Add(existingPoco);
                    }
                    else
                    {
                        // We've got a poco that's been updated externally but doesn't exist in the cache.
                        // This can happen if the poco is loaded and then a database error caused it to be unloaded
                        // while the poco was being updated off thread.
                        // Add the poco again.
                        Store_ItemsAddedExternally(new Guid[] { poco.UID});
                    }
                }
            }
            if (changedItems != null)
            {
                CE.Events.Publish(changedItems, EventTypes.PocoChanged);
            }
        }

        /// <summary>
        /// Removes the reported UIDs from the dictionary only, with no Store.Delete, and publishes
        /// the removed instances in one PocoDeleted event; UIDs that are not cached are skipped.
        /// </summary>
        void Store_ItemsDeletedExternally(IList<Guid> uids)
        {
            IList<IPoco> changedItems = null;

            for (var i = 0; i < uids.Count; ++i)
            {
                var poco = Get<IPoco>(uids[i]);
                if (poco != null)
                {
                    var existingPoco = Get<IPoco>(poco.UID);
                    if (existingPoco != null)
                    {
                        CacheItems.Remove(existingPoco.UID);
                        if (changedItems == null)
                            changedItems = new List<IPoco>();
                        changedItems.Add(existingPoco);
                    }
                }
            }
            if (changedItems != null)
            {
                CE.Events.Publish(changedItems, EventTypes.PocoDeleted);
            }
        }

        public bool ContainsKey(Guid key)
        {
            return CacheItems.ContainsKey(key);
        }

        public bool TryGetValue(Guid key, out IPoco value)
        {
            return CacheItems.TryGetValue(key, out value);
        }

        /// <summary>
        /// Empties only the dictionary; the store keeps its items and no event is published.
        /// </summary>
        public void Clear()
        {
            CacheItems.Clear();
        }

        public bool Contains(KeyValuePair<Guid, IPoco> item)
        {
            return CacheItems.Contains(item);
        }

        public void CopyTo(KeyValuePair<Guid, IPoco>[] array, int arrayIndex)
        {
            throw new NotImplementedException();
        }

        public IEnumerator<KeyValuePair<Guid, IPoco>> GetEnumerator()
        {
            return CacheItems.GetEnumerator();
        }
    }
}
