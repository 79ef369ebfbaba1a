namespace Ciphers {
    using System.Collections;
    using System.Text;

    /// <summary>
    /// A hashtable of named values (attributes, settings, profiles, caches).
    /// </summary>
    internal class ArgumentTable : Hashtable {

        // stores value under key and returns the value it replaces
        public object Put(object key, object value) {
            object previous = this[key];
            this[key] = value;
            return previous;
        }

        public object Get(object key) {
            return this[key];
        }

        public object Set(object key, object value) {
            return Put(key, value);
        }

        public object K(object key, object value) {
            return Put(key, value);
        }

        public object x(object key) {
            return this[key];
        }

        public object Lookup(object key) {
            return this[key];
        }

        // removes key and returns the value it had
        public object RemoveKey(object key) {
            object previous = this[key];
            Remove(key);
            return previous;
        }

        // Get, Put and GetKeys under the names the Atom writer calls them by
        public object GetValue(object key) {
            return Get(key);
        }

        public object SetValue(object key, object value) {
            return Put(key, value);
        }

        public ListEnumerator GetKeyEnumerator() {
            return GetKeys();
        }

        // RemoveKey under the name the items call it by
        public object b(object key) {
            return RemoveKey(key);
        }

        public int GetCount() {
            return Count;
        }

        // the keys, in table order
        public ListEnumerator GetKeys() {
            return new ListEnumerator(new ArrayList(Keys));
        }

        public ListEnumerator F() {
            return GetKeys();
        }

        public ListEnumerator Iterate() {
            return GetKeys();
        }

        public ListEnumerator GetNames() {
            return GetKeys();
        }

        // the table as "{key=value, ...}"
        public string S() {
            StringBuilder text = new StringBuilder("{");
            bool first = true;
            foreach (DictionaryEntry entry in this) {
                if (!first) {
                    text.Append(", ");
                }
                text.Append(entry.Key).Append('=').Append(entry.Value);
                first = false;
            }
            return text.Append('}').ToString();
        }
    }
}
