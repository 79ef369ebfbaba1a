/*
 * Keeps one static, process-wide table of CacheEntry3 objects keyed by string, letting callers
 * read or set an entry's pin flag, add to its hit count, or remove it. Every operation locks the
 * shared table, and Find locks it again inside callers that already hold it; C# monitors are
 * reentrant, so this does not deadlock. GetFlag, SetFlag and IncrementCount ignore a null or
 * unknown key, with GetFlag then returning false.
 */
using System.Collections;
using EvdeFen.Sql;
using MelmeTro;
using MelmeTro.includes;

namespace Asn1Codec
{
    public partial class ResultCacheManager
    {
        /// <summary>
        /// The table itself serves as the lock object for every member here.
        /// </summary>
        private static TypedHashtable<string, CacheEntry3> cache = new TypedHashtable<string, CacheEntry3>();

        public static bool GetFlag(string key)
        {
            if (key != null)
            {
                lock (cache)
                {
                    var value = Find(key);
                    if (value != null)
                    {
                        return value.IsPinned;
                    }
                }
            }

            return false;
        }

        public static void SetFlag(string key, bool value)
        {
            if (key != null)
            {
                lock (cache)
                {
                    var value2 = Find(key);
                    if (value2 != null)
                    {
                        value2.IsPinned = value;
                    }
                }
            }
        }

        /// <summary>
        /// 전체 작업 행수 증가
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void IncrementCount(string key, long value)
        {
            if (key != null)
            {
                lock (cache)
                {
                    var value2 = Find(key);
                    if (value2 != null)
                    {
                        // The amount is added as given, so a negative value lowers the count.
                        value2.HitCount += value;
                    }
                }
            }
        }

        public static void Remove(string key)
        {
            lock (cache)
            {
                // The key is checked first, so removing an absent key changes nothing.
                if (uiInputBox_rst.HasKey<Hashtable, object>(cache, key, 399, 432))
                {
                    cache.RemoveAndReturn(key);
                }
            }
        }

        /// <summary>
        /// 캐시상에서 키로 항목 검색
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private static CacheEntry3 Find(string key)
        {
            // Re-entering the lock already held by GetFlag, SetFlag or IncrementCount is allowed
            // and keeps direct calls safe too.
            lock (cache)
            {
                if (uiInputBox_rst.HasKey<Hashtable, object>(cache, key, 204, 243))
                {
                    return cache.Get2(key);
                }

                return null;
            }
        }
    }
}
