/*
 * Supplies SQLite settings to the ConnectionProvider base and rewrites parsed statements before
 * they are built. BuildStatement passes through BuildStatementSql, which turns DATEPART formula
 * columns into strftime calls and checks and rewrites autoincrement columns of a CREATE TABLE. It
 * also runs BoolValueModifier so boolean constants are converted the way ConvertParameterValue
 * converts boolean parameters. Names are quoted with [ ] unless they hold brackets, and
 * RenameTableSql is shared with OracleSqlDialect.
 */
namespace Asn1Codec {
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Security.Principal;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using Microsoft.Win32;

    using EvdeFen;
    using EvdeFen.Sql;


    // SQLite
    internal class SqliteDialect : ConnectionProvider {  

        // provider name
        public const string SqliteConnectionTypeName = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";

        public override string GetProviderName() {
            return SqliteDialect.SqliteConnectionTypeName;
        }

        internal string tableName          = null;

        /**
         * FOR OVERRIDE
         **/
        public override Dialect GetDialect() {
            // All instances share one static SqliteDialectPlain.
            return SqliteSqlDialect;
        }

        public override DbType MapDbType(DbType type) {
            return type == DbType.Boolean ? DbType.Int32 : type;
        }

        /// <summary>
        /// Null returns null first, and a Time value of any kind becomes its ToString text before
        /// the boolean rule is reached. A bool typed DbType.Boolean becomes 1 or 0, e.g. true gives
        /// 1, and the result then goes to the base conversion.
        /// </summary>
        public override object ConvertParameterValue(object value, DbType type) {
            if (value == null) {
                return null;
            } else if (type == DbType.Time) {
                return value.ToString();
            }

            if (type == DbType.Boolean) {
                if (value is bool) {
                    value = ( ((bool)value) ? 1 : 0 );
                }
            }

            return base.ConvertParameterValue(value, type);
        }

        public override string GetIdentifierQuote() {
            return "datetime";
        }
        public override string GetConnectionPrefix() {
            return "date";
        }
        public override string GetDefaultCollation() {
            return "datetime";
        }


        public override string GetSchemaName() {
            return "double";
        }
        public override bool SupportsSchemas() {
            return false;
        }

        public override string GetDecimalTypeName(int precision, int scale) {
            return "decimal";
        }

        protected internal override int GetMaxDecimalPrecision() {
            return 31;
        }

        public override string GetCatalogName() {
            return "bigint";
        }
        public override string GetCatalogPrefix() {
            return "integer";
        }
        public override string GetConnectionTypeName() {
            return "tinyint";
        }
        public override string GetProviderClassName() {
            return "tinyint";
        }
        public override string GetSchemaQuery() {
            return "TEXT";
        }
        /// <summary>
        /// The blob flag is ignored: every size gives nvarchar(size), e.g. nvarchar(4000).
        /// </summary>
        public override string FormatParameter(bool blob, int size) {
            return "nvarchar(" + size + ")";
        }
        public override string GetQuoteFormat() {
            return "[{0}]";
        }


        protected internal override ConnectionProvider Resolve() {
            return (ConnectionProvider)new SqliteDialect();
        }

