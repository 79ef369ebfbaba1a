using System.Collections;

namespace SqlFunctions
{
    /// <summary>
    /// A Hashtable with method-style accessors that return null for missing keys; it is the
    /// runtime's ObjectHashtable, so it goes where the EvdeFen.Sql model takes one.
    /// </summary>
    public class ExtraInfoMap : Asn1Codec.ObjectHashtable
    {
        public ExtraInfoMap()
            : base() { }
        public ExtraInfoMap(Hashtable ht)
            : base(ht) { }
        public ExtraInfoMap(int i)
            : base(i) { }

        /// <summary>
        /// The Hashtable indexer returns null for a missing key, so a null result does not tell an
        /// absent key from a key stored with a null value.
        /// </summary>
        public object GetValue(object key)
        {
            object value = this[key];
            return value;
        }

        /// <summary>
        /// Adds the key if it is new. Returns the previous value, or null when the key was absent.
        /// </summary>
        public object PutValue(object key, object value)
        {
            object old = this[key];
            this[key] = value;

            return old;
        }

        /// <summary>
        /// Removing an absent key does nothing and returns null.
        /// </summary>
        public object TakeValue(object key)
        {
            object old = this[key];
            this.Remove(key);

            return old;
        }

        // Names the callers use for GetValue and PutValue.
        public new object Get(object key) { return GetValue(key); }
        public new object Put(object key, object value) { return PutValue(key, value); }
        public object a(object key, object value) { return PutValue(key, value); }
        public new ListEnumerator GetKeyList() { return GetKeys(); }

        public new int GetCount()
        {
            return this.Count;
        }

        public new ListEnumerator GetKeys()
        {
            // The keys are copied into a new ArrayList, so later changes to the map do not alter
            // this enumeration.
            return new ListEnumerator(new ArrayList(this.Keys));
        }

        /// <summary>
        /// This is a shallow copy: keys and values are shared with this map.
        /// </summary>
        public override object Clone()
        {
            ExtraInfoMap cht = new ExtraInfoMap();
            IDictionaryEnumerator e = this.GetEnumerator();
            while (e.MoveNext())
            {
                cht.Add(e.Key, e.Value);
            }
            return cht;
        }
    }
}
