/*
 * Turns one recorded row change into a parameterized SQL statement against a bracket-quoted table.
 * BuildSqlStatement picks the builder from which column lists are filled, the d flag and exists.
 * Every builder writes @_N placeholders and appends a matching ColumnValue named _N to parameters,
 * where N is the count of parameters at that moment. Column names go through QuoteIdentifier and
 * then EscapeBracket, values through QuoteIdentifier, and the table name through EscapeBracket
 * only.
 */
using System;

namespace Asn1Codec
{
    public class RowChange
    {
        /// <summary>
        /// Both lists empty throws. With d set, the filled list (beforeColumns whenever it has
        /// entries) is inserted into the #Temp table. Otherwise an empty beforeColumns gives a
        /// DELETE keyed on afterColumns, and a filled one gives an insert when exists is set or
        /// afterColumns is empty, else an UPDATE.
        /// </summary>
        public string BuildSqlStatement(bool d)
        {
            object result;
            if (beforeColumns.GetCount() == 0 && afterColumns.GetCount() == 0)
            {
                throw new Exception("Unable to execute the command. Either 'after' or 'before' element must be presented.");
            }
            if (beforeColumns.GetCount() == 0)
            {
                if (d)
                {
                    result = BuildTempInsert(false);
                }
                else
                {
                    result = BuildDelete();
                }
            }
            else
            {
                if (d)
                {
                    result = BuildTempInsert(true);
                }
                else
                {
                    if (exists || afterColumns.GetCount() == 0)
                    {
                        result = BuildInsert();
                    }
                    else
                    {
                        result = BuildUpdate();
                    }
                }
            }
            return (string)result;
        }
        private string BuildUpdate()
        {            
            // The WHERE clause is built first, so its parameters take the lowest numbers. Example:
            // with table t, an empty parameters list, afterColumns {id=1} and beforeColumns {id=1,
            // name=b}, the result is UPDATE [t] SET [name]=@_1 WHERE [id]=@_0, with parameters
            // _0=1 and _1=b.
            string k = BuildWhereClause();
            TextBuilder j = new TextBuilder();
            foreach (ColumnValue v in beforeColumns)
            {
                bool p = false;
                foreach (ColumnValue w in afterColumns)
                {                    
                    // Names and values are matched by ordinal string equality on the raw text,
                    // before quote stripping. A column that is absent from afterColumns is always
                    // written.
                    if (w.ColumnName == v.ColumnName)
                    {
                        if (w.Value == v.Value)
                        {
                            p = true;
                        }
                        break;
                    }
                }
                if (p) continue;
                if (j.Length > 0)
                {
                    j.Append(",");
                }
                int a = parameters.GetCount();
                j.Append("[").Append(EscapeBracket(QuoteIdentifier(v.ColumnName))).Append("]").Append("=").Append("@_").Append((object)a);
                parameters.Add(new ColumnValue("_" + a, QuoteIdentifier(v.Value)));
            }
            // If every value is unchanged, the first column is set to its own value, so the
            // statement stays valid SQL.
            if (j.Length == 0)
            {
                // This path is only reached with a non-empty beforeColumns, so entry 0 exists.
                ColumnValue v = beforeColumns.Get(0);
                int a = parameters.GetCount();
                j.Append("[").Append(EscapeBracket(QuoteIdentifier(v.ColumnName))).Append("]").Append("=").Append("@_").Append((object)a);
                parameters.Add(new ColumnValue("_" + a, QuoteIdentifier(v.Value)));
            }
            TextBuilder m = new TextBuilder();
            m.Append("UPDATE ").Append("[").Append(EscapeBracket(tableName)).Append("]").Append(" SET ").Append(j).Append(" WHERE ").Append(k);
            return m.ToString();
        }

