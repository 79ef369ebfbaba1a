/*
 * Serves a SELECT from items held in the active session, and hands off to the base statement when
 * the first session item lacks a selected column. PrepareParser finds the table's column metadata,
 * checks that item, and on a missing attribute replaces the parser with one whose criteria match
 * the item's key columns, built by CreateInsertParser. CreateResultSet reads the isInsert flag
 * PrepareParser sets, so PrepareParser must run first; otherwise it pages over the session's
 * items, or over an empty list when there is no session.
 */
using System;
using System.Collections;
using System.Globalization;
using EvdeFen.Sql;
using MelmeTro;
using MelmeTro.includes;

namespace Asn1Codec
{
    internal sealed class FilteredTable : StandardStatement
    {
		/// <summary>
		/// Set only in PrepareParser and never cleared here; once true, CreateResultSet defers to
		/// the base class.
		/// </summary>
		private bool isInsert;

        protected internal override void PrepareParser()
        {
            base.PrepareParser();
            BuildColumnMap();

            ColumnInfoCollection tableInfo = null;
            string tableName = Table == null ? null : Table.GetName();

            // check table valid
            if (ColumnMap != null && tableName != null)
            {
                // tableInfo stays null unless a column map, a table name and a matching key all
                // exist.
                string key = infoModal_rst.GetPathPart<string>(tableName, 118, 65);
                if (uiInputBox_rst.HasKey<Hashtable, object>(ColumnMap, key, 574, 513))
                {
                    tableInfo = ColumnMap.Get2(key);
                }
            }

            SqlQueryStatement statement = Parser.GetSelect();
            // Session items are examined only for statements marked FromLast; other statements
            // keep their parser.
            if (statement != null && statement.GetFromLast())
            {
                var data = GetOut();
                // The type test also rejects null, so a missing session or empty result leaves the
                // parser untouched.
                if (data is TypedList<MIRORELItem> && data.GetCount() > 0)
                {
                    MIRORELItem ret = data.Get(0);

                    // The else branch throws the "not found" error both when metadata is missing
                    // and when the select lists no columns.
                    if (tableInfo != null && Parser.GetSelect().GetColumns().Size() > 0)
                    {
                        foreach (SqlColumn col in Parser.GetSelect().GetColumns())
                        {
                            // A null attribute for any selected column marks the item as
                            // incomplete; the loop stops at the first such column.
                            if (ret.GetAttr(col.GetColumnName()) == null)
                            {
                                isInsert = true;
                                break;
                            }
                        }

                        if (isInsert)
                        {
                            var tree = CreateInsertParser(tableName, tableInfo, ret);

                            // build
                            var builder = SqlBuilder.CreateBuilder();
                            // FromLast is cleared before the statement is handed to the builder,
                            // and the criteria are then taken from the generated key-column
                            // SELECT.
                            statement.SetFromLast(false);
                            builder.SetStatement(statement);
                            builder.SetCriteria(tree.GetSelect().GetCriteria());

                            ReplaceParser(SqlParser.Parse(builder.Build()));
                        }
                    }
                    else
                    {
                        throw new MIRORELException("",
                            ErrorFactory2.a("The table '{0}' was not found in the metadata database.", new object[] { tableName }));
                    }
                }
            }
        }

        protected internal override IResultSet CreateResultSet()
        {
            if (isInsert)
            {
                return base.CreateResultSet();
            }

            var session = ConnectionContext.GetActiveSession();
            TypedList<MIRORELItem> collector;

            if (session != null)
            {
                // A null from GetOut becomes an empty list, so the paged result is never built
                // over null.
                collector = GetOut() ?? new TypedList<MIRORELItem>();
            }
            else
            {
                collector = new TypedList<MIRORELItem>();
            }

            var query = this.GetParser();

            return new PagedResultSet(collector, query.GetStatement(), ConnectionContext, this);
        }

        /// <summary>
        /// Returns the session's last results for the named table, or all session items when there
        /// is no table or StringUtil.aR is true for the name; with no active session it returns
        /// null.
        /// </summary>
        private TypedList<MIRORELItem> GetOut()
        {
            string tableName = Table == null ? null : Table.GetName();
            var session = ConnectionContext.GetActiveSession();
            TypedList<MIRORELItem> collection;

            if (session != null)
            {
                if (Table != null && !(StringUtil.aR(tableName)))
                    collection = session.GetLastResults(tableName);
                else
                    collection = session.GetItems();
            }
            else
            {
                collection = null;
            }

            return collection;
        }

        /// <summary>
        /// Builds "SELECT * FROM [t] WHERE [k1] = v1 AND [k2] = 'v2'" over the key columns only;
        /// with no key columns the text has no WHERE clause.
        /// </summary>
        private static SqlParser CreateInsertParser(string tableName, ColumnInfoCollection tableInfo, MIRORELItem item)
        {
            // Example: table "Orders" with an int key Id=42 and a text key Code=a'b yields SELECT
            // * FROM [Orders] WHERE [Id] = 42 AND [Code] = 'a''b'.
            var stmt = new TextBuilder();
            stmt.Append("SELECT * FROM [").Append(EscapeIdentifier(tableName)).Append("]");

            Type type;
            var first = true;
            // Non-key columns are skipped, and first makes sure only the first key column gets
            // WHERE and the rest get AND.
            for (var i = 0; i < tableInfo.Count(); i++)
            {
                if (tableInfo.IsKeyAt(i))
                {
                    stmt.Append(first ? " WHERE " : " AND ");

                    string key = tableInfo.ColumnNameAt(i);

                    stmt.Append("[").Append(EscapeIdentifier(key)).Append("] = ");

                    // The type returned for the column's data type name decides below whether the
                    // value is quoted.
                    type = ParameterBinder.U(tableInfo.DataTypeNameAt(i));

                    string value = item.GetAttr(key);
                    long number;
                    // Integer columns emit the value bare only when it is null or parses as a
                    // long; a value like "12abc" falls to the quoted branch.
                    if ((type == typeof(int) || type == typeof(long)) &&
                        (value == null || long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)))
                    {
                        stmt.Append(value);
                    }
                    else
                    {
                        stmt.Append("'").Append(EscapeLiteral(value)).Append("'");
                    }
                    first = false;
                }
            }

            return SqlParser.Parse(stmt.ToString());
        }

        private static string EscapeLiteral(string value)
        {
            // Doubling single quotes keeps the value inside its literal, e.g. O'Neil becomes
            // O''Neil; null passes through.
            return value == null ? null : value.Replace("'", "''");
        }

        private static string EscapeIdentifier(string value)
        {
            // Doubling closing brackets keeps the name inside its [ ] quoting, e.g. a]b becomes
            // a]]b; null passes through.
            return value == null ? null : value.Replace("]", "]]");
        }
    }
}
