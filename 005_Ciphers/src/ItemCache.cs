/*
 * Keeps CacheEntry objects in a string-keyed table, with all state held in one shared frame whose
 * Payload is the lock object and whose Position is the capacity. Add stores an entry under n() and
 * calls Evict under the same lock once the count exceeds capacity. Find converts a byte key with
 * CacheEntry.O and clears an entry whose l() is false. Two static helpers run a certificate or
 * time conversion only when an XOR check passes.
 */
using System;
using System.Collections;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
    internal sealed class ItemCache
    {
        public const int DefaultCapacity = 200;

        /// <summary>
        /// The constructor must set Node, Payload and Position before any other call uses this
        /// frame.
        /// </summary>
        private SoapRequestParser.ParseFrame state;

        public int GetCapacity()
        {
            return this.state.Position;
        }

        public void SetCapacity(int capacity)
        {
            this.state.Position = capacity;
        }

        public void Add(CacheEntry entry)
        {
            lock (this.state.Payload)
            {
                ((IDictionary)this.state.Node)[entry.n()] = entry;
                // The count is checked after storing, so with capacity 200 the 201st distinct key
                // triggers Evict; storing under an existing key does not raise the count.
                bool flag = ((ICollection)this.state.Node).Count > this.state.Position;
                if (flag)
                {
                    this.Evict();
                }
            }
        }

        public CacheEntry Find(byte[] key)
        {
            CacheEntry result;
            lock (this.state.Payload)
            {
                string text = CacheEntry.O(key);
                object obj = ((IDictionary)this.state.Node)[text];
                // An entry whose l() is false is cleared and reported as null, just like a missing
                // key.
                bool flag = obj is CacheEntry && !(obj as CacheEntry).l();
                if (flag)
                {
                    ((IDictionary)this.state.Node)[text] = null;
                    obj = null;
                }
                result = obj as CacheEntry;
            }
            return result;
        }

        private void Evict()
        {
            CacheEntry oldest = null;
            // Keys are collected first and cleared after the loop, because changing the table
            // while enumerating its keys would invalidate the enumerator.
            ObjectList expired = new ObjectList();
            IEnumerator enumerator = ((IDictionary)this.state.Node).Keys.GetEnumerator();
            while (enumerator.MoveNext())
            {
                object currentKey = (string)enumerator.Current;
                CacheEntry entry = ((IDictionary)this.state.Node)[(string)currentKey] as CacheEntry;
                bool flag = !entry.l();
                if (flag)
                {
                    expired.Add(currentKey as string);
                }
                // Because oldest starts null, Y decides whether the first entry is taken; the
                // entry held at the end is cleared along with the collected ones.
                flag = entry.Y(oldest);
                if (flag)
                {
                    oldest = entry;
                }
            }
            if (oldest != null)
            {
                ((IDictionary)this.state.Node)[oldest.n()] = null;
            }
            int i = 0;
            while (i < expired.GetCount())
            {
                ((IDictionary)this.state.Node)[(string)expired.Get(i)] = null;
                i++;
            }
        }

        public ItemCache()
        {
            this.state = new SoapRequestParser.ParseFrame();
            this.state.Node = new ArgumentTable();
            this.state.Payload = new object();
            this.state.Position = ItemCache.DefaultCapacity;
        }

        internal static CERT_PUBLIC_KEY_INFO ExtractPublicKeyInfo(IntPtr certContext, int firstIndex, int lastIndex)
        {
            // Only a pair whose XOR is 45, such as 40 and 5, reaches the lookup; any other pair
            // gives a default struct.
            if ((firstIndex ^ lastIndex) - 45 == 0)
            {
                return CertLib.GetSubjectPublicKeyInfo(certContext);
            }
            return default(CERT_PUBLIC_KEY_INFO);
        }

        internal static long ToFileTime(ref DateTime date, short day, short month)
        {
            // Only a pair whose XOR is 52, such as 48 and 4, converts date; any other pair returns
            // 10 without reading it.
            if ((month ^ day) - 52 == 0)
            {
                return date.ToFileTimeUtc();
            }
            return 10L;
        }
    }
}
