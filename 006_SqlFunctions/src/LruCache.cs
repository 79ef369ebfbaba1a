/*
 * Fixed-size cache kept in recency order in two parallel lists, with index 0 the most recently
 * used. The key and the value at the same index belong together. Every operation locks on the keys
 * list.
 */
using System;
using System.Data.OleDb;
using System.Security.Cryptography;
using System.Resources;

namespace SqlFunctions {
  internal class LruCache<TKey, TValue> {
    private int capacity;
    private TypedList<TKey> keys;
    private TypedList<TValue> values;
    public LruCache()
            : this(20) {
    }
    public LruCache(int capacity) {
      this.capacity = capacity;
      keys = new TypedList<TKey>(capacity);
      values = new TypedList<TValue>(capacity);
    }
    public bool ContainsKey(TKey key) {
      lock (keys) {
        return keys.Contains((object)key);
      }
    }
    
    /// <summary>
    /// Moves a hit to the front. An absent key throws NamedException instead of returning a
    /// default.
    /// </summary>
    public TValue Get(TKey key) {
      lock (keys) {
        int index = keys.IndexOf((object)key);
        if ((index < 0)) {
          throw new NamedException("LRUCache", "Invalid key.");
        }
        TValue value = values.PeekAt(index);
        keys.TakeAt(index);
        values.TakeAt(index);
        keys.InsertItem(key, 0);
        values.InsertItem(value, 0);
        return value;
      }
    }
    
    /// <summary>
    /// An existing key is removed and reinserted at the front with the new value. Otherwise a full
    /// cache drops its last entry first. With capacity 2: Put a, Put b gives b,a; Get a gives a,b;
    /// Put c evicts b, leaving c,a.
    /// </summary>
    public void Put(TKey key, TValue value) {
      lock (keys) {
        int index = keys.IndexOf((object)key);
        if ((index >= 0)) {
          keys.TakeAt(index);
          values.TakeAt(index);
        }
        else if ((keys.GetCount() == capacity)) {
          keys.TakeAt(keys.GetCount() - 1);
          values.TakeAt(values.GetCount() - 1);
        }
        
        keys.InsertItem(key, 0);
        values.InsertItem(value, 0);
      }
    }
  }
}
