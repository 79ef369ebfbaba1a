using EvdeFen.Sql;
using MelmeTro.SchedulerOps;

namespace Asn1Codec
{
    /// <summary>
    /// Cached query record; the key, connection id and original query text are fixed at
    /// construction.
    /// </summary>
    public partial class CacheEntry3
    {
        public readonly string Key;
        /// <summary>
        /// Holds the connection id of the statement's context, not a table name.
        /// </summary>
        public readonly string TableName;
        public readonly string Original;
        public readonly FlexDate Options;
        public bool IsPinned;
        public long HitCount;
        private readonly BaseDataStatement statement;

        /// <summary>
        /// New entries get a fresh key, are unpinned and start with a count of zero.
        /// </summary>
        public CacheEntry3(BaseDataStatement statement, FlexDate options)
            : this(statement, NewKey(), options, false, 0L)
        {
        }

        private CacheEntry3(BaseDataStatement statement, string key, FlexDate options, bool isPinned, long hitCount)
        {
            this.statement = statement;
            Key = key;
            Options = options;
            IsPinned = isPinned;
            HitCount = hitCount;
            TableName = this.statement.GetContext().GetConnectionId();
            Original = this.statement.GetQuery().GetOriginal();
        }

        public IDataStatement AsStatement()
        {
            IDataNode node = this.statement;
            return (IDataStatement)node;
        }

        public CacheEntry3 Clone()
        {
            // The copy shares the statement, key and options, so a copy still matches the same
            // statement.
            var ret = new CacheEntry3(this.statement, Key, Options, IsPinned, HitCount);
            return ret;
        }

        private static string NewKey()
        {
            return ListTasks.CreateGuid(675, 696).ToString();
        }
    }
}
