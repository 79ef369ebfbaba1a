/*
 * Supplies Oracle settings to the ConnectionProvider base: type-name strings, :name parameters,
 * booleans stored as 1 or 0, and no identity, batching, describe or lock support. BuildStatement
 * wraps queries in a ROWNUM sub query to apply limit and offset. BuildIndexStatement writes a
 * MERGE that updates matching rows and inserts the rest. The provider name is set once through the
 * constructor, and GetDialect hands out the shared static DefaultDialect.
 */
namespace Asn1Codec {
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Security.Principal;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using Microsoft.Win32;

    using EvdeFen;
    using EvdeFen.Sql;

    // Oracle
    internal class OracleSqlDialect : ConnectionProvider {  

        // provider types
        public const string ManagedProviderName = "Oracle.DataAccess.Client";
        public const string LegacyProviderName = "System.Data.OracleClient";
        // provider type name
        private string providerName;

        /// <summary>
        /// Stores the provider type that GetProviderName returns later; the parameterless
        /// constructor passes Oracle.DataAccess.Client.
        /// </summary>
        public OracleSqlDialect(string providerType) : base() {
            // set type
            providerName = providerType;
        }
        public OracleSqlDialect() : this("Oracle.DataAccess.Client") {
        }

        /**
         * FOR OVERRIDE
         **/
        public override Dialect GetDialect() {
            return DefaultDialect;
        }

        public override string GetConnectionPrefix() {
            return "DATE";
        }
        public override string GetDefaultCollation() {
            return "TIMESTAMP";
        }
        public override string GetIdentifierQuote() {
            return "TIMESTAMP";
        }
        public override string GetSchemaName() {
            return "Number";
        }

        protected internal override int GetMaxDecimalPrecision() {
            return 31;
        }

        public override string GetCatalogName() {
            return "Number";
        }
        public override string GetCatalogPrefix() {
            return "Number";
        }
        public override string GetConnectionTypeName() {
            return "Number";
        }
        public override string GetProviderClassName() {
            return "Number";
        }
        public override string GetSchemaQuery() {
            return "CLOB";
        }
        /// <summary>
        /// A non-blob size over 4000 gives CLOB, and anything else gives a character-length
        /// VARCHAR2, e.g. (false, 100) gives VARCHAR2(100 CHAR).
        /// </summary>
        public override string FormatParameter(bool blob, int size) {
            return !blob && size > 4000 ? "CLOB" : "VARCHAR2(" + size + " CHAR)";
        }
        /// <summary>
        /// Parameters are written as a colon before the name, e.g. :id.
        /// </summary>
        public override string GetParameterFormat() {
            return ":{0}";
        }
        public override bool SupportsMultiStatements() {
            return true;
        }
        public override bool SupportsBatching() {
            return false;
        }
        public override bool SupportsIdentity() {
            return false;
        }
        public override bool SupportsDescribe() {
            return false;
        }
        /// <summary>
        /// Booleans become 1 or 0 here, matching the Int32 that MapDbType gives for Boolean; other
        /// values go to the base conversion.
        /// </summary>
        public override Object ConvertParameterValue(Object value, DbType type) {
            if (value is bool) {
                return ( ((bool)value) ? 1 : 0 );
            }
            return base.ConvertParameterValue(value, type);
        }
        public override DbType MapDbType(DbType type) {
            return type == DbType.Boolean ? DbType.Int32 : type;
        }
        /// <summary>
        /// Returns an OracleSqlDialect built with the parameterless constructor, so the provider
        /// type is the default one.
        /// </summary>
        protected internal override ConnectionProvider Resolve() {
            return (ConnectionProvider)new OracleSqlDialect();
        }
        public override string BuildStatement(SqlParser parser) {
            return BuildRowLimitedSelect(parser, GetRebuildOptions(), this.GetDialect());
        }
        /// <summary>
        /// Uses the same ALTER TABLE ... RENAME TO text as SQLite, with both names unquoted.
        /// </summary>
        public override string BuildQualifiedName(string table, string newTable) {
            return SqliteDialect.RenameTableSql(table, newTable);
        }
        public override bool SupportsLocks() {
            return false;
        }

