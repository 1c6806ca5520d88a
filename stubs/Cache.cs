// Stand-in for the cache of the maker's runtime framework (VALRELIO.Runtime); not part of the product.
// Each name has one shared in-memory cache.
using System.Collections.Concurrent;

namespace VALRELIO.Runtime.Common.Cache
{
    public interface ICache
    {
        void Set(string key, object value);
        object Get(string key);
        bool Contains(string key);
        void Remove(string key);
    }

    public static class CacheFactory
    {
        private static readonly ConcurrentDictionary<string, ICache> _caches = new ConcurrentDictionary<string, ICache>();

        public static ICache GetInstance(string name)
        {
            return _caches.GetOrAdd(name, key => new MemoryCache());
        }

        private class MemoryCache : ICache
        {
            private readonly ConcurrentDictionary<string, object> _items = new ConcurrentDictionary<string, object>();

            public void Set(string key, object value)
            {
                _items[key] = value;
            }

            public object Get(string key)
            {
                object value;
                return _items.TryGetValue(key, out value) ? value : null;
            }

            public bool Contains(string key)
            {
                return _items.ContainsKey(key);
            }

            public void Remove(string key)
            {
                object value;
                _items.TryRemove(key, out value);
            }
        }
    }
}
