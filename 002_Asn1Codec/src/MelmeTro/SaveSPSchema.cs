/*
 * Handles one save request. The sp and newsp names are normalized, and entries that are new or
 * renamed are checked for a duplicate name. The data text is then stored either as a file under
 * the public API path or as a row in app_scripts, depending on whether a scripts connection is
 * returned. Exceptions raised while saving are rewrapped, and any connection obtained is closed at
 * the end.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Web;
using MelmeTro.includes;
using System.Text;
using Asn1Codec;

namespace MelmeTro
{
    namespace OdataOps
    {
        /// <summary>
        /// Saves a stored-procedure script either as a .mirorel file in the public API folder or as a
        /// row in the app_scripts table, depending on whether a scripts connection is configured.
        /// </summary>
        public partial class SaveSPSchema : MIRORELOperation
        {
            public string Info()
            {
                string info = "<mirorel:info desc='Saves the stored procedure schema.'>" +
                    "<input name='sp' desc='The stored procedure name.' required='true'/>" +
                    "<input name='data' desc='The schema data.' required='true'/>" +
                    "<input name='isnew' default='false' values='true,false'/>" +
                    "<input name='newsp' desc='The new stored procedure name.'/>" +
                    "</mirorel:info>";
                return info;
            }

            public void Exec(MIRORELContext ctx)
            {
                // This is obtained before the try block, so the finally below can close it; a null
                // result selects file storage.
                DbConnection dbc = ReadSchema.GetAppScriptsConnection();
                string ext = ".mirorel";
                string sp;
                string newsp;
                bool needrename;
                string script;

                try
                {
                    sp = FixSPName(ctx.GetInput("sp"));
                    // If newsp is absent, sp is passed as the fallback, so needrename stays false
                    // and the entry keeps its current name.
                    newsp = FixSPName(StringUtil.Coalesce(ctx.GetInput("newsp"), sp));
                    needrename = !StringUtil.AreEqual(sp, newsp);
                    // The duplicate check runs only for new entries or renames; a plain update of
                    // an existing name skips it, because that name is expected to be listed
                    // already.
                    if (StringUtil.ToBool(ctx.GetInput("isnew"), false) || needrename)
                    {
                        CheckActionExist(ctx, newsp);
                    }

                    script = StringUtil.GetNonNullString(ctx.GetInput("data"));

                    if (dbc == null)
                    {
                        string apiPath = DatabaseConnector.GetPublicPath(ctx);
                        FileItem f = new FileItem(apiPath);
                        // The target name is validated before anything is written: newsp when
                        // renaming, otherwise sp.
                        CheckFilename(f, (needrename ? newsp : sp) + ext);
                        if (needrename)
                        {
                            // The old name's path is validated as well, because it is also passed
                            // into the call below.
                            CheckFilename(f, sp + ext);
                            StringUtil.z(StringUtil.CombinePath(f.GetPathOrDefault(), sp + ext), StringUtil.CombinePath(f.GetPathOrDefault(), newsp + ext));
                        }
                        StringUtil.t(ctx, StringUtil.FO(script, "utf-8"), new FileItem(f.GetPathOrDefault(), (needrename ? newsp : sp) + ext).GetPathOrDefault(), true, false);
                    }
                    else
                    {
                        // In the table branch, the name column holds the normalized name plus the
                        // .mirorel extension, the same form the file branch uses.
                        dbc.Open();
                        DbCommand cmdCheck = dbc.CreateCommand();
                        cmdCheck.CommandText = "SELECT * FROM app_scripts WHERE name=@p1";
                        DbParameter p1 = cmdCheck.CreateParameter();
                        p1.ParameterName = "p1";
                        p1.Value = sp + ext;
                        cmdCheck.Parameters.Add(p1);

                        DbDataReader reader = cmdCheck.ExecuteReader();
                        if (reader != null)
                        {
                            bool exists = false;
                            try
                            {
                                exists = reader.HasRows;
                            }
                            finally
                            {
                                // Only the fact that a row matched is needed. The reader is closed
                                // before another command runs on this connection, because many
                                // ADO.NET providers reject a new command while a reader is open.
                                reader.Close();
                            }

                            //  script exist.
                            if (exists)
                            {
                                // Example: renaming GetUser to GetUserV2 builds UPDATE app_scripts
                                // SET name=@p1, script=@p2 WHERE name=@p3, with p1 =
                                // GetUserV2.mirorel and p3 = GetUser.mirorel. Without a rename,
                                // the name=@p1 part and its parameter are left out.
                                DbCommand cmdUpdate = dbc.CreateCommand();
                                cmdUpdate.CommandText = "UPDATE app_scripts SET ";
                                if (needrename)
                                {
                                    cmdUpdate.CommandText = cmdUpdate.CommandText + "name=@p1, ";
                                    DbParameter p00 = cmdUpdate.CreateParameter();
                                    p00.ParameterName = "p1";
                                    p00.Value = newsp + ext;
                                    cmdUpdate.Parameters.Add(p00);
                                }
                                cmdUpdate.CommandText = cmdUpdate.CommandText + "script=@p2 WHERE name=@p3";
                                DbParameter p = cmdUpdate.CreateParameter();
                                p.ParameterName = "p2";
                                p.Value = script;
                                cmdUpdate.Parameters.Add(p);
                                DbParameter p0 = cmdUpdate.CreateParameter();
                                p0.ParameterName = "p3";
                                p0.Value = sp + ext;
                                cmdUpdate.Parameters.Add(p0);
                                cmdUpdate.ExecuteNonQuery();
                            }
                            else
                            {
                                DbCommand cmdInsert = dbc.CreateCommand();
                                cmdInsert.CommandText = "INSERT INTO app_scripts (name, script) VALUES(@p1, @p2)";
                                DbParameter p = cmdInsert.CreateParameter();
                                p.ParameterName = "p1";
                                p.Value = sp + ext;
                                cmdInsert.Parameters.Add(p);
                                DbParameter p2 = cmdInsert.CreateParameter();
                                p2.ParameterName = "p2";
                                p2.Value = script;
                                cmdInsert.Parameters.Add(p2);
                                cmdInsert.ExecuteNonQuery();
                            }
                        }
                    }

                    // The output reports sp, the name the request arrived with, even when the
                    // entry was renamed.
                    ctx.SetOutput("sp", sp);
                    ctx.PushItem();
                }
                catch (Exception e)
                {
                    // Only the message is kept, and the duplicate-name error from CheckActionExist
                    // is also rewrapped under this code.
                    throw new MIRORELException("odataSaveSPSchema", e.Message);
                }
                finally
                {
                    if (dbc != null)
                    {
                        try
                        {
                            // Errors from Close are swallowed so they cannot replace an exception
                            // already leaving the try block.
                            dbc.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            /// <summary>
            /// Throws on a case-insensitive name match in the odataGetSPs feed; a null or empty
            /// feed counts as no conflict.
            /// </summary>
            static void CheckActionExist(MIRORELContext ctx, string table)
            {
                MIRORELItem[] tables = ctx.GetFeed("odataGetSPs", null, ctx.GetMetaItem());
                if (tables != null && tables.Length > 0)
                {
                    foreach (MIRORELItem it in tables)
                    {
                        if (StringUtil.EqualsIgnoreCase(it.GetAttr("name"), table))
                        {
                            throw new MIRORELException("SaveSPSchema", "A stored procedure with the same name already exists. Please use a different name.");
                        }
                    }
                }
            }

            /// <summary>
            /// Example: [dbo].[GetUser] loses its brackets to become dbo.GetUser, then the dot
            /// becomes an underscore, giving dbo_GetUser. Null or empty input is returned
            /// unchanged.
            /// </summary>
            static string FixSPName(string name)
            {
                if (StringUtil.IsNullOrEmpty(name))
                {
                    return name;
                }

                return name.Replace("[", "").Replace("]", "").Replace(".", "_");
            }

            static void CheckFilename(FileItem apiFolder, String filename)
            {
                FileItem f = new FileItem(apiFolder.GetPathOrDefault(), filename);
                // The name is refused unless the combined path still begins with the API folder's
                // path.
                if (!f.GetPath().StartsWith(apiFolder.GetPath()))
                {
                    throw new MIRORELException("saveSchema", "Invalid file path.");
                }
            }
        }
    }
}
