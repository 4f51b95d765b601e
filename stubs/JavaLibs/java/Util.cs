// Stand-in for java.util: HashMap, HashSet and Iterator, only the members that src/ calls, kept in .NET collections.
namespace java.util
{
    using System.Collections.Generic;

    /// <summary>
    /// HashMap wraps a Dictionary, and HashSet wraps a List that it iterates as a copy.
    /// </summary>
    public interface Iterator
    {
        bool hasNext();

        object next();
    }

    public class HashMap : java.lang.Object, IEnumerable<KeyValuePair<object, object>>
    {
        private readonly Dictionary<object, object> map = new Dictionary<object, object>();

        public HashMap()
        {
        }

        public HashMap(HashMap m)
        {
            foreach (KeyValuePair<object, object> entry in m)
            {
                put(entry.Key, entry.Value);
            }
        }

        /// <summary>
        /// A null key makes Dictionary throw ArgumentNullException here, while Java's HashMap
        /// accepts null as a key.
        /// </summary>
        public virtual object get(object key)
        {
            return map.TryGetValue(key, out object value) ? value : null;
        }

        public virtual object put(object key, object value)
        {
            object previous = get(key);
            map[key] = value;
            return previous;
        }

        public virtual object remove(object key)
        {
            object previous = get(key);
            map.Remove(key);
            return previous;
        }

        public virtual bool containsKey(object key)
        {
            return map.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<object, object>> GetEnumerator()
        {
            return map.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class HashSet : java.lang.Object
    {
        private readonly List<object> items = new List<object>();

        public virtual bool add(object e)
        {
            if (items.Contains(e))
            {
                return false;
            }
            items.Add(e);
            return true;
        }

        public virtual void clear()
        {
            items.Clear();
        }

        public virtual Iterator iterator()
        {
            // Because the iterator walks a copy, changing the set during iteration never throws
            // ConcurrentModificationException as it can in Java.
            return new ListIterator(new List<object>(items));
        }

        private sealed class ListIterator : Iterator
        {
            private readonly List<object> items;
            private int index;

            internal ListIterator(List<object> items)
            {
                this.items = items;
            }

            public bool hasNext()
            {
                return index < items.Count;
            }

            public object next()
            {
                return items[index++];
            }
        }
    }
}
