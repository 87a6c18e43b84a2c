using System;
using System.Collections.Generic;

namespace ContentEngine.Core.Helpers
{
    /// <summary>
    /// A dictionary whose values are held weakly: a value nothing else holds may be collected, and
    /// its key then reads as null until removed.
    /// </summary>
    public class WeakRefDictionary<K, V> where V : class
    {
        private Dictionary<K, WeakReference<V>> _items = new Dictionary<K, WeakReference<V>>();

        public bool ContainsKey(K key)
        {
            return _items.ContainsKey(key);
        }

        public V this[K key]
        {
            get
            {
                V value;
                return _items[key].TryGetTarget(out value) ? value : null;
            }
        }

        public void Add(K key, V value)
        {
            _items.Add(key, new WeakReference<V>(value));
        }

        public bool Remove(K key)
        {
            return _items.Remove(key);
        }
    }
}
