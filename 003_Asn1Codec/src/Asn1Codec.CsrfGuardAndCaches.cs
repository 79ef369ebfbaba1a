/*
 * Holds four small helpers. HashContext wraps a CipherSuite and forwards key, IV and secret calls
 * to it, with a resettable nonce counter beside it. CacheEntry pairs key bytes with a data record
 * and a creation stamp, and is valid only while it has a key and is younger than LifetimeMs.
 * EntryCache stores entries under their key text and drops stale ones when they are looked up or
 * when the cache grows past its capacity. ValueStack is a last-in, first-out list that throws code
 * 3501 when it is read while empty.
 */
using System.Collections;

namespace Asn1Codec
{
    internal sealed class HashContext
    {
        public CipherSuite Hasher;

        private int length;

        /// <summary>
        /// Replaces any earlier Hasher. Update, Transform, GetHash, Finish and GetDigest all
        /// dereference Hasher, so this or CopyHasher must run before them.
        /// </summary>
        public void CreateHasher(int id)
        {
            this.Hasher = CipherSuite.FromId(id);
        }
        
        /// <summary>
        /// Stores source.Clone() rather than source, so this context works on its own copy.
        /// </summary>
        public void CopyHasher(CipherSuite source)
        {
            this.Hasher = source.Clone();
        }
        
        /// <summary>
        /// Only SetLength changes this value; no other member reads or changes it.
        /// </summary>
        public int GetLength()
        {
            return this.length;
        }
        
        public void SetLength(int value)
        {
            this.length = value;
        }
        
        /// <summary>
        /// Marks the context finished and restarts nonces at 0. finished starts false and only this
        /// method sets it.
        /// </summary>
        public void Reset()
        {
            this.finished = true;
            this.nonce = 0L;
        }
        
        public bool IsFinished()
        {
            return this.finished;
        }
        
        /// <summary>
        /// Post-increment returns the current value and then advances it: after Reset, calls return
        /// 0, then 1, then 2.
        /// </summary>
        public long NextNonce()
        {
            return this.nonce++;
        }
        
        public void Update(byte[] data)
        {
            this.Hasher.SetMacKey(data);
        }
        
        public void Transform(byte[] key, byte[] iv)
        {
            this.Hasher.SetCipherKeyAndIv(key, iv);
        }
        
        public byte[] GetHash()
        {
            return ((byte[])(this.Hasher.GetIv()));
        }
        
        public void Finish(byte[] data)
        {
            this.Hasher.SetMacSecret(data);
        }
        
        public byte[] GetDigest()
        {
            return ((byte[])(this.Hasher.GetRecordKey()));
        }

        internal static string LookupErrorMessage(int code, char first, char second)
        {
            return nsoftware.Sys.Internal.Public.NSSystem.FormatMessage(code) as string;
        }
        
        private bool finished = false;
        
        private long nonce = 0L;
    }
}

namespace Asn1Codec
{
    internal sealed class CacheEntry
    {
        public CacheEntry(byte[] key, byte[] data)
        {
            this.key = key;
            this.data.KeyBytes = data;
            this.created = ArrayCopier.P();
        }
        
        public byte[] GetKey()
        {
            return this.key;
        }
        
        public byte[] GetData()
        {
            return this.data.KeyBytes;
        }
        
        public void SetName(string name)
        {
            this.data.Label = name;
        }
        
        /// <summary>
        /// A null name gives false without reaching AreEqual, so a null label is never compared.
        /// </summary>
        public bool MatchesName(string name)
        {
            bool matches;
            bool isNull = name == null;
            if (!isNull)
            {
                matches = XmlName.AreEqual<string, string>(name, this.data.Label, 485, 402);
            }
            else
            {
                matches = false;
            }
            return matches;
        }
        
        /// <summary>
        /// Gives the text Add stores the entry under; Find builds its lookup text with the same
        /// DecodeKey, so equal key bytes reach the same slot.
        /// </summary>
        public string GetKeyText()
        {
            return CacheEntry.DecodeKey(this.key);
        }
        
