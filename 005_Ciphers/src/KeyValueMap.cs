namespace Ciphers {
    using System.Collections;

    /// <summary>
    /// A hashtable with typed keys and values.
    /// </summary>
    internal class KeyValueMap<K, V> : Hashtable {

        // the value for key, or default when absent
        public V I(K key) {
            object value = this[key];
            return value == null ? default(V) : (V) value;
        }

        // stores value under key and returns the value it replaces
        public V I(K key, V value) {
            V previous = I(key);
            this[key] = value;
            return previous;
        }

        public V Get(K key) {
            return I(key);
        }

        public void Set(K key, V value) {
            this[key] = value;
        }

        // the number of entries
        public int O() {
            return Count;
        }

        // the keys, in table order
        public ListEnumerator M() {
            return new ListEnumerator(new ArrayList(Keys));
        }
    }
}
