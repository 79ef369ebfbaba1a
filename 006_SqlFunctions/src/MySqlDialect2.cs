using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// The cache's MySQL dialect (MySqlConnector, MySql.Data): names between backticks, long
    /// strings as longtext, RENAME through ALTER TABLE, merges as INSERT ... ON DUPLICATE KEY
    /// UPDATE. MySqlDialect and MariaDbDialect build on it.
    /// </summary>
    internal class MySqlDialect2 : ProviderBase
    {
        private static Dialect SharedDialect = new Asn1Codec.MySqlDialectDefault();

        public override string GetDefaultConnectionString()
        {
            return "MySql.Data.MySqlClient";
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
            return "double";
        }

        /// <summary>
        /// The largest decimal precision MySQL takes.
        /// </summary>
        protected internal override int GetMaxLength()
        {
            return 65;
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
            return "longtext";
        }

        /// <summary>
        /// Strings over 255 characters become longtext unless the length is to be kept: 300 gives
        /// longtext, 50 gives varchar(50).
        /// </summary>
        public override string GetStringTypeName(bool isLong, int length)
        {
            return !isLong && length > 255 ? "longtext" : "varchar(" + length + ")";
        }

        public override string GetAutoIncrementClause()
        {
            return " INTEGER PRIMARY KEY AUTO_INCREMENT ";
        }

        public override string GetQuoteFormat()
        {
            return "`{0}`";
        }

        public override string BuildRenameTableSql(string oldName, string newName)
        {
            TextBuilder sql = new TextBuilder();
            sql.TO("ALTER TABLE ").TO(oldName).TO(" RENAME ").TO(newName);
            return sql.ToString();
        }

        protected internal override ProviderBase CloneProvider()
        {
            return new MySqlDialect2();
        }

        public override string BuildStatement(SqlParser parser)
        {
            SqlBuilder builder = SqlBuilder.CreateBuilder(this.GetDialect());
            builder.SetBuildOptions(this.GetRebuildOptions());
            return builder.Build(parser.GetStatement());
        }

        public override bool SupportsLimit()
        {
            return true;
        }

        public override bool SupportsTop()
        {
            return false;
        }

        public override bool SupportsOffset()
        {
            return true;
        }

        /// <summary>
        /// Copies the source into the target, setting every column, key columns included, from
        /// the source row B where a key is already there. The source's columns must line up with
        /// the target's, as SELECT * copies them in order.
        /// </summary>
        public override string BuildIndexSql(string target, string source, ExpressionList<string> columns, int[] keyIndexes)
        {
            TextBuilder updateList = new TextBuilder();
            for (int i = 0; i < columns.GetCount(); i++)
            {
                string column = columns.GetAt(i);
                if (updateList.W() > 0)
                {
                    updateList.TO(",");
                }
                updateList.TO(FormatValue(column)).TO("=").TO("B.").TO(FormatValue(column));
            }
            return "INSERT INTO " + target + " SELECT * FROM " + source + " AS B ON DUPLICATE KEY UPDATE " + updateList.ToString();
        }

        /// <summary>
        /// The least server version the merge (INSERT ... SELECT ... ON DUPLICATE KEY UPDATE) needs.
        /// </summary>
        public override string GetSchemaName()
        {
            return "4.1.0";
        }

        /// <summary>
        /// A backtick inside a name is doubled: a`b becomes `a``b`.
        /// </summary>
        public override string FormatValue(string name)
        {
            if (!Utilities.IsNullOrEmpty(name) && name.IndexOf('`') != -1)
            {
                name = Utilities.ReplaceIfNotEmpty(name, "`", "``");
            }
            return string.Format(this.GetQuoteFormat(), name);
        }
    }
}
