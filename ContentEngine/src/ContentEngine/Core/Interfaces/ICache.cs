using System.Collections.Generic;

namespace ContentEngine.Core.Interfaces
{
    /// <summary>
    /// The items of a repo held in memory, keyed by K, and written through to its stores.
    /// </summary>
    public interface ICache<T, K> : IDictionary<K, T>
    {
        IList<T> CacheItems { get; set; }
        IRepo<T, K> Repository { get; }
        IList<IStore<T, K>> Stores { get; }
        IStore<T, K> Store { get; }
        void Load();
        void Commit(params T[] items);
    }
}
