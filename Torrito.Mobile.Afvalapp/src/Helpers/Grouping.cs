/*
 * A List<T> that also carries a Key, which is set only by the constructors, so one group of items
 * travels together with the value it was grouped by.
 */
using System.Collections.Generic;

namespace Torrito.Mobile.Afvalapp.Helpers
{
    public class Grouping<K, T> : System.Collections.Generic.List<T>
    {
        public K Key { get; private set; }
        public Grouping(K key, IEnumerable<T> items)
        {
            Key = key;
            foreach (var item in items)
                this.Add(item);
        }
        /// <summary>
        /// Creates an empty group; items can be added later through the inherited List&lt;T&gt;
        /// methods.
        /// </summary>
        public Grouping(K key)
        {
            Key = key;
        }
    }
}
