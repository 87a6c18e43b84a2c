/*
 * Declares what callers can ask of a repo: one item by key cast to a subtype, lists filtered by
 * subtype or tag, single or batch changes, and disposal when done.
 */
using System;
using System.Collections.Generic;

namespace ContentEngine.Core.Interfaces
{
    /// <summary>
    /// Synchronous get/add/delete/update over the items of a cache.
    /// </summary>
    public interface IRepo<T, K> : IDisposable
    {
        T2 Get<T2>(K identifier) where T2 : class, T;
        IList<T2> GetAllOfType<T2>() where T2 : T;
        IList<T2> GetAllWithTag<T2>(string tag) where T2 : T;
        IList<T> GetAll();
        void Add(T item);
        void Delete(T item);
        void Delete(params T[] items);
        void Update(T item);
    }
}
