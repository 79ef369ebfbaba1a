/*
 * Interns substrings of a StringBuilder so that equal text read from the buffer comes back as the
 * same String instance. Intern hashes the range and searches a chained bucket array; on a miss it
 * copies the range out and stores it through Add, which doubles the table through Rehash as
 * entries grow.
 */
using System;
using System.Text;
using SqlFunctions;

namespace SqlFunctions
{
  internal sealed class StringCache 
  {
    internal sealed class Entry 
    {
      public String text;
    
      public Int32 hash;
    
      public StringCache.Entry next;
    
      public Entry (String text, Int32 hash, StringCache.Entry next)
      {
        this.text = text;
        this.hash = hash;
        this.next = next;
      }
    }
  
    /// <summary>
    /// The bucket count is always mask + 1, a power of two, so hash &amp; mask picks a bucket; the
    /// table starts with 32 buckets.
    /// </summary>
    private StringCache.Entry[] buckets;
  
    private Int32 count;
  
    private Int32 mask;
  
    private Int32 seed;
  
    public StringCache ()
    {
      this.mask = 31;
      this.buckets = new StringCache.Entry [this.mask + 1];
      // The seed comes from the tick count at construction, so hashes and bucket placement differ
      // between instances and runs; stored hashes are comparable only within one cache.
      this.seed = Environment.TickCount;
    }
  
    public String Intern (StringBuilder source, Int32 start, Int32 end)
    {
      Int32 length = end - start;
      Int32 hash;
      Int32 index;
      StringCache.Entry entry;
  
      // An empty or reversed range returns "" and stores nothing.
      if (length <= 0) {
        return "";
      }
      hash = this.seed + length;
      // << binds tighter than ^, so each character is XORed with the running hash shifted left by
      // 7 and the result is added to the hash.
      hash += source [start] ^ hash << 7;
      index = start + 1;
      while (index < end) {
        hash += source [index] ^ hash << 7;
        index++;
      }
      // These shifts fold high bits down into the low bits that the mask keeps.
      hash -= hash >> 17;
      hash -= hash >> 11;
      hash -= hash >> 5;
      // hash & mask is never negative, even for a negative hash, because the mask is positive.
      entry = this.buckets [hash & this.mask];
      while (entry != null) {
        // The stored hash is compared first, so SameChars runs only on likely matches.
        if (entry.hash == hash && SameChars (entry.text, source, start, end)) {
          return entry.text;
        }
        entry = entry.next;
      }
      return this.Add (source.ToString (start, length), hash);
    }
  
    private String Add (String text, Int32 hash)
    {
      Int32 bucket = hash & this.mask;
      StringCache.Entry entry = new StringCache.Entry (text, hash, this.buckets [bucket]);
      this.buckets [bucket] = entry;
      String result;
      Int32 previousCount;
  
      previousCount = this.count;
      this.count = previousCount + 1;
      // The table grows when the entry count reaches the bucket count: the 32nd entry in a
      // 32-bucket table triggers a rebuild to 64 buckets.
      if (previousCount == this.mask) {
        this.Rehash ();
      }
      result = text;
      return result;
    }
  
    private void Rehash ()
    {
      Int32 newMask = (this.mask << 1) + 1;
      StringCache.Entry[] newBuckets = new StringCache.Entry [newMask + 1];
      StringCache.Entry[] oldBuckets = this.buckets;
      StringCache.Entry entry;
      StringCache.Entry following;
  
      Int32 last = oldBuckets.Length - 1;
      Int32 j = 0;
      while (j <= last) {
        entry = oldBuckets [j];
        while (entry != null) {
          // Stored hashes are reused, so no text is hashed again; each entry moves to hash &
          // newMask, which keeps its old bucket bits plus one more.
          Int32 bucket = entry.hash & newMask;
          following = entry.next;
          entry.next = newBuckets [bucket];
          newBuckets [bucket] = entry;
          entry = following;
        }
        j++;
      }
      this.buckets = newBuckets;
      this.mask = newMask;
    }
  
    public static Boolean SameChars (String text, StringBuilder source, Int32 start, Int32 end)
    {
      Int32 length = end - start;
      Int32 index;
  
      if (length != text.Length) {
        return false;
      }
      index = 0;
      while (index < length) {
        if (text [index] != source [start + index]) {
          return false;
        }
        index++;
      }
      return true;
    }
  }
}
