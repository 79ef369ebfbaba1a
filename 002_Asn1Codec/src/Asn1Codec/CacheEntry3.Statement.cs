using EvdeFen.Sql;
using MelmeTro.SchedulerOps;

namespace Asn1Codec
{
    public partial class CacheEntry3
    {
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