        /// <summary>
        /// A null or empty key makes the entry invalid whatever its age. Otherwise it stays valid
        /// while P() is below created plus LifetimeMs.
        /// </summary>
        public bool IsValid()
        {
            bool valid;
            bool hasKey = this.key != null && this.key.Length != 0;
            if (!hasKey)
            {
                valid = false;
            }
            else
            {
                valid = ArrayCopier.P() < (this.created + CacheEntry.LifetimeMs);
            }
            return valid;
        }
        
        /// <summary>
        /// A null other counts as older, so Prune's first entry always replaces its null starting
        /// value. Equal stamps give false, so on a tie the entry already chosen is kept.
        /// </summary>
        public bool IsOlderThan(CacheEntry other)
        {
            bool older;
            bool hasOther = other != null;
            if (!hasOther)
            {
                older = true;
            }
            else
            {
                older = this.created < other.created;
            }
            return older;
        }
        
        public static string DecodeKey(byte[] key)
        {
            return PemEncodingHelper.DecodeAsciiOrLatin1(StreamCodec.EncodeHexBytes(key, true)) as string;
        }
        
        /// <summary>
        /// Compares lengths first, then byte by byte, and returns at the first difference.
        /// </summary>
        public bool KeyEquals(byte[] other)
        {
            if (other.Length != this.key.Length)
            {
                return false;
            }
            for (int i = 0; i < other.Length; i++)
            {
                if (other[i] != this.key[i])
                {
                    return false;
                }
            }
            return true;
        }
        
        private byte[] key;
        
        private long created;
        
        private DsaKeyAsn1.DsaKeyData data = new DsaKeyAsn1.DsaKeyData();
        
        /// <summary>
        /// A static, non-const field, so changing it affects the validity of every entry, existing
        /// ones included.
        /// </summary>
        public static long LifetimeMs = 36000000L;
    }
}

namespace Asn1Codec
{
    internal sealed class EntryCache
    {
        public int GetCapacity()
        {
            return this.capacity;
        }
        
        public void SetCapacity(int value)
        {
            this.capacity = value;
        }
        
        /// <summary>
        /// The key text comes from the entry itself, so an entry with the same key bytes as an
        /// earlier one goes to the same slot. The capacity check runs after the store, and Prune is
        /// called only when the count is above capacity.
        /// </summary>
        public void Add(CacheEntry entry)
        {
            object lockObject;
            // Paired with ExitLock in the finally block, on the same object, so the exit runs even
            // if the body throws.
            HmacMd5.ReleaseResources<object>(lockObject = this.syncHolder.Payload, 675, '\u0285');
            try
            {
                HashtableUtil.Y((System.Collections.IDictionary)(this.entries), entry.GetKeyText(), entry);
                bool withinCapacity = HashtableUtil.Y((System.Collections.IDictionary)(this.entries)) <= this.capacity;
                if (!withinCapacity)
                {
                    this.Prune();
                }
            }
            finally
            {
                TimedLockHelper.ExitLock<object>(lockObject, 958, '\u03b0');
            }
        }
        
        public CacheEntry Find(byte[] key)
        {
            object lockObject;
            CacheEntry found;
            HmacMd5.ReleaseResources<object>(lockObject = this.syncHolder.Payload, 829, '\u031b');
            try
            {
                string keyText = CacheEntry.DecodeKey(key);
                CacheEntry entry = (CacheEntry)HashtableUtil.d((System.Collections.IDictionary)(this.entries), keyText);
                // A stale entry found here is passed to Y with null and reported as not found, so
                // expired entries are cleared lazily on lookup.
                if (entry != null && !entry.IsValid())
                {
                    HashtableUtil.Y((System.Collections.IDictionary)(this.entries), keyText, null);
                    entry = null;
                }
                found = entry;
            }
            finally
            {
                TimedLockHelper.ExitLock<object>(lockObject, 623, '\u0261');
            }
            return found;
        }
        
