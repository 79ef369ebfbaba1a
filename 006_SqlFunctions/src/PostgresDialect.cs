/*
 * Maps the SQL layer onto PostgreSQL with lowercase type names, double-quoted identifiers that
 * have embedded quotes doubled, @-prefixed parameters, a SERIAL key clause and boolean coercion of
 * parameters. BuildStatement renders the parsed statement with a shared static dialect and appends
 * LIMIT and OFFSET text itself when the select asks for them, while every Supports method reports
 * false. BuildIndexSql produces an insert-or-update statement keyed on chosen columns. The class
 * is not sealed; NpgsqlDialect derives from it.
 */
using EvdeFen;
using EvdeFen.Sql;
using System;
using System.Data;

namespace SqlFunctions
{
    internal class PostgresDialect : ProviderBase 
    {
        /// <summary>
        /// Every instance, including each clone made by CloneProvider, starts with its provider
        /// name set through SetProviderName.
        /// </summary>
        public PostgresDialect()
        {
            SetProviderName("");
        }


        public override string GetDefaultConnectionString()
        {
            return "Npgsql";
        }

        /// <summary>
        /// Static, so all instances and subclasses share one rendering dialect object.
        /// </summary>
        private static Dialect SharedDialect = new PostgreSqlDialect();
        public override Dialect GetDialect()
        {
            return SharedDialect;
        }

        public override string GetParameterFormat()
        {
            return "@{0}";
        }

        public override string GetDefaultDateType()
        {
            return "date";
        }

        public override string GetDateTypeName()
        {
            return "timestamp";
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
            return 31;
        }

        public override string GetBigIntTypeName()
        {
            return "bigint";
        }

        public override string GetIntegerTypeName()
        {
            return "integer";
        }

        public override string GetSmallIntTypeName()
        {
            return "smallint";
        }

        public override string GetBitTypeName()
        {
            return "boolean";
        }

        public override string GetVarcharTypeName()
        {
            return "text";
        }

        public override string GetStringTypeName(bool isLong, int length)
        {
            return "varchar(" + length + ")";
        }

        /// <summary>
        /// The leading space is part of the returned clause, and the clause carries the primary key
        /// itself.
        /// </summary>
        public override string GetAutoIncrementClause()
        {
            return " SERIAL Primary Key";
        }

        public override string GetQuoteFormat()
        {
            return "\"{0}\"";
        }

        /// <summary>
        /// Both names are inserted as given without quoting; the rebuild options are fetched but
        /// not used. For example, a and b give ALTER TABLE a RENAME TO b.
        /// </summary>
        public override string BuildRenameTableSql(string oldName, string newName)
        {
            TextBuilder sql = new TextBuilder();
            RebuildOptions options = GetRebuildOptions();
            sql.TO("ALTER TABLE ").TO(oldName).TO(" RENAME TO ").TO(newName);
            return sql.ToString();
        }

        protected internal override ProviderBase CloneProvider()
        {
            return new PostgresDialect();
        }

        /// <summary>
        /// A null value stays null before any type check. For Boolean, a value that is not a bool
        /// becomes true only when it equals a boxed int 1, so 1 gives true while 1L, "1" or 2 give
        /// false. A bool, and every other type, goes to the base conversion.
        /// </summary>
        public override object ConvertParameterValue(object value, DbType type)
        {
            if (value == null) {
                return null;
            }
            if (type == DbType.Boolean && !(value is bool))
            {
                return value.Equals(1);
            }
            return base.ConvertParameterValue(value, type);
        }

        public override string BuildStatement(SqlParser parser)
        {
            SqlQueryStatement select = parser.GetSelect();
            RebuildOptions options = this.GetRebuildOptions();
            SqlBuilder builder = SqlBuilder.CreateBuilder(this.GetDialect());
            builder.SetBuildOptions(options);
            // Only a positive limit or offset adds clauses, and zero or negative values add
            // nothing. For limit 10 and offset 20 the text ends with " LIMIT 10  OFFSET 20 ", with
            // the double space coming from the trailing space after each clause.
            if (select != null && ((select.GetLimit() > 0) || (select.GetOffset() > 0)))
            {
                TextBuilder buffer = new TextBuilder();
                buffer.TO(builder.Build(parser.GetStatement()));
                if (select.GetLimit() > 0)
                {
                    buffer.TO(" LIMIT ").TO(select.GetLimit()).TO(" ");
                }
                if (select.GetOffset() > 0)
                {
                    buffer.TO(" OFFSET ").TO(select.GetOffset()).TO(" ");
                }
                return buffer.ToString();
            }
            else
            {
                return builder.Build(parser.GetStatement());
            }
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

        /// <summary>
        /// Builds an upsert that inserts every row of source into target. On a conflict over the
        /// key columns, every column, keys included, is set to its excluded value. keyIndexes are
        /// positions in columns: for columns a,b and keyIndexes {0} the result is INSERT INTO t
        /// SELECT * FROM s ON CONFLICT ("a") DO UPDATE SET "a"=excluded."a","b"=excluded."b".
        /// target and source are used unquoted.
        /// </summary>
        public override string BuildIndexSql(string target, string source, ExpressionList<string> columns, int[] keyIndexes)
        {
            TextBuilder keyList = new TextBuilder();

            TextBuilder updateList = new TextBuilder();

            int i = 0;
            while (i < keyIndexes.Length)
            {
                if (keyList.W() > 0)
                {
                    keyList.TO(",");
                }
                keyList.TO(FormatValue(columns.GetAt(keyIndexes[i])));
                i++;
            }

            // The update list covers all columns, not only the ones that are not keys.
            for (int j = 0; j < columns.GetCount(); j++)
            {
                String column = columns.GetAt(j);
                if (updateList.W() > 0)
                {
                    updateList.TO(",");
                }
                updateList.TO(FormatValue(column)).TO("=").TO("excluded.").TO(FormatValue(column));
            }

            return "INSERT INTO " + target + " SELECT * FROM " + source + " ON CONFLICT (" + keyList + ") DO UPDATE SET " + updateList.ToString();
        }

        public override string GetSchemaName()
        {
            return "9.5.0";
        }

        /// <summary>
        /// A name containing a double quote first goes through ReplaceIfNotEmpty to double that
        /// quote before it is wrapped. Null, empty and quote-free names go straight to the quote
        /// format, so col becomes "col".
        /// </summary>
        public override string FormatValue(string name)
        {
            if (!Utilities.IsNullOrEmpty(name) && name.IndexOf('"') != -1) {
                name = Utilities.ReplaceIfNotEmpty(name, "\"", "\"\"");
            }
            return string.Format(this.GetQuoteFormat(), name);
        }

    }
}
