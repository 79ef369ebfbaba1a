/*
 * Implements operations that read and save schema scripts, kept either as files under the public
 * path or as rows of an app_scripts table. GetAppScriptsConnection picks the store: a null
 * connection sends each Exec down the file branch, otherwise the script is read or written through
 * parameterized SQL keyed by the name plus a suffix (.rsd for tables, .mirorel for stored
 * procedures). Each Exec reports results by setting outputs on the context and calling PushItem
 * once per item. Each Exec also wraps any failure in a MIRORELException and closes the connection
 * in a finally block. SaveSchema normalizes table names and, for new or renamed tables, checks the
 * name against the odataGetTables feed before writing.
 */
using Asn1Codec;
using System;
using System.Data.Common;

namespace MelmeTro.OdataOps
{
    /// <summary>
    /// Opeartion that supports retrieving the schema of an OData resource.
    /// </summary>
    public partial class ReadSchema : MIRORELOperation
    {
        /// <summary>
        /// Returns a description of this function or service.
        /// </summary>
        /// <returns>XML-formatted definition of inputs and outputs.</returns>
        public string Info()
        {
            // The 'schemaname' input declared here is the same key Exec reads through
            // ctx.GetInput, so renaming one requires renaming the other.
            string info = "<mirorel:info desc='Reads the table schema.'>" +
                "<input name='schemaname' desc='The table name.' required='true'/>" +
                "<output name='data' desc='The schema data.'/>" +
                "</mirorel:info>";
            return info;
        }

