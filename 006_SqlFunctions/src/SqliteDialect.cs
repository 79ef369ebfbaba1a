/*
 * Adapts the SQL layer to SQLite. BuildStatement goes through BuildSqlText, which rewrites the
 * parsed statement before rendering: DATEPART select columns become strftime calls, a single
 * auto-increment key in CREATE TABLE becomes an inline PRIMARY KEY AUTOINCREMENT clause, and
 * constant values are passed through the nested BooleanValueRewriter. Boolean is mapped to Int32
 * by MapDbType, and bool parameters become 1 or 0. Identifiers are bracket-quoted unless they
 * contain brackets. The class is not sealed; the ADO.NET and configured variants derive from it
 * and change the provider name.
 */
using EvdeFen;
using EvdeFen.Sql;
using System;
using System.Data;

namespace SqlFunctions
{
    internal class SqliteDialect : ProviderBase
    {
        public SqliteDialect()
        {
        }

        public override String GetDefaultConnectionString()
        {
            return "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
        }

        /// <summary>
        /// Static, so every SQLite dialect instance and subclass renders through this one dialect
        /// object.
        /// </summary>
        private static Dialect SharedDialect = new Asn1Codec.SqliteDialectPlain();
        public override Dialect GetDialect()
        {
            return SharedDialect;
        }

        /// <summary>
        /// Boolean is reported as Int32 and every other type is returned unchanged;
        /// BooleanValueRewriter calls this to decide which constants it replaces.
        /// </summary>
        public override DbType MapDbType(DbType type)
        {
            if (type == DbType.Boolean)
            {
                return DbType.Int32;
            }
            return type;
        }

        /// <summary>
        /// Null stays null. The Time check comes first, so a Time value becomes its ToString text
        /// and skips the base conversion. A bool tagged Boolean becomes 1 or 0 (true gives 1) and
        /// then goes to the base conversion, as does everything else.
        /// </summary>
        public override object ConvertParameterValue(object value, DbType type)
        {
            if (value == null)
            {
                return null;
            }
            if (type == DbType.Time)
            {
                return value.ToString();
            }
            if (type == DbType.Boolean && value is bool)
            {
                value = (Boolean)value ? 1 : 0;
            }
            return base.ConvertParameterValue(value, type);
        }

        public override string GetTimeTypeName()
        {
            return "datetime";
        }

        public override string GetDefaultDateType()
        {
            return "date";
        }

        public override string GetDateTypeName()
        {
            return "datetime";
        }

        public override string GetDoubleTypeName()
        {
            return "double";
        }

        public override bool SupportsIdentity()
        {
            return false;
        }

        /// <summary>
        /// Precision and scale are ignored, so every decimal renders as plain decimal.
        /// </summary>
        public override string GetDecimalTypeName(int precision, int scale)
        {
            return "decimal";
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
            return "tinyint";
        }

        public override string GetBitTypeName()
        {
            return "tinyint";
        }

        public override string GetVarcharTypeName()
        {
            return "TEXT";
        }

        /// <summary>
        /// isLong is ignored; a length of 50 yields nvarchar(50).
        /// </summary>
        public override string GetStringTypeName(bool isLong, int length)
        {
            return "nvarchar(" + length + ")";
        }

        public override string GetQuoteFormat()
        {
            return "[{0}]";
        }

        /// <summary>
        /// Returns a plain SqliteDialect; SqliteAdoNetDialect overrides this to keep its own type.
        /// </summary>
        protected internal override ProviderBase CloneProvider()
        {
            return new SqliteDialect();
        }

