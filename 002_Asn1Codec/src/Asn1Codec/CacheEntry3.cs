/*
 * Holds one cached entry's fixed key, table name, text and options, plus the pin flag and hit
 * counter ResultCacheManager updates.
 */
using EvdeFen.Sql;
using MelmeTro.SchedulerOps;

namespace Asn1Codec
{
    public partial class CacheEntry3
    {
        public readonly string Key;
        public readonly string TableName;
        public readonly string Original;
        public readonly FlexDate Options;
        public bool IsPinned;
        public long HitCount;
    }
}
