using System;
using System.Collections.Generic;

namespace ContentEngine.Core.Interfaces
{
    /// <summary>
    /// Persistent storage of items keyed by K. The events report changes made outside this runtime.
    /// </summary>
    public interface IStore<T, K>
    {
        event Action<IList<K>> ItemsAddedExternally;
        event Action<IList<K>> ItemsChangedExternally;
        event Action<IList<K>> ItemsDeletedExternally;

        void Open();
        void Close();
        IList<T> Load();
        IList<T> Find(IList<K> identifiers);
        void Save(IList<T> items);
        void Delete(IList<K> identifiers);
    }
}
