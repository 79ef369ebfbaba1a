/*
 * Lists the stored procedures of the database named by the operation's connection inputs, one
 * output item per procedure. Exec first asks GetSql for a query written for the provider, and if
 * there is one, DbConnection2 runs it and writes the rows. Otherwise ExecInternal opens a
 * connection through ConnectionManager and reads the ADO.NET "Procedures" schema collection. It
 * filters that collection with the positional restrictions from GetProceduresRestrictions and maps
 * whatever name, type, schema and catalog columns the provider returns onto the four outputs. Any
 * value placed into the SQL text goes through EscapeLiteral first.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Data.SqlClient;
using MelmeTro.help.odata;
using Asn1Codec;

namespace MelmeTro.DbOps
{
    public class ListSPs : DatabaseTypeMapper, MIRORELOperation
    {
        /// <summary>
        /// Builds the descriptor markup that advertises the connection inputs, the namespace input
        /// and the four outputs that both Exec paths fill.
        /// </summary>
        public string Info()
        {
            return "<mirorel:info desc='Lists the stored procedures in the database.'>" +
                BuildConnectionInputs("db", "") +
                BuildNamespaceInput("db", "DbOps", "") +
                BuildOutputInput("db", NameName, ProcedureNameText) +
                BuildOutputInput("db", SchemaName, ProcedureSchemaText) +
                BuildOutputInput("db", CatalogName, ProcedureCatalogText) +
                BuildOutputInput("db", TypeName, ProcedureTypeText) +
                InfoClosingTag;
        }

        public void Exec(MIRORELContext context)
        {
            string sql = GetSql(context);
            // GetSql returns an empty string for any provider it does not recognise, so a
            // System.Data.SQLite connection, for example, skips this branch and takes the
            // schema-collection path.
            if (!string.IsNullOrEmpty(sql))
            {
                DbCrudBase p = new DbConnection2(DetectProviderCode(GetProvider(context)));
                p.SetConnectionInfo(GetProvider(context), GetConnectionInput(context), GetUser(context), GetPassword(context));
                // The return keeps ExecInternal from listing the procedures a second time after
                // ExecuteQuery has produced the items.
                p.ExecuteQuery(context, "Stored Procedure", sql);
                return;
            }
            ExecInternal(context);
        }
        /// <summary>
        /// Picks the query by exact provider-name match. Each if overwrites sql, and a provider
        /// that matches none leaves it as "". Only the MySQL and DB2 queries embed input-derived
        /// values.
        /// </summary>
        private string GetSql(MIRORELContext context)
        {
            string providerName = GetProvider(context);
            object sql = "";
            if (providerName == "System.Data.CData.MySQL")
            {
                sql = "SELECT routine_name as name, routine_schema as `schema`, routine_type as type, routine_catalog as catalog FROM INFORMATION_SCHEMA.Routines WHERE ROUTINE_TYPE='PROCEDURE' ";
                // Filters on the database named in the connection string. When the string names no
                // database, GetCatalog returns "" and procedures from every schema are listed.
                if (!string.IsNullOrEmpty(GetCatalog(context)))
                    sql = (string)sql + "AND routine_schema ='" + EscapeLiteral(GetCatalog(context), true) + "'";
            }
            if (providerName == "System.Data.SqlClient")
                sql = "SELECT routine_name as name, routine_schema as fakeschema, routine_type as type, routine_catalog as catalog FROM INFORMATION_SCHEMA.ROUTINES WHERE ROUTINE_TYPE='PROCEDURE'";
            // USER_OBJECTS restricts the Oracle listing to objects owned by the connected user,
            // and this query returns functions alongside procedures.
            if (providerName == "System.Data.OracleClient" || providerName == "Oracle.DataAccess.Client")
                sql = "SELECT object_name as name, object_type as type, status FROM USER_OBJECTS WHERE OBJECT_TYPE = 'PROCEDURE' or  OBJECT_TYPE = 'FUNCTION'";
            if (providerName == "Npgsql")
                    sql = "SELECT routine_name as name, routine_type as type, routine_schema as schema, routine_catalog as catalog FROM information_schema.routines WHERE routine_type='FUNCTION' and routine_schema='public'";
            if (providerName == "IBM.Data.DB2")
            {
                // The DB2 schema comes directly from the SchemaName input. EscapeLiteral passes
                // null through, and C# concatenates null as empty, so a missing input yields
                // procschema = ''.
                object schema = context.GetInput(SchemaName);
                sql = "select procname from syscat.procedures where procschema = '" + EscapeLiteral(schema as string, false) + "'"; 
            }
            return sql.ToString();
        }
        /// <summary>
        /// Doubles single quotes so the value cannot end the quoted SQL literal. With
        /// backslashEscapes it first doubles backslashes, because MySQL treats a backslash as an
        /// escape character. For example, a\b'c becomes a\\b''c. A null value returns null.
        /// </summary>
        private static string EscapeLiteral(string value, bool backslashEscapes)
        {
            if (value == null)
                return null;
            if (backslashEscapes)
                value = value.Replace("\\", "\\\\");
            return value.Replace("'", "''");
        }
        /// <summary>
        /// Scans every connection-string entry and keeps the value of the last one whose normalized
        /// key is database, returning "" when there is none.
        /// </summary>
        private string GetCatalog(MIRORELContext context)
        {
            string cat = "";

            try
            {
                ConnectionStringParser parser = new ConnectionStringParser(GetConnectionInput(context));
                for (ConnectionStringEntry entry = parser.NextEntry(); entry != null; entry = parser.NextEntry())
                {
                    if (entry.NormalizedKey == "database")
                        cat = entry.Value;
                }
            }
            catch (Exception e)
            {
                // Parse errors are rethrown as MIRORELException so the caller sees the operation's own
                // error type.
                throw new MIRORELException("ListSP", MimeCodecException.GetExceptionText(e));
            }
            return cat;
        }
        /// <summary>
        /// Fallback used when GetSql has no query for the provider. The IncludeSystemTables input
        /// defaults to false, and when it is true the type filter in the restrictions is dropped.
        /// </summary>
        void ExecInternal(MIRORELContext context)
        {
            string providerName = GetProvider(context);
            bool includeSystemTables = StringUtil.GetBool(context.GetInput("IncludeSystemTables"), false);
            string database = GetSchemaName(context);

            if (providerName == "Oracle.DataAccess.Client" || providerName == "System.Data.OracleClient" || providerName == "IBM.Data.DB2")
            {
                if (!string.IsNullOrEmpty(database))
                {
                    database = NormalizeIdentifier(database, includeSystemTables);
                }
            }
            DbConnection conn = null;
            try
            {
                // The provider name and the conn, user and password inputs are passed to the
                // manager before OnOpened. Its inner connection then becomes the connection that
                // the finally block closes.
                ConnectionManager manager = new ConnectionManager();
                manager.SetQueryText(providerName);
                manager.SetDescription(context.GetInput("conn"));
                manager.SetTitle(context.GetInput("user"));
                manager.SetSchemaName(context.GetInput("password"));
                manager.OnOpened();
                conn = (DbConnection)manager.GetInnerConnection();

                using (System.Data.DataTable procTable = conn.GetSchema("Procedures", GetProceduresRestrictions(context, includeSystemTables, providerName, database)))
                {
                    foreach (DataRow tableRow in procTable.Rows)
                    {
                        // Clearing the db attributes per row keeps the previous procedure's values
                        // out of this item. Type starts as Table until a string PROCEDURE_TYPE
                        // cell overrides it.
                        context.GetOutputItem().ClearAttrs("db");
                        context.SetOutput(TypeName, "Table");
                        // A VIEW row is skipped before PushItem, so it emits nothing.
                        // Concatenating with "" turns a DBNull cell into "" instead of throwing.
                        if (procTable.Columns.Contains("PROCEDURE_TYPE") && "VIEW" == "" + tableRow["PROCEDURE_TYPE"])
                            continue;

                        // Column names are compared in upper case against the names that different
                        // providers use for the same fact. Only string cells are copied, so DBNull
                        // leaves that output unset.
                        foreach (DataColumn col in procTable.Columns)
                        {
                            //get the procedure name
                            if (col.ColumnName.ToUpper().Equals("PROCEDURE_NAME") && tableRow["PROCEDURE_NAME"] is string)
                                context.SetOutput(NameName, StripOracleName(tableRow["PROCEDURE_NAME"] as string));
                            else if (col.ColumnName.ToUpper().Equals("OBJECT_NAME") && tableRow["OBJECT_NAME"] is string)
                                context.SetOutput(NameName, StripOracleName(tableRow["OBJECT_NAME"] as string));
                            // get the stored procedure type
                            else if ((col.ColumnName.ToUpper().Equals("PROCEDURE_TYPE") && tableRow["PROCEDURE_TYPE"] is string))
                                context.SetOutput(TypeName, (string)tableRow["PROCEDURE_TYPE"]);
                            //get the schema
                            else if ((col.ColumnName.ToUpper().Equals("PROCEDURE_SCHEMA") && tableRow["PROCEDURE_SCHEMA"] is string) ||
                                   (col.ColumnName.ToUpper().Equals("PROCEDURE_SCHEM") && tableRow["PROCEDURE_SCHEM"] is string) ||
                                   (col.ColumnName.ToUpper().Equals("OWNER")) && tableRow["OWNER"] is string)
                                context.SetOutput(SchemaName, (string)tableRow[col]);
                            //get catalog name
                            else if ((col.ColumnName.ToUpper().Equals("PROCEDURE_CATALOG") && tableRow["PROCEDURE_CATALOG"] is string) ||
                                (col.ColumnName.ToUpper().Equals("PROCEDURE_CAT") && tableRow["PROCEDURE_CAT"] is string))
                                context.SetOutput(CatalogName, (string)tableRow[col]);
                        }
                        context.PushItem();
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while opening, querying or mapping surfaces as a MIRORELException
                // carrying the original message, and the finally block still closes the
                // connection.
                throw new MIRORELException("db:ListTables", String.Format("Error listing tables [{0}].", e.Message));
            }
            finally
            {
                if (conn != null && conn.State != ConnectionState.Closed)
                    conn.Close();
            }
        }
        /// <summary>
        /// Cuts the name at the first semicolon, so MYPROC;1 becomes MYPROC. A name with no
        /// semicolon, or with one at position 0, is returned unchanged.
        /// </summary>
        private static string StripOracleName(string val)
        {
            int strip = val.IndexOf(';');
            if( strip > 0)
                return val.Substring(0,strip);
            return val;
        }
        /// <summary>
        /// Builds the positional restriction array for the Procedures collection. For MySQL, SQL
        /// Server and Npgsql the second slot holds the schema and the fourth holds a type filter.
        /// SQLite uses TABLE as that filter, and Oracle takes the schema as its only restriction.
        /// Any other provider, or a null provider name, gets null, which means no filtering.
        /// </summary>
        private string[] GetProceduresRestrictions(MIRORELContext context, bool includeSystemTables, string providerName, string catalog)
        {
            if (providerName == null) return null;
            if (providerName == "System.Data.CData.MySQL")
                return new string[] { null, catalog, null, includeSystemTables ? null : "BASE TABLE" };
            if (providerName == "System.Data.SqlClient")
                return new string[] { null, catalog, null, includeSystemTables ? null : "BASE TABLE" };
            if (providerName == "Npgsql")
                return new string[] { null, catalog, null, includeSystemTables ? null : "BASE TABLE" };
            if (providerName == "System.Data.SQLite")
                return new string[] { null, catalog, null, includeSystemTables ? null : "TABLE" };
            if (providerName == "Oracle.DataAccess.Client" || providerName == "System.Data.OracleClient")
                return new string[] { catalog };

            return null;
        }
    }
}
