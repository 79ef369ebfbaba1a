using System;
using System.Data;
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// The cache's SQL Server dialect (System.Data.SqlClient): names in brackets, long strings as
    /// nvarchar(max), paging by ROW_NUMBER, RENAME through sp_rename, merges by MERGE.
    /// </summary>
    internal sealed class SqlServerDialect2 : ProviderBase
    {
        private static Dialect SharedDialect = new Asn1Codec.SqlServerDialect();

        public static DateTime MaxDateTime = new DateTime(9999, 12, 31, 23, 59, 59, 0);

        public static DateTime MinDateTime = new DateTime(1753, 1, 1, 0, 0, 0, 0);

        public override string GetDefaultConnectionString()
        {
            return "System.Data.SqlClient";
        }

        public override Dialect GetDialect()
        {
            return SharedDialect;
        }

        public override string GetDefaultDateType()
        {
            return "date";
        }

        public override string GetDateTypeName()
        {
            return "datetime";
        }

        public override string GetTimeTypeName()
        {
            return "time";
        }

        public override string GetDoubleTypeName()
        {
            return "float";
        }

        protected internal override int GetMaxLength()
        {
            return 38;
        }

        public override string GetBigIntTypeName()
        {
            return "bigint";
        }

        public override string GetIntegerTypeName()
        {
            return "int";
        }

        public override string GetSmallIntTypeName()
        {
            return "tinyint";
        }

        public override string GetBitTypeName()
        {
            return "bit";
        }

        public override string GetVarcharTypeName()
        {
            return "nvarchar(max)";
        }

        /// <summary>
        /// Strings over 4000 characters become nvarchar(max) unless the length is to be kept.
        /// </summary>
        public override string GetStringTypeName(bool isLong, int length)
        {
            return !isLong && length > 4000 ? "nvarchar(max)" : "nvarchar(" + length + ")";
        }

        public override string GetAutoIncrementClause()
        {
            return " INT IDENTITY(1,1) Primary Key ";
        }

        public override string GetQuoteFormat()
        {
            return "[{0}]";
        }

        public override bool SupportsLimit()
        {
            return false;
        }

        public override bool SupportsTop()
        {
            return true;
        }

        public override bool SupportsOffset()
        {
            return false;
        }

        protected internal override ProviderBase CloneProvider()
        {
            return new SqlServerDialect2();
        }

        /// <summary>
        /// Booleans are bound as Int32, which ConvertParameterValue turns into 1 or 0.
        /// </summary>
        public override DbType MapDbType(DbType type)
        {
            return type == DbType.Boolean ? DbType.Int32 : type;
        }

        /// <summary>
        /// A date outside the datetime range is sent as null where the cache is enabled, and is an
        /// error otherwise.
        /// </summary>
        public override object ConvertParameterValue(object value, DbType type)
        {
            switch (type)
            {
                case DbType.Date:
                case DbType.DateTime:
                case DbType.DateTimeOffset:
                    if (value is DateTime && ((DateTime)value > MaxDateTime || (DateTime)value < MinDateTime))
                    {
                        if (IsCacheEnabled())
                        {
                            return null;
                        }
                        throw ErrorFactory.W("SqlException", "Value [{0}] does not fall within the expected range,", new object[] { value.ToString() });
                    }
                    break;
                case DbType.Boolean:
                    if (value is bool)
                    {
                        value = (bool)value ? 1 : 0;
                    }
                    break;
            }
            return value;
        }

        public override string BuildRenameTableSql(string oldName, string newName)
        {
            TextBuilder sql = new TextBuilder();
            sql.TO("sp_rename ").TO(oldName).TO(",").TO(newName);
            return sql.ToString();
        }

        /// <summary>
        /// A SELECT is normalized and its search and charindex calls rewritten (by the SQL Server
        /// provider's rewriter, whose boolean binding this dialect shares) before it is built.
        /// </summary>
        public override string BuildStatement(SqlParser parser)
        {
            if (parser.GetStatement() is SqlSelectStatement)
            {
                NormalizationOptionBuilder options = new NormalizationOptionBuilder();
                options.Config(NormalizationOptions.PredictTrue, true);
                parser.Normalize(options.Build());
                new Asn1Codec.SqlServerDialect2.PredicateRewriter(new Asn1Codec.SqlServerDialect2()).Modify(parser);
            }
            return Asn1Codec.SqlServerDialect2.BuildPagedQuery(parser, GetRebuildOptions(), this.GetDialect());
        }

        /// <summary>
        /// Merges the source into the target on the key columns: matched rows get the other
        /// columns (no WHEN MATCHED part where every column is a key), the rest are inserted.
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
                bool isKey = Array.IndexOf(keyIndexes, i) >= 0;
                if (isKey)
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
            return "MERGE " + target + " AS A USING " + source + " AS B ON (" + condition + ")"
                + (updates.W() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updates : "")
                + " WHEN NOT MATCHED THEN INSERT (" + names + ") VALUES (" + values + ");";
        }

        /// <summary>
        /// The least server version MERGE needs.
        /// </summary>
        public override string GetSchemaName()
        {
            return "10.0.0";
        }

        /// <summary>
        /// A closing bracket inside a name is doubled: a]b becomes [a]]b].
        /// </summary>
        public override string FormatValue(string name)
        {
            if (!Utilities.IsNullOrEmpty(name) && name.IndexOf(']') != -1)
            {
                name = Utilities.ReplaceIfNotEmpty(name, "]", "]]");
            }
            return string.Format(this.GetQuoteFormat(), name);
        }
    }
}
