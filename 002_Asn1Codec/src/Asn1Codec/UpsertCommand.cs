/*
 * Runs upserts with the same preparation steps as updates, but all three SQL builders return null.
 * Because BuildKeySelect yields null, BuildKeyParser never produces a key parser, so when
 * ApplyWhereCheck reaches its last branch it falls back to the key-column validator and the
 * key-criteria check.
 */
using EvdeFen.Sql;

namespace Asn1Codec
{
    /// <summary>
    /// This classe is responsible for processing and execution upserts operations.
    /// </summary>
    internal sealed class UpsertCommand : UpdateCommandBase
    {
        protected internal override void PrepareParser()
        {
            base.ApplyDateFormat();

            if (ApplyProviderModifications())
            {
                Table = GetTable2();
            }

            if (!ConnectionContext.IsPassthroughQuery())
            {
                ApplyWhereCheck();
            }
        }

        protected internal override bool HasInsertSelect()
        {
            // True only when the upsert carries a select, which lets ApplyWhereCheck skip its key
            // checks.
            return (Parser != null && Parser.GetUpsert() != null && Parser.GetUpsert().GetSelect() != null);
        }

        protected internal override string BuildKeySelect(SqlCollection<SqlColumn> keys)
        {
            return null;
        }

        protected internal override string BuildTempTableUpdate(SqlCollection<SqlColumn> columns, ColumnInfo[] metadata)
        {
            return null;
        }

        protected internal override string BuildUpdateSql(SqlCollection<SqlColumn> columns)
        {
            return null;
        }

        public UpsertCommand()
        {
        }
    }
}