        /// <summary>
        /// Called only from Add while the lock is held. It makes one pass over the keys to collect
        /// expired key texts and track the entry with the smallest creation stamp. Then it passes
        /// the oldest entry's key text, and each expired one, to Y with null. The expired list is
        /// filled during the walk and handled only after it ends.
        /// </summary>
        private void Prune()
        {
            CacheEntry oldest = null;
            System.Collections.IEnumerator keys = (System.Collections.IEnumerator)HashtableUtil.X((System.Collections.IDictionary)(this.entries));
            EntryList expired = new EntryList();
            while (keys.MoveNext())
            {
                string keyText = (string)keys.Current;
                CacheEntry entry = (CacheEntry)HashtableUtil.d((System.Collections.IDictionary)(this.entries), keyText);
                if (!entry.IsValid())
                {
                    DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(expired, keyText, '\u0374', 868);
                }
                if (entry.IsOlderThan(oldest))
                {
                    oldest = entry;
                }
            }
            // oldest stays null only when the key walk yields nothing.
            if (oldest != null)
            {
                HashtableUtil.Y((System.Collections.IDictionary)(this.entries), oldest.GetKeyText(), null);
            }
            for (int i = 0; i < expired.ItemCount(); i++)
            {
                HashtableUtil.Y((System.Collections.IDictionary)(this.entries), (string)expired.GetItemAt(i), null);
            }
        }
        
        /// <summary>
        /// The lock object lives in syncHolder and is created once here, so all Add and Find calls
        /// on this cache go through the same object.
        /// </summary>
        public EntryCache()
        {
            this.syncHolder = new StatusException.PayloadHolder();
            this.entries = new System.Collections.Hashtable();
            object lockObject = new object();
            this.syncHolder.Payload = lockObject;
            // Starts at MaxEntries (200). SetCapacity can change it later, but the new limit is
            // checked only on the next Add.
            this.capacity = EntryCache.MaxEntries;
        }
        
        private System.Collections.Hashtable entries;
        
        private int capacity;
        
        public const int MaxEntries = 200;
        
        private StatusException.PayloadHolder syncHolder;
        
        internal sealed class EncodingHolder
        {
            internal System.Text.Encoding Encoding;
        }
    }
}

namespace Asn1Codec
{
    /// <summary>
    /// The top of the stack is the last item of the list, so Push appends and Pop removes from the
    /// end.
    /// </summary>
    internal sealed class ValueStack
    {
        public const int EmptyStackCode = 3501;
        
        public void Push(object value)
        {
            DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(this.items, value, '\u01c0', 464);
        }
        
        public object Pop()
        {
            object top;
            bool hasItems = !this.IsEmpty();
            if (!hasItems)
            {
                // Uses the same value as EmptyStackCode (3501).
                throw new OpmlException(3501, "Stack is empty.");
            }
            // Reads the top before removing it, so the removed value can still be returned.
            top = this.items.GetItemAt(this.GetCount() - 1);
            this.items.RemoveAtIndex(this.GetCount() - 1);
            return top;
        }
        
        public object Peek()
        {
            object top;
            bool hasItems = !this.IsEmpty();
            if (!hasItems)
            {
                throw new OpmlException(3501, "Stack is empty.");
            }
            top = this.items.GetItemAt(this.GetCount() - 1);
            return top;
        }
        
        public int GetCount()
        {
            return this.items.ItemCount();
        }
        
        public bool IsEmpty()
        {
            return this.GetCount() == 0;
        }
        
        public void Clear()
        {
            TableInfoCollection.ClearArrayList<System.Collections.ArrayList>(this.items, 886, 789);
        }
        
        /// <summary>
        /// Depth counts down from the top: depth 0 is the top. With 3 items, depth 2 gives index 3
        /// - 2 - 1 = 0, the bottom. Unlike Peek, it does no empty check.
        /// </summary>
        public object PeekAt(int depth)
        {
            return this.items.GetItemAt(this.GetCount() - depth - 1);
        }
        
        private EntryList items = new EntryList();

        internal sealed class StackFrame
        {
            internal System.Collections.IList Items;
            internal bool Locked;
        }
    }
}