        /// <summary>
        /// Executes this function or service. 
        /// </summary>
        /// <param name="ctx">The MIROREL execution context for this function.</param>
        public void Exec(MIRORELContext ctx)
        {
            // A null connection selects the file store; the try below is still needed so its
            // finally block can close a connection when one was returned.
            DbConnection connection = GetAppScriptsConnection();

            try
            {
                if (connection == null)
                {
                    string path = DatabaseConnector.GetPublicPath(ctx);
                    FileItem cfile = new FileItem(path, ctx.GetInput("schemaname") + ".rsd");
                    // The schema name comes from the caller, so the combined path is required to
                    // begin with the public path; a name whose resulting path does not is rejected
                    // before any output is set.
                    if (!cfile.GetPath().StartsWith(path))
                    {
                        throw new MIRORELException("readSchema", "Invalid file path.");
                    }
                    // The file branch pushes one item and returns before the database code runs;
                    // 'data' is set from the file's path passed through StringUtil.Q.
                    ctx.SetOutput("data", StringUtil.Q(cfile.GetPathOrDefault()));
                    ctx.PushItem();
                    return;
                }
                connection.Open();
                DbCommand stmt = connection.CreateCommand();
                // The name is bound as parameter p1 rather than concatenated into the SQL, and the
                // stored name carries the suffix, so a schemaname of Orders looks up the row named
                // Orders.rsd.
                string sql = "SELECT script FROM app_scripts WHERE name=@p1";
                stmt.CommandText = sql;
                DbParameter pm1 = stmt.CreateParameter();
                pm1.ParameterName = "p1";
                pm1.Value = ctx.GetInput("schemaname") + ".rsd";
                stmt.Parameters.Add(pm1);
                DbDataReader result = stmt.ExecuteReader();
                if (result != null)
                {
                    try
                    {
                        // One item is pushed per matching row, so a missing row yields no output
                        // item and several rows with the same name yield several items.
                        while (result.Read())
                        {
                            ctx.SetOutput("data", Convert.ToString(result["script"]));
                            ctx.PushItem();
                        }
                    }
                    finally
                    {
                        // The reader is closed in finally so it is released even when SetOutput or
                        // PushItem throws.
                        result.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure, including the invalid-path MIRORELException thrown above, is
                // rethrown as a MIRORELException tagged odataReadSchema that keeps only the
                // original message.
                throw new MIRORELException("odataReadSchema", e.Message);
            }
            finally
            {
                if (connection != null)
                {
                    try
                    {
                        // Errors from closing are swallowed so they cannot replace an exception
                        // already propagating from the try block.
                        connection.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Gets the connection used to read the app_scripts table in the database.
        /// </summary>
        /// <returns>The database connection.</returns>
        public static DbConnection GetAppScriptsConnection()
        {
            // Returns null when ServerBootstrap.IsConnectEnabled() is true, which every Exec in
            // this file treats as the signal to use files under the public path; otherwise the
            // caller opens and closes the returned connection.
            return ServerBootstrap.IsConnectEnabled() ? null : Utilities2.GetDbConnection();
        }
    }

    /// <summary>
    /// Opeartion that supports retrieving the schema of a stored procedure.
    /// </summary>
    public class ReadSPSchema : MIRORELOperation
    {
        /// <summary>
        /// Returns a description of this function or service.
        /// </summary>
        /// <returns>XML-formatted definition of inputs and outputs.</returns>
        public string Info()
        {
            string info = "<mirorel:info desc='Reads the stored procedure schema.'>" +
                "<input name='schemaname' desc='The stored procedure name.' required='true'/>" +
                "<output name='data' desc='The schema data.'/>" +
                "</mirorel:info>";
            return info;
        }

        /// <summary>
        /// Executes this function or service. 
        /// </summary>
        /// <param name="ctx">The MIROREL execution context for this function.</param>
        public void Exec(MIRORELContext ctx)
        {
            // Same as ReadSchema, but the suffix is .mirorel and the path is checked against the
            // resolved folder path.
            DbConnection connection = ReadSchema.GetAppScriptsConnection();
            try
            {
                if (connection == null)
                {
                    string apiPath = DatabaseConnector.GetPublicPath(ctx);
                    FileItem apiFolder = new FileItem(apiPath);
                    FileItem cfile = new FileItem(apiFolder.GetPathOrDefault(), ctx.GetInput("schemaname") + ".mirorel");
                    // Rejects a name whose resulting path does not begin with the folder path,
                    // keeping the .mirorel lookup inside that folder.
                    if (!cfile.GetPath().StartsWith(apiFolder.GetPath()))
                    {
                        throw new MIRORELException("readSchema", "Invalid file path.");
                    }
                    ctx.SetOutput("data", StringUtil.Q(cfile.GetPathOrDefault()));
                    ctx.PushItem();
                    return;
                }
                connection.Open();
                DbCommand stmt = connection.CreateCommand();
                string sql = "SELECT script FROM app_scripts WHERE name=@p1";
                stmt.CommandText = sql;
                DbParameter pm1 = stmt.CreateParameter();
                pm1.ParameterName = "p1";
                // Stored procedure schemas share the app_scripts table with table schemas and are
                // told apart only by the .mirorel suffix on the name.
                pm1.Value = ctx.GetInput("schemaname") + ".mirorel";
                stmt.Parameters.Add(pm1);
                DbDataReader result = stmt.ExecuteReader();
                if (result != null)
                {
                    try
                    {
                        while (result.Read())
                        {
                            ctx.SetOutput("data", Convert.ToString(result["script"]));
                            ctx.PushItem();
                        }
                    }
                    finally
                    {
                        result.Close();
                    }
                }
            }
            catch (Exception e)
            {
                throw new MIRORELException("odataReadSchema", e.Message);
            }
            finally
            {
                if (connection != null)
                {
                    try
                    {
                        connection.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opeartion that supports saving the schema of an OData resource.
    /// </summary>
    public partial class SaveSchema : MIRORELOperation
    {
        /// <summary>
        /// Returns a description of this function or service.
        /// </summary>
        /// <returns>XML-formatted definition of inputs and outputs.</returns>
        public string Info()
        {
            // 'isnew' defaults to false; a 'newtable' value that differs from 'table' turns the
            // save into a rename.
            string info = "<mirorel:info desc='Saves the table schema.'>" +
                "<input name='table' desc='The table name.' required='true'/>" +
                "<input name='data' desc='The schema data.' required='true'/>" +
                "<input name='isnew' default='false' values='true,false'/>" +
                "<input name='newtable' desc='The new table name.'/>" + 
                "</mirorel:info>";
            return info;
        }

        /// <summary>
        /// Executes this function or service. 
        /// </summary>
        /// <param name="ctx">The MIROREL execution context for this function.</param>
        public void Exec(MIRORELContext ctx)
        {
            DbConnection connection = ReadSchema.GetAppScriptsConnection();

            // Only table schemas are saved here, so the suffix is fixed to .rsd for both file
            // names and row names.
            string suffix = ".rsd";
            try
            {
                string table = FixTableName(ctx.GetInput("table"));
                // Without 'newtable' the new name falls back to the table name, so rename is true
                // only when a different name is given; both names go through FixTableName first,
                // so [Orders] and Orders count as the same.
                string newTable = FixTableName(StringUtil.Coalesce(ctx.GetInput("newtable"), table));
                bool rename = !StringUtil.AreEqual(table, newTable);
                // New tables and renames are checked against existing tables; a plain update skips
                // the check, since its own name would match.
                if (StringUtil.ToBool(ctx.GetInput("isnew"), false) || rename)
                {
                    CheckTableExist(ctx, newTable);
                }
                // A missing 'data' input is stored as a non-null string rather than failing the
                // save.
                string data = StringUtil.GetNonNullString(ctx.GetInput("data"));
                if (connection == null)
                {
                    string path = DatabaseConnector.GetPublicPath(ctx);
                    FileItem cpath = new FileItem(path);
                    // The file name that will be written, the new name on a rename, is checked to
                    // stay within the public folder before anything on disk is touched.
                    CheckFilename(cpath, rename ? newTable + suffix : table + suffix);
                    if (rename)
                    {
                        // On a rename StringUtil.z is called with the old and new file paths
                        // before the write below.
                        StringUtil.z(StringUtil.CombinePath(cpath.GetPathOrDefault(), table + suffix),
                            StringUtil.CombinePath(cpath.GetPathOrDefault(), newTable + suffix));
                    }

                    // The write targets the final name: newTable.rsd on a rename, otherwise
                    // table.rsd.
                    StringUtil.t(ctx, StringUtil.FO(data, "utf-8"), new FileItem(cpath.GetPathOrDefault(), (rename ? newTable : table) + suffix).GetPathOrDefault(), true, false);
                }
                else
                {
                    connection.Open();
                    DbCommand stmt = connection.CreateCommand();
                    string sql = "SELECT * FROM app_scripts WHERE name=@p1";
                    stmt.CommandText = sql;
                    DbParameter pm1 = stmt.CreateParameter();
                    pm1.ParameterName = "p1";
                    pm1.Value = table + suffix;
                    stmt.Parameters.Add(pm1);
                    // This SELECT only decides between UPDATE and INSERT; its reader is closed
                    // before either statement is created so the connection is free for the next
                    // command.
                    DbDataReader result = stmt.ExecuteReader();
                    if (result != null)
                    {
                        bool found = false;
                        try
                        {
                            found = result.HasRows;
                        }
                        finally
                        {
                            result.Close();
                        }
                        if (found)
                        {
                            stmt = connection.CreateCommand();
                            // The UPDATE is assembled in pieces; renaming Orders to Sales gives
                            // "UPDATE app_scripts SET name=@p1, script=@p2 WHERE name=@p3" with p1
                            // = Sales.rsd and p3 = Orders.rsd, renaming the row and replacing its
                            // script in one statement.
                            sql = "UPDATE app_scripts SET ";
                            stmt.CommandText = sql;
                            if (rename)
                            {
                                stmt.CommandText = stmt.CommandText + "name=@p1, ";
                                DbParameter pm11 = stmt.CreateParameter();
                                pm11.ParameterName = "p1";
                                pm11.Value = newTable + suffix;
                                stmt.Parameters.Add(pm11);
                            }
                            stmt.CommandText = stmt.CommandText + "script=@p2 WHERE name=@p3";
                            DbParameter pm2 = stmt.CreateParameter();
                            pm2.ParameterName = "p2";
                            pm2.Value = data;
                            stmt.Parameters.Add(pm2);
                            DbParameter pm3 = stmt.CreateParameter();
                            pm3.ParameterName = "p3";
                            pm3.Value = (table + suffix);
                            stmt.Parameters.Add(pm3);
                            stmt.ExecuteNonQuery();
                        }
                        else
                        {
                            // When no row matched, a new row is inserted under the table name plus
                            // suffix.
                            stmt = connection.CreateCommand();
                            sql = "INSERT INTO app_scripts (name, script) VALUES(@p1, @p2)";
                            stmt.CommandText = sql;
                            DbParameter pm1a = stmt.CreateParameter();
                            pm1a.ParameterName = "p1";
                            pm1a.Value = (table + suffix);
                            stmt.Parameters.Add(pm1a);
                            DbParameter pm2a = stmt.CreateParameter();
                            pm2a.ParameterName = "p2";
                            pm2a.Value = data;
                            stmt.Parameters.Add(pm2a);
                            stmt.ExecuteNonQuery();
                        }
                    }
                }

                // One item is pushed on success, carrying the normalized 'table' name.
                ctx.SetOutput("table", table);
                ctx.PushItem();
            }
            catch (Exception e)
            {
                // Table-exists and invalid-path errors are rewrapped here too, tagged
                // odataSaveSchema with the original message.
                throw new MIRORELException("odataSaveSchema", e.Message);
            }
            finally
            {
                if (connection != null)
                {
                    try
                    {
                        connection.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private static void CheckTableExist(MIRORELContext ctx, String table)
        {
            // Gets the current table list from the odataGetTables feed; a null or empty list lets
            // any name pass.
            MIRORELItem[] tables = ctx.GetFeed("odataGetTables", null, ctx.GetMetaItem());
            if (tables != null && tables.Length > 0)
            {
                foreach (MIRORELItem item in tables)
                {
                    // Names are compared ignoring case, so Orders collides with an existing
                    // ORDERS.
                    if (StringUtil.EqualsIgnoreCase(item.GetAttr("name"), table))
                        throw new MIRORELException("SaveSchema", "A table with the same name already exists. Please use a different name.");
                }
            }
        }

        /// <summary>
        /// Strips brackets and turns dots into underscores, e.g. "[dbo].[Orders]" becomes
        /// "dbo.Orders" and then "dbo_Orders"; null or whitespace input is returned unchanged.
        /// </summary>
        private static string FixTableName(string name)
        {
            if (StringUtil.IsNullOrWhiteSpace(name))
                return name;
            else
                return name.Replace("[", "").Replace("]", "").Replace(".", "_");
        }

        private static void CheckFilename(FileItem apiFolder, String filename)
        {
            // avoid relative path
            FileItem f = new FileItem(apiFolder.GetPathOrDefault(), filename);
            // The check is a string prefix comparison between the combined path and the folder
            // path.
            if (!f.GetPath().StartsWith(apiFolder.GetPath()))
            {
                throw new MIRORELException("saveSchema", "Invalid file path.");
            }
        }
    }   
}