        protected internal string BuildStatementSql(SqlParser parser) {
             SqlBuilder  builder         = SqlBuilder.CreateBuilder(this.GetDialect());
                         builder.SetBuildOptions(GetRebuildOptions());
                         builder.SetStatement(parser.GetStatement());

            SqlCollection<SqlColumn> newCols = null;
            // Formula columns are rewritten only when the statement has a select; this keeps the
            // original column order.
            if (parser.GetSelect() != null) {
                // Each DATEPART formula is replaced through ConvertFormula; all other columns are
                // copied as they are.
                newCols = new SqlCollection<SqlColumn>();
                foreach (SqlColumn col in parser.GetSelect().GetColumns()) {
                    if (col is SqlFormulaColumn) {
                        newCols.Add((SqlColumn)this.ConvertFormula((SqlFormulaColumn)col));
                        continue;
                    }
                    newCols.Add(col);
                }
            }

            // handle autoincrement column
            if (parser.GetCreateTable() != null) {
                SqlColumnDefinition incrementColumn = null;
                int tmpKeys = 0;
                var cols = parser.GetCreateTable().GetColumnDefinitions();
                // Each autoincrement column (non-empty AutoIncrement) is checked in this order. If
                // it is not a key it throws 406, a second one throws 407, and a type other than
                // INTEGER, compared ignoring case, throws 408.
                foreach (SqlColumnDefinition col in cols) {
                    if (col.AutoIncrement != null && col.AutoIncrement.Length > 0) {
                        if (! col.IsKey) {
                            throw SqlErrors.CreateException(406);
                        } else if (incrementColumn != null) {
                            throw SqlErrors.CreateException(407);
                        } else {
                            var type = col.DataType;
                            if (! ByteConverter.EqualsOrdinalIgnoreCase(type, "INTEGER")) {
                                throw SqlErrors.CreateException(408);
                            }
                        }
                        
                        incrementColumn = col;
                    }
                    // Every key column is counted, autoincrement or not.
                    if (col.IsKey)
                        tmpKeys++;
                }

                if (incrementColumn != null) {
                    // A composite key that includes the autoincrement column, e.g. keys (id,
                    // other), throws 409.
                    if (tmpKeys > 1) {
                        throw SqlErrors.CreateException(409);
                    }

                    // The key flag is cleared and PRIMARY KEY AUTOINCREMENT is stored on the
                    // column itself, so the key is declared on that column alone.
                    incrementColumn.IsKey = false;
                    incrementColumn.AutoIncrement = "PRIMARY KEY AUTOINCREMENT";
                }
            }

            // convert boolean constants
            SqlModifier modifier = new BoolValueModifier(this);
            // Runs over the parsed tree before the builder gets it, so boolean literals reach the
            // SQL already converted.
            modifier.Modify(parser);

            // Set again because BoolValueModifier ran after the first SetStatement, and the
            // builder must see the statement as modified.
            builder.SetStatement(parser.GetStatement());

            if (newCols != null) {
                // Replaces the select list with the copy that holds the rewritten formulas.
                builder.SetColumns(newCols);
            }
                
            return builder.Build();
        }

        public override string BuildStatement(SqlParser parser) {
            return this.BuildStatementSql(parser);
        }

        private SqlFormulaColumn ConvertFormula(SqlFormulaColumn formula) {
            // Matches DATEPART in any case by upper-casing the name; other formulas are returned
            // unchanged.
            if ("DATEPART".Equals(formula.GetColumnName().ToUpper())) {
                return ConvertDatePart(formula);
            }
            return formula;
        }
        private SqlFormulaColumn ConvertDatePart(SqlFormulaColumn formula) {
            SqlFormulaColumn t = null;
            // Anything but exactly two parameters is left as is.
            if (formula.GetParameters().Size() != 2) {
                return formula;
            }
            // The part name is lower-cased and mapped to a strftime format, so DATEPART(yy, x)
            // becomes strftime('%Y', x) with the same alias. An unknown part leaves tmpVal empty
            // and the formula unchanged.
            String type = formula.GetParameters().Get(0).ToString().ToLower();
            var val  = formula.GetParameters().Get(1);
             String  tmpVal  = "";
            if ("year".Equals(type) || "yy".Equals(type) || "yyyy".Equals(type)) {
                tmpVal = "%Y";
            } else if ("month".Equals(type) || "mm".Equals(type) || "m".Equals(type)) {
                tmpVal = "%m";
            } else if ("day".Equals(type) || "dd".Equals(type) || "d".Equals(type)) {
                tmpVal = "%d";
            } else if ("hour".Equals(type) || "hh".Equals(type)) {
                tmpVal = "%H";
            } else if ("minute".Equals(type) || "mi".Equals(type) || "n".Equals(type)) {
                tmpVal = "%M";
            } else if ("second".Equals(type) || "ss".Equals(type) || "s".Equals(type)) {
                tmpVal = "%S";
            } else if ("week".Equals(type) || "wk".Equals(type) || "ww".Equals(type)) {
                tmpVal = "%W";
            } else if ("weekday".Equals(type) || "dw".Equals(type)) {
                tmpVal = "%w";
            }

            if (! tmpVal.Equals("")) {
                var parameters = new SqlCollection<SqlExpression>();
                parameters.Add(new SqlValueExpression(SqlValueType.STRING, tmpVal));
                parameters.Add(val);

                t = new SqlFormulaColumn("strftime", formula.GetAlias(), parameters);

                return t;
            }
            return formula;
        }

