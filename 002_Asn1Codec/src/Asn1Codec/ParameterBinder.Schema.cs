namespace Asn1Codec
{
    using System;
    using EvdeFen.Sql;
    using MelmeTro;

    public static partial class ParameterBinder
    {
        /// <summary>
        /// The table (or, with includeViews, the view) of the context's data connection with the
        /// given name; an error when none or both have it. 006's twin is SchemaHelper.GetTableInfo.
        /// </summary>
        internal static TableInfo w(MIRORELContext context, string table, bool includeViews)
        {
            IDataConnection connection = (IDataConnection)context.GetObject("connection");
            TableInfoCollection tables;
            TableInfoCollection views;
            try
            {
                tables = new TableInfoCollection(connection.GetTables(null, null, table));
                views = includeViews ? new TableInfoCollection(connection.GetViews(null, null, table)) : new TableInfoCollection();
            }
            catch (Exception ex)
            {
                throw new MIRORELException("ListTables", MimeCodecException.GetExceptionText(ex));
            }
            bool isTable = ((LookupCollection<TableInfo>)tables).ContainsKey(table);
            bool isView = includeViews && ((LookupCollection<TableInfo>)views).ContainsKey(table);
            if (!isTable && !isView)
                throw new MIRORELException("ListTables", ErrorFactory2.a("A table could not be found that matches {0}.", new object[] { table }));
            if (isTable && isView)
                throw new MIRORELException("ListTables", ErrorFactory2.a("Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[] { table }));
            return isTable ? tables.GetTableByIndex(tables.IndexOfKey(table)) : views.GetTableByIndex(views.IndexOfKey(table));
        }

        /// <summary>
        /// The columns of a table; an error when it has none.
        /// </summary>
        internal static ColumnInfo[] jj(IDataConnection connection, string table)
        {
            return SqlFunctions.SchemaHelper.GetColumns(connection, table);
        }

        /// <summary>
        /// The schema script of a table (006's writer, SchemaHelper.BuildScript), with a mirorel:set
        /// of each of the given attributes after its info block.
        /// </summary>
        internal static string U(TableInfo table, ColumnInfo[] columns, MIRORELItem settings, string getOp, string postOp, string mergeOp, string deleteOp, string getDeletedOp, bool sanitizeNames)
        {
            string script = SqlFunctions.SchemaHelper.BuildScript(table, columns, null, getOp, postOp, mergeOp, deleteOp, getDeletedOp, sanitizeNames);
            if (settings == null)
                return script;
            TextBuilder sets = new TextBuilder();
            foreach (string name in settings.ListAttrs("*"))
            {
                sets.Append("  <mirorel:set attr=\"").Append(name).Append("\" value=\"").Append(settings.GetAttr(name)).Append("\" />\r\n");
            }
            const string infoEnd = "  </mirorel:info>\r\n\r\n";
            return script.Insert(script.IndexOf(infoEnd) + infoEnd.Length, sets.ToString());
        }
    }
}