        /**
         * Applies limit and offset through the ROWNUM pseudocolumn of a sub query.
         */
         internal static string BuildRowLimitedSelect(SqlParser parser, RebuildOptions options, Dialect dialect) {
            // Only a SqlQueryStatement gets the wrapper. Any other statement, and a query with
            // neither limit nor offset above zero, is built as is.
            SqlStatement q = parser.GetSelect();

            SqlBuilder builder = SqlBuilder.CreateBuilder(dialect);
            builder.SetBuildOptions(options);

            // append limit and offset conditions on row_number
            if (q is SqlQueryStatement) {
                // The inner query is numbered by ROWNUM from 1 and the outer query filters on that
                // number, so the result also carries a row_number column.
                String sql = "SELECT * FROM ( SELECT sql.*, rownum row_number FROM ({0}) sql ) WHERE row_number {1}";

                // Limit 10 with offset 20 yields row_number > 20 and row_number <= 30, which is
                // rows 21 to 30.
                if (((SqlQueryStatement)q).GetLimit() > 0 && ((SqlQueryStatement)q).GetOffset() > 0) {
                    String limit    = "> " + ((SqlQueryStatement)q).GetOffset() + " and row_number <= " + (((SqlQueryStatement)q).GetLimit() + ((SqlQueryStatement)q).GetOffset());
                    sql = String.Format(sql, builder.Build(parser.GetStatement()), limit);
                } else if (((SqlQueryStatement)q).GetLimit() <= 0 && ((SqlQueryStatement)q).GetOffset() <= 0) {
                    return builder.Build(parser.GetStatement());
                } else {
                    // Here only one of the two is above zero: offset 20 alone gives row_number >
                    // 20, and limit 10 alone gives row_number <= 10.
                    if (((SqlQueryStatement)q).GetOffset() > 0) {
                        String offset = "> " + ((SqlQueryStatement)q).GetOffset();
                        sql = String.Format(sql, builder.Build(parser.GetStatement()), offset);
                    } else if (((SqlQueryStatement)q).GetLimit() > 0) {
                        String limit  = "<= " + ((SqlQueryStatement)q).GetLimit();
                        sql = String.Format(sql, builder.Build(parser.GetStatement()), limit);
                    }
                }

                return sql;
            }

            return builder.Build(parser.GetStatement());

        }

        public override string GetProviderName() {
            return providerName;
        }
        /// <summary>
        /// keys holds positions in columns, not names. Each key column joins A to B in the ON
        /// clause with AND, each other column goes to UPDATE SET, and every column is inserted from
        /// B.
        /// </summary>
        public override String BuildIndexStatement(string tableName, string joinTableName, TypedList<string> columns, int[] keys) {
            TextBuilder cond = new TextBuilder();
            TextBuilder set = new TextBuilder();
            TextBuilder cols = new TextBuilder();
            TextBuilder vals = new TextBuilder();

            for (int i = 0; i < columns.GetCount(); i++) {
                string   column = columns.Get(i);
                if (cols.Length > 0)
                    cols.Append(",");
                cols.Append(GetQuotedName(column));
                
                bool isKey = false;
                // The break stops at the first matching key, so a position listed twice adds one
                // condition.
                for (int k = 0; k < keys.Length; k ++) {
                    if (keys[k] == i) {
                        isKey = true;
                        if (cond.Length > 0) 
                            cond.Append(" AND ");
                        cond.Append("A.").Append(GetQuotedName(column)).Append("=B.").Append(GetQuotedName(column));
                        break;
                    }
                }

                if (! isKey) {
                    if (set.Length > 0)
                        set.Append(",");
                    set.Append("A.").Append(GetQuotedName(column)).Append("=B.").Append(GetQuotedName(column));
                }

                if (vals.Length > 0) 
                    vals.Append(",");
                vals.Append("B.").Append(GetQuotedName(column));
            }

            // Table names go in unquoted. With columns (id, name) and keys {0}, the text reads
            // MERGE INTO t A USING s B ON (A.id=B.id) WHEN MATCHED THEN UPDATE SET A.name=B.name
            // WHEN NOT MATCHED THEN INSERT (id,name) VALUES (B.id,B.name), with column names
            // quoted by GetQuotedName. When every column is a key, the UPDATE clause is left out.
            return  "MERGE INTO " + tableName + " A USING " + joinTableName + " B ON (" + cond + ")" + 
                    (set.Length > 0 ? " WHEN MATCHED THEN UPDATE SET " + set : "") +
                    " WHEN NOT MATCHED THEN INSERT (" + cols + ") VALUES (" + vals + ")";
        }

        public override string GetIdentityQuery() {
            return "9.0.0";
        }
        /// <summary>
        /// When StringUtil.aR(name) is false the name first goes through StringUtil.RJ; the result
        /// is then put into GetQuoteFormat.
        /// </summary>
        public override string QuoteValue(string name) {
            if (! StringUtil.aR(name))
                name = StringUtil.RJ(name);
            return String.Format(GetQuoteFormat(), name);
        }
        public override string GetAutoIncrementClause() {
            return " INTEGER Primary Key";
        }

        public static Dialect DefaultDialect = new GenericSqlDialect();

    }
}