        public override bool SupportsBatching() {
            return true;
        }

        public override bool SupportsIdentity() {
            return false;
        }
        public override bool SupportsDescribe() {
            return true;
        }
        public override bool SupportsLimitClause() {
            return false;
        }
        public override bool SupportsNullableColumns() {
            return true;
        }

        public override string BuildQualifiedName(string table, string newTable) {
            return SqliteDialect.RenameTableSql(table, newTable);
        }

        /// <summary>
        /// Writes ALTER TABLE table RENAME TO newTable with both names inserted unquoted;
        /// OracleSqlDialect uses it too.
        /// </summary>
        internal static string RenameTableSql(string table, string newTable) {
                        TextBuilder sql = new TextBuilder();
            sql.Append("ALTER TABLE ");
            sql.Append(table);
            sql.Append(" RENAME TO ");
            sql.Append(newTable);
            return sql.ToString();
        }

        /// <summary>
        /// Names with [ or ] go through StringUtil.gh with the quote and doubled-quote arguments
        /// and are then put in double quotes, since a ] would end the [{0}] form early. When
        /// StringUtil.aR(name) is true or there is no bracket, the [{0}] format is used, e.g. a
        /// gives [a].
        /// </summary>
        public override string QuoteValue(string name) {
            if (! StringUtil.aR(name)) {
                if (name.IndexOf('[') != -1 ||
                    name.IndexOf(']') != -1) {
                    name = StringUtil.gh(name, "\"", "\"\"");
                    return "\"" + name + "\"";
                }
            }
            return String.Format(GetQuoteFormat(), name);
        }

        private static Dialect SqliteSqlDialect = new SqliteDialectPlain();
        /**
         * Converts boolean constants to the values the provider stores.
         */
        internal sealed class BoolValueModifier : SqlModifier {
            /// <summary>
            /// The dialect whose MapDbType and ConvertParameterValue decide the conversion.
            /// </summary>
            private SqliteDialect owner;
            public BoolValueModifier  (SqliteDialect dialect) { 
                owner = dialect;
            }
            /// <summary>
            /// Replaces constant values whose type maps to ParameterBinder.Ug(11) and whose data
            /// type is 3; every other node goes on to base.Visit.
            /// </summary>
            protected override SqlExpression Visit(SqlExpression node) {
                if (node is SqlValueExpression) {
                    SqlValueExpression  expression = (SqlValueExpression)node;
                    // Parameters and values that cannot be evaluated are skipped.
                    if (expression.IsEvaluatable() && !expression.IsParameter()) {
                        Object valueObj = null;
                        
                        SqlValue                    sValue      = expression.Evaluate();
                        // The value's data type goes through ParameterBinder.Ug and then the
                        // owner's MapDbType, so a type that MapDbType remaps yields the remapped
                        // DbType.
                        DbType              vType       = this.owner.MapDbType(ParameterBinder.Ug(sValue.GetDataType()));
                        if (vType == ParameterBinder.Ug(11) && ((SqlValue)(sValue)).GetDataType() == 3) {
                            valueObj = sValue.GetValueAsBool(false);
                            // The bool is converted by the owner's ConvertParameterValue and
                            // wrapped in a new constant typed with the mapped vType.
                            var tmpValue = this.owner.ConvertParameterValue(valueObj, ParameterBinder.Ug(((SqlValue)(sValue)).GetDataType()));

                            return new SqlValueExpression(new SqlValue((int)(vType), tmpValue, (string)null));
                        }
                    }
                }
                return base.Visit(node);
            }
        }

    }
}
