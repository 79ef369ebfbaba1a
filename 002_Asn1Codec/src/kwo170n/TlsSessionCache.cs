/*
 * Holds session entries in a Hashtable keyed by the string each entry derives from its byte key,
 * and does every public read and write while holding syncRoot. An insertion that pushes the count
 * past the limit (200 by default) triggers pruning, which drops the oldest entry plus any that are
 * no longer valid. Lookups also evict an invalid entry they find instead of returning it.
 */
using System.Collections;
using System.Collections.Generic;
namespace kwo170n
{
internal sealed class TlsSessionCache
{
    public const int R = 200;
    public TlsSessionCache()
    {
        cache = new FBv.d();
        cache.v = new Hashtable();
        syncRoot = new object();
        int r = R;
        cache.R = r;
    }
    public int a()
    {
        return cache.R;
    }
    /// <summary>
    /// A lower limit takes effect only on the next insertion, since pruning runs only from
    /// C(entry).
    /// </summary>
    public void i(int limit)
    {
        cache.R = limit;
    }
    public void C(TlsSessionEntry entry)
    {
        object obj;
        Yd.w<object>(obj = syncRoot, 430, 409);
        try
        {
            string str = entry.Q();
            HashtableProxy.w(cache.v, str, entry);
            // With the default limit, adding a 201st key makes the count 201, so pruning removes
            // at least the oldest entry.
            if (HashtableProxy.L(cache.v) > cache.R)
            {
                C();
            }
        }
        finally
        {
            MonitorExitProxy.e<object>(obj, 787, 'ͧ');
        }
    }
    public TlsSessionEntry N(byte[] key)
    {
        object obj2;
        Yd.w<object>(obj2 = syncRoot, 447, 392);
        TlsSessionEntry result;
        try
        {
            string str = TlsSessionEntry.v(key);
            TlsSessionEntry entry = (TlsSessionEntry)HashtableProxy.i(cache.v, str);
            if (entry != null && !entry.w())
            {
                cache.v.Remove(str);
                entry = null;
            }
            result = entry;
        }
        finally
        {
            MonitorExitProxy.e<object>(obj2, 445, 'ǉ');
        }
        return result;
    }
    private void C()
    {
        TlsSessionEntry oldest = null;
        IEnumerator keys = (IEnumerator)HashtableProxy.y(cache.v);
        // Invalid keys are removed only after the walk, so the table is not changed while it is
        // being enumerated.
        ObjectVector expired = new ObjectVector();
        while (keys.MoveNext())
        {
            string text = (string)keys.Current;
            TlsSessionEntry entry = (TlsSessionEntry)HashtableProxy.i(cache.v, text);
            if (!entry.w())
            {
                ListAddProxy.R<object, ArrayList>(expired, text, 403, 496);
            }
            if (entry.O(oldest))
            {
                oldest = entry;
            }
        }
        if (oldest != null)
        {
            string key = oldest.Q();
            cache.v.Remove(key);
        }
        for (int i = 0; i < expired.v(); i++)
        {
            string key = (string)expired.r(i);
            cache.v.Remove(key);
        }
    }
    private object syncRoot;
    private FBv.d cache;
}
}
