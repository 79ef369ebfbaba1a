/*
 * Runs a cached upsert through the CachedUpdateCommand pipeline while opting out of its key-select
 * path.
 */
#pragma warning disable 1591
namespace SqlFunctions
{
    using EvdeFen.Sql;

    internal sealed class CacheUpsertCommand : CachedUpdateCommand
    {
        protected internal override void PrepareQuery()
        {
            this.ApplyDateFormats();
            if(this.ApplyRewrites())
                Table = GetTable2();
            if(!Context.ShouldParseSql())
                ApplyKeyCriteria(); // Sets keys
        }

        /// <summary>
        /// An upsert fed by a SELECT skips the key-select step in ApplyKeyCriteria.
        /// </summary>
        protected internal override bool HasSourceSelect()
        {
            bool result = (ParsedQuery != null)
                && (ParsedQuery.GetUpsert() != null)
                && (ParsedQuery.GetUpsert().GetSelect() != null);
            return result;
        }

        /// <summary>
        /// Returning null makes ConvertToUpdateSelectQuery yield null, so m_BaseQuery stays unset.
        /// ApplyKeyCriteria then applies the key-column filter and key check instead, and
        /// CreateResultSet runs the statement through the base result set.
        /// </summary>
        protected internal override string BuildSelectForKey(SqlCollection<SqlColumn> pk)
        {
            string result = null;
            return result;
        }

        protected internal override string BuildUpdateFromTempSql(SqlCollection<SqlColumn> fullColumns, ColumnInfo[] allColumns)
        {
            string result = null;
            return result;
        }

        protected internal override string BuildUpdateSql(SqlCollection<SqlColumn> updateColumns)
        {
            string result = null;
            return result;
        }
    }
}
