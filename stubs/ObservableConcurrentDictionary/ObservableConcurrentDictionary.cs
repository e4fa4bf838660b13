// Stand-in for ObservableConcurrentDictionary (ParallelExtensionsExtras), which NuGet does not
// serve here. It holds only the members the service calls, backed by ConcurrentDictionary, whose
// Keys and Values are snapshots, so entries can be removed while a loop walks them.
using System.Collections;
using System.Collections.Generic;

namespace System.Collections.Concurrent
{
    public class ObservableConcurrentDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly ConcurrentDictionary<TKey, TValue> _dictionary = new ConcurrentDictionary<TKey, TValue>();

        public void Add(TKey key, TValue value)
        {
            ((IDictionary<TKey, TValue>)_dictionary).Add(key, value);
        }

        public bool Remove(TKey key)
        {
            TValue value;
            return _dictionary.TryRemove(key, out value);
        }

        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }

        public TValue this[TKey key]
        {
            get { return _dictionary[key]; }
            set { _dictionary[key] = value; }
        }

        public ICollection<TKey> Keys
        {
            get { return _dictionary.Keys; }
        }

        public ICollection<TValue> Values
        {
            get { return _dictionary.Values; }
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