        private string BuildInsert()
        {
            TextBuilder j = new TextBuilder();
            TextBuilder a = new TextBuilder();
            foreach (ColumnValue v in beforeColumns)
            {
                if (j.Length > 0)
                {
                    j.Append(",");
                    a.Append(",");
                }
                int g = parameters.GetCount();
                j.Append("[").Append(EscapeBracket(QuoteIdentifier(v.ColumnName))).Append("]");
                a.Append("@_").Append((object)g);
                parameters.Add(new ColumnValue("_" + g, QuoteIdentifier(v.Value)));
            }
            TextBuilder t = new TextBuilder();
            // exists switches the verb to UPSERT; both the column list and the value list come
            // from beforeColumns only.
            t.Append(exists ? "UPSERT" : "INSERT").Append(" INTO [").Append(EscapeBracket(tableName)).Append("] ").Append("(").Append(j.ToString()).Append(") ").Append("VALUES(").Append(a.ToString()).Append(")");
            return t.ToString();
        }
        /// <summary>
        /// Strips one surrounding pair of double quotes when the text is longer than two
        /// characters, so a quoted ab becomes ab while a bare pair of quotes stays unchanged. A
        /// null argument fails on the Length access.
        /// </summary>
        protected internal static string QuoteIdentifier(string a)
        {
            if (a.Length > 2 && a.StartsWith("\"") && a.EndsWith("\""))
            {
                return a.Substring(1, a.Length - 2);
            }
            return a;
        }

        /// <summary>
        /// Doubles each closing bracket so the name stays inside its brackets: a]b is emitted as
        /// [a]]b]. A null name is returned as null.
        /// </summary>
        private static string EscapeBracket(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }

        private string BuildTempInsert(bool d)
        {
            TextBuilder e = new TextBuilder();
            TextBuilder k = new TextBuilder();
            TextBuilder v = new TextBuilder();
            TypedList<ColumnValue> j = d ? beforeColumns : afterColumns;
            foreach (ColumnValue n in j)
            {
                if (k.Length > 0)
                {
                    k.Append(",");
                    v.Append(",");
                }
                k.Append("[").Append(EscapeBracket(QuoteIdentifier(n.ColumnName))).Append("]");
                int a = parameters.GetCount();
                v.Append("@_").Append((object)a);
                parameters.Add(new ColumnValue("_" + a, QuoteIdentifier(n.Value)));
            }
            // The #Temp suffix is appended after escaping, so a table named orders becomes
            // [orders#Temp].
            e.Append("INSERT INTO [").Append(EscapeBracket(tableName)).Append("#Temp").Append("] ").Append("(").Append(k.ToString()).Append(") ").Append("VALUES(").Append(v.ToString()).Append(")");
            return e.ToString();
        }
        private string BuildDelete()
        {
            string where = BuildWhereClause();
            TextBuilder e = new TextBuilder();
            e.Append("DELETE FROM [").Append(EscapeBracket(tableName)).Append("] ").Append("WHERE ").Append(where);
            return e.ToString();
        }

        /// <summary>
        /// Both callers are only reached when afterColumns has entries, so the clause they receive
        /// is never empty.
        /// </summary>
        private string BuildWhereClause()
        {
            TextBuilder k = new TextBuilder();
            foreach (ColumnValue n in afterColumns)
            {
                if (k.Length > 0)
                {
                    k.Append(" AND ");
                }
                int v = parameters.GetCount();
                k.Append("[").Append(EscapeBracket(QuoteIdentifier(n.ColumnName))).Append("]").Append("=").Append("@_").Append((object)v);
                parameters.Add(new ColumnValue("_" + v, QuoteIdentifier(n.Value)));
            }
            return k.ToString();
        }   
        public string tableName = "";
        public TypedList<ColumnValue> afterColumns = new TypedList<ColumnValue>();
        public TypedList<ColumnValue> beforeColumns = new TypedList<ColumnValue>();
        /// <summary>
        /// Grows with every build call on this object, and no method here clears it, so placeholder
        /// numbers keep rising if a statement is built twice.
        /// </summary>
        public TypedList<ColumnValue> parameters = new TypedList<ColumnValue>();
        public bool exists = false;
    }
}