        /// <summary>
        /// The steps run in a fixed order. The builder is configured and given the statement, and a
        /// rewritten copy of the select columns is collected. The CREATE TABLE auto-increment rules
        /// are then checked and applied to the column definitions in place, and the boolean
        /// rewriter modifies the parser. Last, the statement is set on the builder again, so Build
        /// uses the tree as it stands after Modify.
        /// </summary>
        protected internal String BuildSqlText(SqlParser parser)
        {
            SqlBuilder builder = SqlBuilder.CreateBuilder(this.GetDialect());
            builder.SetBuildOptions(GetRebuildOptions());
            builder.SetStatement(parser.GetStatement());
            SqlCollection<SqlColumn> columns = null;
            // The select's own column list is not changed; rewritten columns go into a new
            // collection that is handed to the builder only at the end.
            if (parser.GetSelect() != null)
            {
                columns = new SqlCollection<SqlColumn>();
                foreach (SqlColumn column in parser.GetSelect().GetColumns())
                {
                    if (column is SqlFormulaColumn)
                    {
                        columns.Add(this.RewriteFormulaColumn((SqlFormulaColumn)column));
                    }
                    else
                    {
                        columns.Add(column);
                    }
                }
            }
            if (parser.GetCreateTable() != null)
            {
                SqlColumnDefinition autoIncrementColumn = null;
                Int32 keyCount = 0;
                // Each auto-increment column, meaning one whose AutoIncrement text is not empty,
                // must be a key, must be the first such column, and its type must pass the
                // StringUtil.n check against INTEGER. These failures throw codes 406, 407 and 408
                // in that order. Keys are counted for every column, the auto-increment one
                // included.
                foreach (SqlColumnDefinition columnDefinition in parser.GetCreateTable().GetColumnDefinitions())
                {
                    if ((columnDefinition.AutoIncrement != null) && (columnDefinition.AutoIncrement.Length > 0))
                    {
                        if (!columnDefinition.IsKey)
                        {
                            throw ErrorMessages7.CreateException(406);
                        }
                        if (autoIncrementColumn != null)
                        {
                            throw ErrorMessages7.CreateException(407);
                        }
                        String dataType = columnDefinition.DataType;
                        if (!StringUtil.n(dataType, "INTEGER"))
                        {
                            throw ErrorMessages7.CreateException(408);
                        }
                        autoIncrementColumn = columnDefinition;
                    }
                    if (columnDefinition.IsKey)
                    {
                        keyCount++;
                    }
                }
                // Because keyCount includes the auto-increment column, any second key throws code
                // 409. For example, id as an INTEGER auto-increment key plus code as a key gives
                // keyCount 2 and throws. Otherwise IsKey is cleared and the clause is set, so the
                // key is expressed only through the AutoIncrement text on that definition.
                if (autoIncrementColumn != null)
                {
                    if (keyCount > 1)
                    {
                        throw ErrorMessages7.CreateException(409);
                    }
                    autoIncrementColumn.IsKey = false;
                    autoIncrementColumn.AutoIncrement = "PRIMARY KEY AUTOINCREMENT";
                }
            }
            // The rewriter receives this dialect so that its MapDbType and ConvertParameterValue
            // decide which values are replaced.
            BooleanValueRewriter rewriter = new BooleanValueRewriter(this);
            rewriter.Modify(parser);
            builder.SetStatement(parser.GetStatement());
            if (columns != null)
            {
                builder.SetColumns(columns);
            }
            return builder.Build();
        }

        public override string BuildStatement(SqlParser parser)
        {
            return BuildSqlText(parser);
        }

        /// <summary>
        /// Only columns named DATEPART, in any letter case, are converted; every other formula
        /// column is returned as the same object.
        /// </summary>
        private SqlFormulaColumn RewriteFormulaColumn(SqlFormulaColumn sFormulaColumn)
        {
            if (sFormulaColumn.GetColumnName().ToUpper().Equals("DATEPART"))
            {
                return this.ConvertDatePart(sFormulaColumn);
            }
            return sFormulaColumn;
        }

        /// <summary>
        /// Expects exactly two parameters, a part name and a date expression; any other count, or
        /// an unrecognised part, returns the column unchanged. The part name is lowercased and
        /// matched against the listed aliases to choose a strftime format, so DATEPART(yy, d) AS y
        /// becomes strftime with the string %Y and d, keeping alias y. Note that m means month
        /// while mi and n mean minute.
        /// </summary>
        private SqlFormulaColumn ConvertDatePart(SqlFormulaColumn sFormulaColumn)
        {
            if (sFormulaColumn.GetParameters().Size() != 2)
            {
                return sFormulaColumn;
            }
            String str = sFormulaColumn.GetParameters().Get(0).ToString().ToLower();
            SqlExpression sExpression = sFormulaColumn.GetParameters().Get(1);
            String str2 = "";
            if (str.Equals("year") || (str.Equals("yy") || str.Equals("yyyy")))
            {
                str2 = "%Y";
            }
            else if (str.Equals("month") || (str.Equals("mm") || str.Equals("m")))
            {
                str2 = "%m";
            }
            else if (str.Equals("day") || (str.Equals("dd") || str.Equals("d")))
            {
                str2 = "%d";
            }
            else if (str.Equals("hour") || str.Equals("hh"))
            {
                str2 = "%H";
            }
            else if (str.Equals("minute") || (str.Equals("mi") || str.Equals("n")))
            {
                str2 = "%M";
            }
            else if (str.Equals("second") || (str.Equals("ss") || str.Equals("s")))
            {
                str2 = "%S";
            }
            else if (str.Equals("week") || (str.Equals("wk") || str.Equals("ww")))
            {
                str2 = "%W";
            }
            else if (str.Equals("weekday") || str.Equals("dw"))
            {
                str2 = "%w";
            }
            // The format is still empty only when none of the aliases matched.
            if (str2.Equals(""))
            {
                return sFormulaColumn;
            }
            SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
            parameters.Add(new SqlValueExpression(SqlValueType.STRING, str2));
            parameters.Add(sExpression);
            return new SqlFormulaColumn("strftime", sFormulaColumn.GetAlias(), parameters);
        }

