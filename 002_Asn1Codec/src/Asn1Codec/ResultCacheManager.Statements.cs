using System.Collections;
using EvdeFen.Sql;
using MelmeTro;
using MelmeTro.includes;

namespace Asn1Codec
{
    public partial class ResultCacheManager
    {
        /// <summary>
        /// 질의문 객체의 캐시 키 획득, 없을 경우 Create
        /// </summary>
        /// <param name="statement"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public static string GetCachedKey(BaseDataStatement statement, FlexDate options)
        {
            // Returns the existing key when the statement is already registered, so one statement
            // never gets two entries.
            CacheEntry3 cached = null;

            lock (cache)
            {
                cached = FindByStatement(statement);
                if (cached == null)
                {
                    cached = new CacheEntry3(statement, options);
                    cache.Put(cached.Key, cached);
                }
            }

            return cached.Key;
        }

        /// <summary>
        /// 캐시 항목 목록 검색
        /// </summary>
        /// <param name="connectionId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static CacheEntry3[] FindEntries(string connectionId, string key)
        {
            TypedList<CacheEntry3> ret = new TypedList<CacheEntry3>();

            lock (cache)
            {
                // A non-empty key is an exact lookup; an empty or null key scans every entry,
                // filtered by connection id only.
                if (!StringUtil.aR(key))
                {
                    var value = Find(key);

                    // Entries are cloned so callers cannot change the pin flag or count of the
                    // stored entry.
                    if (value != null && (connectionId == null || StringUtil.ru(value.TableName, connectionId)))
                    {
                        ret.Add(value.Clone());
                    }
                }
                else
                {
                    var enu = cache.GetKeyList();

                    while (enu.HasNext())
                    {
                        var value = cache.Get2((string)enu.Next());

                        if (connectionId == null || StringUtil.ru(connectionId, value.TableName))
                        {
                            ret.Add(value.Clone());
                        }
                    }
                }

                return ret.ToArray();
            }
        }

        /// <summary>
        /// 캐시상에서 질의문 객체의 항목 검색
        /// </summary>
        /// <param name="statement">검색 할 질의문</param>
        /// <returns>검색한 항목</returns>
        public static CacheEntry3 FindByStatement(IDataStatement statement)
        {
            // Linear scan by reference identity of the statement; callers hold the lock on cache.
            var keyNames = cache.GetKeyList();

            while (keyNames.HasNext())
            {
                var entry = cache.Get2((string)keyNames.Next());
                if (statement == entry.AsStatement())
                {
                    return entry;
                }
            }

            return null;
        }
    }
}
