/*
 * Keeps every item of one store in a list and writes the whole list back on Commit. The
 * constructor makes the new instance both the static Current and QueryBase<IPoco>.ActiveCache, so
 * the most recently built cache is the one those static members point to. It also loads all items
 * from the store at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ContentEngine.Core.Interfaces;
using System.Linq;
using ContentEngine.Core.Queries;

namespace ContentEngine.Core.Caches{
    internal class MemoryCache : ICache<IPoco, Guid>
    {
        public static ICache<IPoco, Guid> Current;
        public MemoryCache(IRepo<IPoco, Guid> repo, IStore<IPoco, Guid> store)
        {
            Repository = repo;
            Current = this;

            Stores = new List<IStore<IPoco, Guid>>();
            Stores.Add(store);

            QueryBase<IPoco>.ActiveCache = this;

            // Loading happens during construction, so the store must already be opened;
            // FileSystemJSONStore, for one, builds its ID set only in Open.
            this.CacheItems = store.Load().ToList();
        }

        System.Collections.IEnumerator
   IEnumerable.GetEnumerator()
        {
            throw new NotImplementedException();
        }
        #region IDictionary
        public IPoco this[Guid key] { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public IList<IPoco> CacheItems              { get; set; }
        public int Count                            { get { throw new NotImplementedException(); } }
        public bool IsReadOnly                      { get { throw new NotImplementedException(); } }
        public ICollection<Guid> Keys               { get { throw new NotImplementedException(); } }
        public IRepo<IPoco, Guid> Repository        { get; set; }
        /// <summary>
        /// The first entry of Stores is the one Commit saves to; the constructor puts the given
        /// store there.
        /// </summary>
        public IStore<IPoco, Guid> Store            { get { return this.Stores[0]; } }
        public IList<IStore<IPoco, Guid>> Stores    { get; set; }
        public ICollection<IPoco> Values            { get { throw new NotImplementedException(); } }

        public void Add(KeyValuePair<Guid, IPoco> item){ throw new NotImplementedException();}
        public void Add(Guid key, IPoco value)        { throw new NotImplementedException();}
        public void Clear()                           { throw new NotImplementedException();}
        public void Commit()                          
        {
            // Saves the entire list, not only changed items; items taken out of CacheItems are not
            // deleted from the store.
            this.Store.Save(CacheItems);
        }

        public void Commit(params IPoco[] items)
        {
            throw new NotImplementedException();
        }

        public bool Contains(KeyValuePair<Guid, IPoco> item) { throw new NotImplementedException();}
        public bool ContainsKey(Guid key)                    { throw new NotImplementedException(); }
        public void CopyTo(KeyValuePair<Guid, IPoco>[] array, int arrayIndex) {throw new NotImplementedException();}
        public IEnumerator<KeyValuePair<Guid, IPoco>> GetEnumerator()        {throw new NotImplementedException();}
        public void Load()                                   { throw new NotImplementedException();}
        public bool Remove(KeyValuePair<Guid, IPoco> item)   { throw new NotImplementedException(); }
        public bool Remove(Guid key)                         { throw new NotImplementedException(); }
        public bool TryGetValue(Guid key, out IPoco value)   { throw new NotImplementedException(); }
        #endregion
    }
}
