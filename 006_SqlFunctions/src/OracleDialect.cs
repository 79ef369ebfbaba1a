using System;
using System.Data;
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// The cache's Oracle dialect (Oracle.DataAccess.Client): upper-case quoted names, NUMBER
    /// columns, long strings as CLOB, paging by ROWNUM, merges by MERGE INTO.
    /// </summary>
    internal class OracleDialect : ProviderBase
    {
        private static Dialect SharedDialect = new Asn1Codec.GenericSqlDialect();

        public override string GetDefaultConnectionString()
        {
            return "Oracle.DataAccess.Client";
        }

        public override Dialect GetDialect()
        {
            return SharedDialect;
        }

        public override string GetDefaultDateType()
        {
            return "DATE";
        }

        public override string GetDateTypeName()
        {
            return "TIMESTAMP";
        }

        public override string GetTimeTypeName()
        {
            return "TIMESTAMP";
        }

        public override string GetDoubleTypeName()
        {
            return "Number";
        }

        protected internal override int GetMaxLength()
        {
            return 31;
        }

        public override string GetBigIntTypeName()
        {
            return "Number";
        }

        public override string GetIntegerTypeName()
        {
            return "Number";
        }

        public override string GetSmallIntTypeName()
        {
            return "Number";
        }

        public override string GetBitTypeName()
        {
            return "Number";
        }

        public override string GetVarcharTypeName()
        {
            return "CLOB";
        }

        /// <summary>
        /// Strings over 4000 characters become CLOB unless the length is to be kept.
        /// </summary>
        public override string GetStringTypeName(bool isLong, int length)
        {
            return !isLong && length > 4000 ? "CLOB" : "VARCHAR2(" + length + " CHAR)";
        }

        public override string GetParameterFormat()
        {
            return ":{0}";
        }

        public override string GetAutoIncrementClause()
        {
            return " INTEGER Primary Key";
        }

        public override string GetQuoteFormat()
        {
            return "\"{0}\"";
        }

        public override bool SupportsLimit()
        {
            return false;
        }

        public override bool SupportsTop()
        {
            return false;
        }

        public override bool SupportsOffset()
        {
            return false;
        }

        protected internal override ProviderBase CloneProvider()
        {
            return new OracleDialect();
        }

        /// <summary>
        /// Booleans are bound as Int32, 1 or 0.
        /// </summary>
        public override DbType MapDbType(DbType type)
        {
            return type == DbType.Boolean ? DbType.Int32 : type;
        }

        public override object ConvertParameterValue(object value, DbType type)
        {
            if (value is bool)
            {
                return (bool)value ? 1 : 0;
            }
            return base.ConvertParameterValue(value, type);
        }

        public override string BuildRenameTableSql(string oldName, string newName)
        {
            TextBuilder sql = new TextBuilder();
            sql.TO("ALTER TABLE ").TO(oldName).TO(" RENAME TO ").TO(newName);
            return sql.ToString();
        }

        /// <summary>
        /// LIMIT and OFFSET are applied through the ROWNUM of a sub query: with offset 10 and
        /// limit 5 the rows kept are row_number 11 to 15.
        /// </summary>
        public override string BuildStatement(SqlParser parser)
        {
            SqlBuilder builder = SqlBuilder.CreateBuilder(this.GetDialect());
            builder.SetBuildOptions(this.GetRebuildOptions());
            SqlQueryStatement query = parser.GetSelect();
            if (query == null || (query.GetLimit() <= 0 && query.GetOffset() <= 0))
            {
                return builder.Build(parser.GetStatement());
            }
            string range;
            if (query.GetLimit() > 0 && query.GetOffset() > 0)
            {
                range = "> " + query.GetOffset() + " and row_number <= " + (query.GetLimit() + query.GetOffset());
            }
            else if (query.GetOffset() > 0)
            {
                range = "> " + query.GetOffset();
            }
            else
            {
                range = "<= " + query.GetLimit();
            }
            return string.Format("SELECT * FROM ( SELECT sql.*, rownum row_number FROM ({0}) sql ) WHERE row_number {1}", builder.Build(parser.GetStatement()), range);
        }

        /// <summary>
        /// Merges the source into the target on the key columns: matched rows get the other
        /// columns, the rest are inserted.
        /// </summary>
        public override string BuildIndexSql(string target, string source, ExpressionList<string> columns, int[] keyIndexes)
        {
            TextBuilder condition = new TextBuilder();
            TextBuilder updates = new TextBuilder();
            TextBuilder names = new TextBuilder();
            TextBuilder values = new TextBuilder();
            for (int i = 0; i < columns.GetCount(); i++)
            {
                string column = FormatValue(columns.GetAt(i));
                if (names.W() > 0)
                {
                    names.TO(",");
                }
                names.TO(column);
                if (Array.IndexOf(keyIndexes, i) >= 0)
                {
                    if (condition.W() > 0)
                    {
                        condition.TO(" AND ");
                    }
                    condition.TO("A.").TO(column).TO("=B.").TO(column);
                }
                else
                {
                    if (updates.W() > 0)
                    {
                        updates.TO(",");
                    }
                    updates.TO("A.").TO(column).TO("=B.").TO(column);
                }
                if (values.W() > 0)
                {
                    values.TO(",");
                }
                values.TO("B.").TO(column);
            }
            return "MERGE INTO " + target + " A USING " + source + " B ON (" + condition + ")"
                + (updates.W() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updates : "")
                + " WHEN NOT MATCHED THEN INSERT (" + names + ") VALUES (" + values + ")";
        }

        /// <summary>
        /// The least server version MERGE needs.
        /// </summary>
        public override string GetSchemaName()
        {
            return "9.0.0";
        }

        /// <summary>
        /// Oracle keeps names in upper case: a name is quoted upper-cased.
        /// </summary>
        public override string FormatValue(string name)
        {
            if (!Utilities.IsNullOrEmpty(name))
            {
                name = name.ToUpperInvariant();
            }
            return string.Format(this.GetQuoteFormat(), name);
        }
    }
}