        /// <summary>
        /// Limit and offset are reported as supported for this provider, while top is not.
        /// </summary>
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

        public override bool SupportsDefaults()
        {
            return false;
        }

        public override bool SupportsCatalogs()
        {
            return true;
        }

        /// <summary>
        /// Delegates to the static form, which inserts both names unquoted: a and b give ALTER
        /// TABLE a RENAME TO b.
        /// </summary>
        public override string BuildRenameTableSql(string oldName, string newName)
        {
            return BuildRenameTableSql2(oldName, newName);
        }

        internal static String BuildRenameTableSql2(string oldName, string newName)
        {
            TextBuilder buffer = new TextBuilder();
            buffer.TO("ALTER TABLE ");
            buffer.TO(oldName);
            buffer.TO(" RENAME TO ");
            buffer.TO(newName);
            return buffer.ToString();
        }

        /// <summary>
        /// A name containing [ or ] is wrapped in double quotes instead of brackets, after
        /// ReplaceIfNotEmpty doubles any embedded double quote, so a]b becomes "a]b". Every other
        /// name, null and empty included, goes through the bracket format, so col becomes [col].
        /// </summary>
        public override string FormatValue(string name)
        {
            String str;
            if (!Utilities.IsNullOrEmpty(name) && ((name.IndexOf('[') != -1) || (name.IndexOf(']') != -1)))
            {
                name = Utilities.ReplaceIfNotEmpty(name, "\"", "\"\"");
                str = "\"" + name + "\"";
            }
            else
            {
                str = string.Format(this.GetQuoteFormat(), name);
            }
            return str;
        }


        /// <summary>
        /// A visitor that BuildSqlText runs over the parsed statement; it replaces some constant
        /// value expressions and hands every other node to the base visit.
        /// </summary>
        internal sealed class BooleanValueRewriter : SqlModifier
        {
            /// <summary>
            /// The dialect whose MapDbType and ConvertParameterValue decide each replacement.
            /// </summary>
            private SqliteDialect owner;

            public BooleanValueRewriter(SqliteDialect dialect)
            {
                this.owner = dialect;
            }

            /// <summary>
            /// Only evaluatable values that are not parameters are considered. A value is replaced
            /// only when its type, mapped through the owner's MapDbType, equals the type for code
            /// 11 while its own type code is 3. The replacement holds the value read by
            /// GetValueAsBool, passed through the owner's ConvertParameterValue and tagged with the
            /// mapped type; anything else falls through to the base visit.
            /// </summary>
            protected override SqlExpression Visit(SqlExpression sqlExpression)
            {
                if (sqlExpression is SqlValueExpression)
                {
                    SqlValueExpression value = (SqlValueExpression)sqlExpression;
                    if (value.IsEvaluatable() && !value.IsParameter())
                    {
                        object obj = null;
                        SqlValue val = value.Evaluate();
                        DbType type = owner.MapDbType(SchemaHelper.ToDbTypeFromCode(val.GetDataType()));
                        if (type == SchemaHelper.ToDbTypeFromCode(11) && val.GetDataType() == 3)
                        {
                            obj = val.GetValueAsBool(false);
                            return new SqlValueExpression(new SqlValue((int)type, owner.ConvertParameterValue(obj, SchemaHelper.ToDbTypeFromCode(val.GetDataType())), (string[])null));
                        }
                    }
                }
                return base.Visit(sqlExpression);
            }
        }
    }
}
