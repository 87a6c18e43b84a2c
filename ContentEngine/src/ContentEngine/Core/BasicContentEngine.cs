/*
 * Keeps IPoco items in a cache keyed by the Guid from GetCID, built over the store given to the
 * constructor. Add, Delete and Update change the cache and commit it at once unless bulk mode is
 * on. In bulk mode those changes wait for Dispose or the list overload of Delete, which both
 * commit anyway. Type queries filter the cached values with runtime type checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ContentEngine.Core.Caches;
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Queries;

namespace ContentEngine.Core
{
    /// <summary>
    /// A basic content engine object for working with pocos.
    /// </summary>
    public class BasicContentEngine : IRepo<IPoco, Guid>
    {
        /// <summary>
        /// Set only in the constructor; when true, single-item changes stay uncommitted until a
        /// later commit.
        /// </summary>
        private readonly bool _bulkModeOn;

        /// <summary>
        /// Instances a new instance of the BasicContentEngine object.
        /// </summary>
        public BasicContentEngine()
        {
        }

        public BasicContentEngine(IStore<IPoco, Guid> store, bool bulkModeOn = false)
        {
            _bulkModeOn = bulkModeOn;
            // The cache is built over the given store, and every later operation on this engine
            // goes through it.
            Cache = new HashCache(this, store);
        }

        public bool BulkModeOn
        {
            get { return _bulkModeOn; }
        }

        public void Dispose()
        {
            // Commits first so pending bulk-mode changes reach the store, then drops the cache, so
            // later calls on this engine find Cache null.
            Cache.Commit();
            Cache = null;
        }

        public List<IPoco> GetByType(Type type)
        {
            // Uses IsInstanceOfType, so values whose type derives from or implements the given
            // type also match.
            return Cache.Where(i => type.IsInstanceOfType(i.Value)).Select(i => i.Value).ToList();
        }

        public List<C> GetByType<C>(C thisType)
        {
            // The argument is ignored; only its compile-time type C selects the items.
            return GetByType<C>();
        }

        public List<T> GetByType<T>()
        {
            return Cache.Where(i => i.Value is T).Select(i => i.Value).Cast<T>().ToList();
        }

        public ICache<IPoco, Guid> Cache { get; set; }

        public void Add(IPoco item)
        {
            Cache.Add(item.GetCID(), item);
            if (!_bulkModeOn)
            {
                Cache.Commit();
            }
        }

        public void Delete(List<IPoco> items)
        {
            items.ForEach(i =>
            {
                Cache.Remove(i.GetCID());
            });
            // Commits once after all removals, even in bulk mode.
            Cache.Commit();
        }

        public void Delete(IPoco item)
        {
            Cache.Remove(item.GetCID());
            if (!_bulkModeOn)
            {
                Cache.Commit();
            }
        }

        public IList<IPoco> GetAll()
        {
            return Cache.Values.ToList();
        }

        public void Update(IPoco item)
        {
            // Searches the cached values for one with the same CID; when none is found, the
            // default pair has a null Value, which routes to Add.
            var version = Cache.FirstOrDefault(i => i.Value.GetCID() == item.GetCID());
            if (version.Value == null)
            {
                Add(item);
            }
            else if (!version.Equals(item))
            {
                Cache.Add(version.Key, item);
                if (!_bulkModeOn)
                {
                    Cache.Commit();
                }
            }
        }

        public IPoco Get(Guid identifier)
        {
            return Cache[identifier];
        }

        public T2 Get<T2>(Guid identifier) where T2 : class, IPoco
        {
            return Get(identifier) as T2;
        }

        public IList<T2> GetAllOfType<T2>() where T2 : IPoco
        {
            return GetByType<T2>();
        }

        public IList<T2> GetAllWithTag<T2>(string tag) where T2 : IPoco
        {
            throw new NotImplementedException();
        }

        public void Save(params IPoco[] items)
        {
            throw new NotImplementedException();
        }

        public void Delete(params IPoco[] pocos)
        {
            throw new NotImplementedException();
        }
    }

}
