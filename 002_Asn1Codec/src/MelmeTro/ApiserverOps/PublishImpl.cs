/*
 * Publishes a set of generated API scripts, their help pages, a platform config file and driver
 * libraries into output folders, for either a Windows (.aspx) or a Java (.jsp) target. Exec drives
 * every step in a fixed order. It first copies the caller's inputs into a shared "_settings" item.
 * It then opens the API and document writers, cleans old files and renders each API and the
 * combined api script. After that it writes the help pages, builds Web.Config or web.xml from the
 * settings and connections, and copies provider DLLs or JARs. A stage counter is written to the
 * "result" output in a finally block, so callers learn how far publishing got even when a step
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Collections;
using System.IO;

using Asn1Codec;

namespace MelmeTro.ApiserverOps
{
    /// <summary>
    /// Publish operation; one instance serves a whole run through Exec, and all helpers are static
    /// except GetName and the two config generators, which keep no instance state.
    /// </summary>
    public class PublishImpl : MIRORELOperation
    {
        /// <summary>
        /// Input names, platform values and publish methods that the operation recognizes; the
        /// methods below spell the same strings inline, so a renamed key must be changed in both
        /// places.
        /// </summary>
        public const string PlatformKey = "platform";
        public const string PublicApiUrlKey = "publicapiurl";
        public const string PubPrefix = "pub";
        public const string DocPrefix = "doc";
        public const string MethodKey = "method";
        public const string CleanKey = "clean";
        public const string PathKey = "path";
        public const string ProtocolKey = "protocol";
        public const string HostKey = "host";
        public const string PortKey = "port";
        public const string UsernameKey = "username";
        public const string PasswordKey = "password";
        public const string RemotePathKey = "remotepath";
        public const string DocUseSameLocationKey = "docusesamelocation";
        public const string UserDbTypeKey = "userdbtype";
        public const string UserDbConnKey = "userdbconn";
        public const string UseUserDbKey = "useuserdb";
        public const string LogDbTypeKey = "logdbtype";
        public const string LogDbConnKey = "logdbconn";
        public const string RtkKey = "rtk";
        protected internal const string AspxExtension = "aspx";
        protected internal const string JspExtension = "jsp";
        protected internal const string WebConfigFileName = "Web.Config";
        protected internal const string WebXmlFileName = "web.xml";
        public const string WindowsPlatform = "Windows";
        public const string JavaPlatform = "Java";
        public const string PhpPlatform = "PHP";
        public const string NodeJsPlatform = "Node.js";
        public const string LocalFolderMethod = "localFolder";
        public const string FtpMethod = "ftp";

        /// <summary>
        /// Describes the operation's inputs and its single "result" output as a markup fragment;
        /// "pub:*" and "doc:*" stand for the prefixed inputs later read through GetAttr,
        /// IsAttrTrue, GetStream and PreparePub.
        /// </summary>
        public string Info()
        {
            return "<mirorel:info title=\"Publish\" description='Publish API.'>" +
                "  <input name='platform' required='true'/>" +
                "  <input name='publicapiurl' />" +
                "  <input name='pub:*' />" +
                "  <input name='doc:*' />" +
                "  <input name='userdbtype' />" +
                "  <input name='userdbconn' />" +
                "  <input name='useuserdb' />" +
                "  <input name='logdbtype' />" +
                "  <input name='logdbconn' />" +
                "  <input name='rtk' />" +
                "  <output name='result' />" +
                "</mirorel:info>";
        }

        /// <summary>
        /// Runs the whole publish. Any exception ends the run early, but the finally block still
        /// closes the writers and emits the stage counter. Stages are counted as follows: writers
        /// opened = 1, cleanup = 2, help output started = 3, help done = 4, dependencies done = 5.
        /// </summary>
        public void Exec(MIRORELContext ctx)
        {
            // Stage counter reported as "result"; a run that fails while building the config file
            // reports "4", and a full success reports "5".
            int seq = 0;
            IOutputPackage api_stream = null;
            IOutputPackage doc_stream = null;
            MIRORELLogService log = (MIRORELLogService)ctx.GetService("log.service");

            try
            {
                // Must run before the config generators, which read back the "_settings" item
                // filled here; the platform check below comes after it, so even an unsupported
                // platform is stored in the settings.
                PreparePub(ctx);
                log.Log("debug", "Saved Publish settings.");
                TraceSettings(ctx.GetInputItem(), log);

                string script = null;

                // The platform picks the script extension. Any other value, including the PHP and
                // Node.js constants, throws before a writer is opened, so "result" is "0".
                if ("Windows".Equals(ctx.GetInput("platform")))
                {
                    script = "aspx";
                }
                else if ("Java".Equals(ctx.GetInput("platform")))
                {
                    script = "jsp";
                }
                else
                {
                    throw new MIRORELException("Publish", "Platform [" + ctx.GetInput("platform") + "] is not supported");
                }

                // Api publish stream init.
                seq++;
                // Only the "localFolder" method is accepted; the folder comes from the "pub:path"
                // input.
                api_stream = GetStream(ctx, "pub");
                api_stream.EnsureDirectory();

                // Document publish stream init.
                bool docusesamelocation = ToBoolean(ctx.GetInput("docusesamelocation"), true);
                // Shares one writer object; the finally block relies on this reference equality to
                // close it only once.
                if (docusesamelocation)
                    doc_stream = api_stream;
                else
                {
                    doc_stream = GetStream(ctx, "doc");
                    doc_stream.EnsureDirectory();
                }

                // Cleaning up api.
                seq++;
                // Cleaning happens unless "pub:clean" is explicitly "false", because IsAttrTrue
                // defaults to true. Only script files of the current platform's extension are
                // deleted from the root.
                if (IsAttrTrue(ctx, "pub", "clean"))
                {
                    if ("Windows".Equals(ctx.GetInput("platform")))
                        api_stream.DeleteFiles("", "*.aspx");
                    else if ("Java".Equals(ctx.GetInput("platform")))
                        api_stream.DeleteFiles("", "*.jsp");
                }

                // After this, help cleanup defaults to on in the same way. With a shared location
                // only the "help" subfolder is wiped with "*", so API files survive; with a
                // separate location the whole document root is cleared.
                log.Log("debug", "Cleaned up api.");

                // Cleaning up help document.
                if (IsAttrTrue(ctx, "doc", "clean"))
                    doc_stream.DeleteFiles(docusesamelocation ? "help" : "", "*");

                log.Log("debug", "Cleaned up help document.");

                // Call with parameters to get output.
                MIRORELItem param = ctx.CreateItem();
                // The "rtk" attribute is forwarded to every render only when it is non-empty. The
                // same param item is reused and mutated for the section flags further down.
                if (!MIRORELUtil.IsNullOrEmpty(ctx.GetInput("rtk")))
                    param.SetAttr("rtk", ctx.GetInput("rtk"));


                // Output API.

                MIRORELItem[] items = ctx.GetFeed("appGetAPI", null);
                // Every item from this feed is used three times: to render its own script here, to
                // add its info section to api.<ext>, and to add per-service entries in the config
                // file.
                log.Log("debug", "Listed APIs.");

                // A null or empty feed skips per-API output; api.<ext> and the config are still
                // written, with no service sections.
                if ((items != null) && (items.Length > 0))
                {
                    foreach (MIRORELItem item in items)
                    {
                        string name = item.GetAttr("name");
                        string script_c = item.GetAttr("script");

                        // Both a name and script code are required to produce a standalone file;
                        // items lacking either are silently skipped.
                        if (!MIRORELUtil.IsNullOrEmpty(name) && !MIRORELUtil.IsNullOrEmpty(script_c))
                        {
                            string codefolder = MIRORELUtil.ValueOf(script_c);
                            // Renders the item's code in the target script format using the
                            // rtk-only param. The file is named after the sanitized name; for
                            // example, "orders" on Windows becomes "orders.aspx".
                            string ouput = cginteractive(ctx).RenderWithFormat(new FileItem("").GetPathOrDefault(), name, codefolder, "utf-8", script, param);
                            api_stream.WriteFile("", GetName(name) + "." + script, GetBytes(ouput));
                            log.Log("debug", "Output API: " + name + ".");
                        }
                    }
                }

                // Builds api.<ext> from four renders of "~/api.rsc" and the items, chosen by the
                // header/info/body/footer flags. The order is header, one info block per item, a
                // platform call line, then footer.
                StringBuilder export = new StringBuilder();

                param.SetAttr("header", "true");
                param.SetAttr("info", "false");
                param.SetAttr("body", "false");
                param.SetAttr("footer", "false");
                export.Append(cginteractive(ctx).RenderWithFormat(new FileItem("").GetPathOrDefault(), "~/api.rsc", "", "utf-8", script, param));

                // This info pass requires only script code; an item with an empty name still
                // contributes an info block, unlike in the first loop.
                if ((items != null) && (items.Length > 0))
                {
                    param.SetAttr("header", "false");
                    param.SetAttr("info", "true");
                    param.SetAttr("body", "false");
                    param.SetAttr("footer", "false");
                    foreach (MIRORELItem item in items)
                    {
                        string name = item.GetAttr("name");
                        string script_c = item.GetAttr("script");

                        if (!MIRORELUtil.IsNullOrEmpty(script_c))
                        {
                            string infocode = MIRORELUtil.ValueOf(script_c);
                            export.Append(cginteractive(ctx).RenderWithFormat(new FileItem("").GetPathOrDefault(), name, infocode, "utf-8", script, param));
                        }
                    }
                }

                // The appended statement differs only in casing per platform; the else branch
                // repeats the earlier platform check.
                if ("aspx".Equals(script))
                {
                    export.Append("ctx.Execute();\r\n");
                }
                else if ("jsp".Equals(script))
                {
                    export.Append("ctx.execute();\r\n");
                }
                else
                {
                    throw new MIRORELException("Publish", "Platform [" + ctx.GetInput("platform") + "] is not supported");
                }

                param.SetAttr("header", "false");
                param.SetAttr("info", "false");
                param.SetAttr("body", "false");
                param.SetAttr("footer", "true");
                export.Append(cginteractive(ctx).RenderWithFormat(new FileItem("").GetPathOrDefault(), "~/api.rsc", "", "utf-8", script, param));

                // Written as "api.aspx" or "api.jsp" at the API root.
                api_stream.WriteFile("", "api." + script, GetBytes(export.ToString()));
                log.Log("debug", "Output Service Document.");

                // Output Document

                ++seq;
                // A fresh item is used, so the rtk value and section flags from the API renders
                // are not passed to the document feed.
                MIRORELItem param2 = ctx.CreateItem();
                param2.SetAttr("publicapiurl", ctx.GetInput("publicapiurl"));

                // Each returned item describes one help file: its name, an optional type, base64
                // data and an optional subfolder.
                MIRORELItem[] resultitems = ctx.GetFeed("~/src/exportApiDocuments.mirorel", param2);
                if ((resultitems != null) && (resultitems.Length > 0))
                {
                    foreach (MIRORELItem item in resultitems)
                    {
                        // A missing type means "content". For "content", a missing "data"
                        // attribute becomes "", which decodes to a zero-length array, so an empty
                        // file is still written.
                        string type = ValueOrDefault(item.GetAttr("type"), "content");
                        string name = item.GetAttr("name");

                        if (!MIRORELUtil.IsNullOrEmpty(name))
                        {
                            byte[] data = null;

                            try
                            {
                                if ("content".Equals(type))
                                {
                                    data = Convert.FromBase64String(ValueOrDefault(item.GetAttr("data"), ""));
                                }
                                else if (!MIRORELUtil.IsNullOrEmpty(name))
                                {
                                    // For any other type, the name is treated as a source path,
                                    // its bytes are loaded, and only the file-name part is kept
                                    // for writing.
                                    data = MIRORELUtil.LoadFromSource(ctx, name);
                                    name = MIRORELUtil.GetFileName(name);
                                }
                                else
                                {
                                    ((MIRORELLogService)ctx.GetService("log.service")).Log("waring", "The name of one help page is empty.");
                                }
                            }
                            catch (Exception ex)
                            {
                                // Bad base64 or a failed load aborts the whole publish through
                                // this wrapper; the finally block still closes the writers and
                                // reports seq as 3.
                                throw new MIRORELException("Publish", MIRORELUtil.GetInnerMessage(ex), ex);
                            }

                            // Writes happen only when bytes were obtained.
                            if (data != null)
                            {
                                // Builds the target folder. With a shared location and subfolder
                                // "css" this gives "help/css"; with a separate location it gives
                                // "css".
                                string folder = "";

                                if (docusesamelocation)
                                    folder = "help";

                                string subfolder = item.GetAttr("subfolder");
                                if (!MIRORELUtil.IsNullOrEmpty(subfolder))
                                    folder = (folder + "/" + subfolder);

                                // The stored name is sanitized, but the subfolder is passed to the
                                // writer as given.
                                doc_stream.WriteFile(folder, GetName(name), data);
                            }
                        }
                    }
                }

                ++seq;
                log.Log("debug", "Output help document.");

                // Output Config.

                // List appusers and applogs.
                ArrayList userNames = new ArrayList();
                // A user database type and connection are mandatory; the distinct provider type
                // names gathered below decide the DbProviderFactories entries and which driver
                // files get copied.
                string userdbtype = ctx.GetInput("userdbtype");
                string userdbconn = ctx.GetInput("userdbconn");

                if (MIRORELUtil.IsNullOrEmpty(userdbtype) || MIRORELUtil.IsNullOrEmpty(userdbconn))
                    throw new MIRORELException("generateAspConfig", "User database is required.");

                if (!userNames.Contains(userdbtype))
                    userNames.Add(userdbtype);

                string logdbtype = ctx.GetInput("logdbtype");
                string logdbconn = ctx.GetInput("logdbconn");

                // A missing log database falls back to the user database only when "useuserdb"
                // parses as true; otherwise the run fails here with seq at 4.
                if (MIRORELUtil.IsNullOrEmpty(logdbtype) || MIRORELUtil.IsNullOrEmpty(logdbconn))
                {

                    if (!ToBoolean(ctx.GetInput("useuserdb"), false))
                        throw new MIRORELException("generateAspConfig", "Log database is required.");

                    logdbtype = userdbtype;
                    logdbconn = userdbconn;
                }

                if (!userNames.Contains(logdbtype))
                    userNames.Add(logdbtype);

                MIRORELItem[] connections;
                // Each connection's "providername" joins the distinct set, so a provider used both
                // by the user database and a connection is listed once.
                connections = ctx.GetFeed("appGetConnections", null);
                log.Log("debug", "List connections.");

                foreach (MIRORELItem connection in connections)
                {
                    if (!userNames.Contains(connection.GetAttr("providername")))
                        userNames.Add(connection.GetAttr("providername"));
                }


                // Windows gets Web.Config at the root; Java gets web.xml under WEB-INF. The
                // argument order differs between the two generators and matches each signature.
                if ("Windows".Equals(ctx.GetInput("platform")))
                {
                    string s = GencfgfileAspConfig(ctx, items, connections, userdbtype, userdbconn, logdbtype, logdbconn, userNames);
                    api_stream.WriteFile("", "Web.Config", GetBytes(s));
                }
                else if ("Java".Equals(ctx.GetInput("platform")))
                {
                    string s = GencfgfileWebXml(ctx, items, connections, userdbconn, logdbconn, userdbtype, logdbtype, userNames);
                    api_stream.WriteFile("WEB-INF", "web.xml", GetBytes(s));

                }
                else
                {
                    throw new MIRORELException("Publish", "Platform [" + ctx.GetInput("platform") + "] is not supported");
                }

                log.Log("debug", "Output config file.");


                // Output dependencies

                if ("Windows".Equals(ctx.GetInput("platform")))
                {
                    // Fixed runtime files are copied from the app_data publish folder first, then
                    // driver files for each distinct provider name.
                    var filePath = ctx.MapPath("~/app_data/publish/WelviVel.dll");
                    api_stream.WriteFile("bin", "WelviVel.dll", MIRORELUtil.LoadFromSource(ctx, filePath));

                    filePath = ctx.MapPath("~/app_data/publish/Global.asax");
                    api_stream.WriteFile("", "Global.asax", MIRORELUtil.LoadFromSource(ctx, filePath));

                    // Names are compared case-sensitively and only three values are matched, so
                    // other providers, such as "Microsoft SQL Server", get no driver files here.
                    foreach (var userName in userNames)
                    {
                        if ("SQLite".Equals(userName))
                        {
                            filePath = ctx.MapPath("~/app_data/publish/System.Data.SQLite.dll");
                            api_stream.WriteFile("bin", "System.Data.SQLite.dll", MIRORELUtil.LoadFromSource(ctx, filePath));
                            // The native SQLite interop library is copied for both x86 and x64
                            // under matching bin subfolders.
                            filePath = ctx.MapPath("~/app_data/publish/x86/SQLite.Interop.dll");
                            api_stream.WriteFile("bin/x86", "SQLite.Interop.dll", MIRORELUtil.LoadFromSource(ctx, filePath));
                            filePath = ctx.MapPath("~/app_data/publish/x64/SQLite.Interop.dll");
                            api_stream.WriteFile("bin/x64", "SQLite.Interop.dll", MIRORELUtil.LoadFromSource(ctx, filePath));

                        }
                        else if ("MySQL".Equals(userName))
                        {
                            filePath = ctx.MapPath("~/app_data/publish/System.Data.CData.MySQL.dll");
                            api_stream.WriteFile("bin", "System.Data.CData.MySQL.dll", MIRORELUtil.LoadFromSource(ctx, filePath));

                        }
                        else if ("PostgreSQL".Equals(userName))
                        {
                            filePath = ctx.MapPath("~/app_data/publish/Npgsql.dll");
                            api_stream.WriteFile("bin", "Npgsql.dll", MIRORELUtil.LoadFromSource(ctx, filePath));
                        }
                    }
                }

                else if ("Java".Equals(ctx.GetInput("platform")))
                {
                    // The Java layout puts every library under WEB-INF/lib, following the same
                    // exact-name provider matching as the Windows branch.
                    var filePath = ctx.MapPath("~/app_data/publish/welvivel.jar");
                    api_stream.WriteFile("WEB-INF/lib", "welvivel.jar", MIRORELUtil.LoadFromSource(ctx, filePath));

                    foreach (var userName in userNames)
                    {
                        if ("SQLite".Equals(userName))
                        {
                            filePath = ctx.MapPath("~/app_data/publish/sqlitejdbc.jar");
                            api_stream.WriteFile("WEB-INF/lib", "sqlitejdbc.jar", MIRORELUtil.LoadFromSource(ctx, filePath));

                        }
                        else if ("MySQL".Equals(userName))
                        {
                            filePath = ctx.MapPath("~/app_data/publish/cdata.jdbc.mysql.jar");
                            api_stream.WriteFile("WEB-INF/lib", "cdata.jdbc.mysql.jar", MIRORELUtil.LoadFromSource(ctx, filePath));

                        }
                        else if ("PostgreSQL".Equals(userName))
                        {
                            filePath = ctx.MapPath("~/app_data/publish/postgresql-9.0-801.jdbc3.jar");
                            api_stream.WriteFile("WEB-INF/lib", "postgresql-9.0-801.jdbc3.jar", MIRORELUtil.LoadFromSource(ctx, filePath));
                        }
                    }
                }
                else
                {
                    throw new MIRORELException("Publish", "Platform [" + ctx.GetInput("platform") + "] is not supported");
                }

                ++seq;
                log.Log("debug", "Output dependence.");
            }
            finally
            {
                // Close failures are swallowed, so they neither replace an exception already in
                // flight nor stop "result" from being set.
                try
                {
                    if (api_stream != null)
                        api_stream.Close();
                }
                catch (Exception)
                {
                }

                try
                {
                    // When the two references are the same writer, it was already closed above and
                    // is skipped here.
                    if ((doc_stream != null) && (doc_stream != api_stream))
                        doc_stream.Close();
                }
                catch (Exception)
                {
                }

                // Reports the stage reached as a string and pushes the output item, on success and
                // failure alike.
                ctx.SetOutput("result", MIRORELUtil.ToStr(seq));
                ctx.PushItem();
            }
        }

        /// <summary>
        /// Builds Web.Config in this order: the fixed base fragment, one allow-all location per
        /// named service, provider factories, the AppUsers/AppLogs connection strings, filtered
        /// settings and connections as app settings.
        /// </summary>
        private string GencfgfileAspConfig(MIRORELContext ctx, MIRORELItem[] services, MIRORELItem[] connections, String appusertype, String appuserconn, String applogtype, String applogconn, ArrayList userNames)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<configuration>\r\n");
            sb.Append(WebConfigRuleTransfer());


            if ((services != null) && (services.Length > 0))
            {
                foreach (var service in services)
                {
                    var servicename = service.GetAttr("name");
                    if (!MIRORELUtil.IsNullOrEmpty(servicename))
                    {
                        // This overrides the root-level deny for each service page; for example,
                        // service "orders" gets location "orders.aspx".
                        sb.Append("  <location path=\"" + servicename + ".aspx\">\r\n");
                        sb.Append("    <system.web>\r\n");
                        sb.Append("      <authorization>\r\n");
                        sb.Append("        <allow users=\"*\" />\r\n");
                        sb.Append("      </authorization>\r\n");
                        sb.Append("    </system.web>\r\n");
                        sb.Append("  </location>\r\n");
                    }
                }
            }

            sb.Append("  <system.data>\r\n");
            sb.Append("    <DbProviderFactories>\r\n");
            foreach (var userName in userNames)
            {
                if ("SQLite".Equals(userName))
                {
                    // Each provider is removed before it is added, so the add does not collide
                    // with a registration of the same invariant inherited from a parent
                    // configuration.
                    sb.Append("      <remove invariant=\"System.Data.SQLite\"/>\r\n");
                    sb.Append("      <add name=\"SQLite Data Provider\" invariant=\"System.Data.SQLite\" description=\".Net Framework Data Provider for SQLite\" type=\"System.Data.SQLite.SQLiteFactory, System.Data.SQLite\" />\r\n");
                }
                if ("MySQL".Equals(userName))
                {
                    sb.Append("      <remove invariant=\"System.Data.CData.MySQL\"/>\r\n");
                    sb.Append("      <add name=\"CData ADO.NET Provider for MySQL 2016\" invariant=\"System.Data.CData.MySQL\" description=\"CData ADO.NET Provider for MySQL 2016\" type=\"System.Data.CData.MySQL.MySQLProviderFactory, System.Data.CData.MySQL\" />\r\n");
                }
                if ("PostgreSQL".Equals(userName))
                {
                    sb.Append("      <remove invariant=\"Npgsql\"/>\r\n");
                    sb.Append("      <add name=\"Npgsql Data Provider\" invariant=\"Npgsql\" description=\".Net Data Provider for PostgreSQL\" type=\"Npgsql.NpgsqlFactory, Npgsql\" />\r\n");
                }
            }
            sb.Append("    </DbProviderFactories>\r\n");
            sb.Append("  </system.data>\r\n");

            sb.Append("  <connectionStrings>\r\n");
            // Provider types are mapped to ADO.NET invariant names; connection strings are escaped
            // for use inside the attribute value.
            sb.Append("    <add name=\"AppUsers\" " + "providerName=\"" + TransCSDataProviderName("Windows", appusertype) + "\" connectionString=\"" + MIRORELUtil.Escape(appuserconn) + "\"/>\r\n");
            sb.Append("    <add name=\"AppLogs\" " + "providerName=\"" + TransCSDataProviderName("Windows", applogtype) + "\" connectionString=\"" + MIRORELUtil.Escape(applogconn) + "\"/>\r\n");
            sb.Append("  </connectionStrings>\r\n");

            sb.Append("  <appSettings>\r\n");

            MIRORELLanguageService globalLanguage = (MIRORELLanguageService)(cginteractive(ctx).GetService("language.service"));
            // Reads the "_settings" item filled by PreparePub. Deployment keys and the
            // "pub_"/"doc_" copies are filtered out, so keys such as "publicapiurl" become app
            // settings.
            MIRORELItem settings = globalLanguage.GetItem("_settings");

            var attrs = settings.ListAttrs();

            foreach (string attrKey in attrs)
            {
                // This list matches InAttrIgnoreList. Exact keys are compared case-sensitively,
                // and the two prefixes are compared after lowercasing.
                if ("platform".Equals(attrKey) || "docusesamelocation".Equals(attrKey) || "userdbtype".Equals(attrKey) || "userdbconn".Equals(attrKey) || "useuserdb".Equals(attrKey) || "logdbtype".Equals(attrKey) || "logdbconn".Equals(attrKey) || attrKey.ToLower().StartsWith("pub_") || attrKey.ToLower().StartsWith("doc_"))
                    continue;
                else
                {
                    var attrValue = settings.GetAttr(attrKey);
                    sb.Append("    <add key=\"" + MIRORELUtil.Escape(attrKey) + "\" value=\"" + MIRORELUtil.Escape(attrValue) + "\" />\n");
                }
            }


            if ((connections != null) && (connections.Length > 0))
            {
                foreach (var item in connections)
                {
                    // On Windows the connection string comes back unchanged, so a value looks like
                    // "SQLite|Data Source=x.db".
                    var connType = TransCSConnType(item.GetAttr("providername"), item.GetAttr("connectionstring"), "Windows");

                    sb.Append("    <add key=\"" + item.GetAttr("name") + "\" value=\"" + item.GetAttr("providername") + "|" + MIRORELUtil.Escape(connType) + "\" />\n");
                }
            }

            sb.Append("  </appSettings>\r\n");
            sb.Append("</configuration>");

            var configfileContent = sb.ToString();

            return configfileContent;
        }

        /// <summary>
        /// Builds web.xml (servlet 2.5 schema) in this order: the base fragment, the api servlet,
        /// one servlet per named service, a resource collection, connection strings, filtered
        /// settings and connections as context params.
        /// </summary>
        private string GencfgfileWebXml(MIRORELContext ctx, MIRORELItem[] services, MIRORELItem[] connections, String appuserconn, String applogconn, String appusertype, String applogtype, ArrayList userNames)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<web-app xmlns=\"http://java.sun.com/xml/ns/javaee\"\n");
            sb.Append("         xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\n");
            sb.Append("         xsi:schemaLocation=\"http://java.sun.com/xml/ns/javaee http://java.sun.com/xml/ns/javaee/web-app_2_5.xsd\"\n");
            sb.Append("         version=\"2.5\">\n");

            sb.Append(WebXmlRuleTransfer());
            // Maps api.jsp and any path below it to a single servlet named "api".
            sb.Append("  <servlet>\n");
            sb.Append("    <display-name>api</display-name>\n");
            sb.Append("    <servlet-name>api</servlet-name>\n");
            sb.Append("    <jsp-file>/api.jsp</jsp-file>\n");
            sb.Append("  </servlet>\n");
            sb.Append("  <servlet-mapping>\n");
            sb.Append("    <servlet-name>api</servlet-name>\n");
            sb.Append("    <url-pattern>/api.jsp/*</url-pattern>\n");
            sb.Append("  </servlet-mapping>\n");

            if ((services != null) && (services.Length > 0))
            {
                foreach (var service in services)
                {
                    var servicename1 = service.GetAttr("name");
                    if (!MIRORELUtil.IsNullOrEmpty(servicename1))
                    {
                        // The escaped name is used in every element, so the servlet name, the JSP
                        // file and the URL pattern stay consistent.
                        var servicename = MIRORELUtil.Escape(servicename1);

                        sb.Append("  <servlet>\n");
                        sb.Append("    <display-name>" + servicename + "</display-name>\n");
                        sb.Append("    <servlet-name>" + servicename + "</servlet-name>\n");
                        sb.Append("    <jsp-file>/" + servicename + ".jsp</jsp-file>\n");
                        sb.Append("  </servlet>\n");
                        sb.Append("  <servlet-mapping>\n");
                        sb.Append("    <servlet-name>" + servicename + "</servlet-name>\n");
                        sb.Append("    <url-pattern>/" + servicename + ".jsp/*</url-pattern>\n");
                        sb.Append("  </servlet-mapping>\n");
                    }
                }
            }

            // No auth-constraint element is emitted. Under the servlet specification, this leaves
            // the listed patterns reachable without authentication.
            sb.Append("  <security-constraint>\n");
            sb.Append("    <display-name>CData Public Area</display-name>\n");
            sb.Append("    <web-resource-collection>\n");
            sb.Append("      <web-resource-name>Public Resource</web-resource-name>\n");
            sb.Append("      <url-pattern>/api</url-pattern>\n");
            sb.Append("      <url-pattern>/api/*</url-pattern>\n");
            sb.Append("      <url-pattern>/api.jsp</url-pattern>\n");
            sb.Append("      <url-pattern>/api.jsp/*</url-pattern>\n");
            sb.Append("      <url-pattern>/api.rsc</url-pattern>\n");
            sb.Append("      <url-pattern>/api.rsc/*</url-pattern>\n");

            if ((services != null) && (services.Length > 0))
            {
                foreach (var service in services)
                {
                    if (!MIRORELUtil.IsNullOrEmpty(service.GetAttr("name")))
                    {
                        var servicename = MIRORELUtil.Escape(service.GetAttr("name"));

                        sb.Append("      <url-pattern>/" + servicename + ".jsp</url-pattern>\n");
                        sb.Append("      <url-pattern>/" + servicename + ".jsp/*</url-pattern>\n");
                    }
                }
            }

            sb.Append("    </web-resource-collection>\n");
            sb.Append("  </security-constraint>\n");

            // Only the connection strings are passed here; the database types are not written to
            // web.xml.
            sb.Append("  <context-param>\n");
            sb.Append("    <param-name>APP_USERS</param-name>\n");
            sb.Append("    <param-value>" + MIRORELUtil.Escape(appuserconn) + "</param-value>\n");
            sb.Append("  </context-param>\n");
            sb.Append("  <context-param>\n");
            sb.Append("    <param-name>APP_LOGS</param-name>\n");
            sb.Append("    <param-value>" + MIRORELUtil.Escape(applogconn) + "</param-value>\n");
            sb.Append("  </context-param>\n");

            MIRORELLanguageService globalLanguage = (MIRORELLanguageService)(cginteractive(ctx).GetService("language.service"));
            MIRORELItem settings = globalLanguage.GetItem("_settings");
            var attrs = settings.ListAttrs();

            foreach (string attrKey in attrs)
            {
                // Empty keys are skipped as well as the deployment keys handled by
                // InAttrIgnoreList.
                if (MIRORELUtil.IsNullOrEmpty(attrKey) || InAttrIgnoreList(attrKey))
                    continue;

                var attrValue = settings.GetAttr(attrKey);

                sb.Append("  <context-param>\n");
                sb.Append("    <param-name>" + MIRORELUtil.Escape(attrKey) + "</param-name>\n");
                sb.Append("    <param-value>" + MIRORELUtil.Escape(attrValue) + "</param-value>\n");
                sb.Append("  </context-param>\n");
            }

            if ((connections != null) && (connections.Length > 0))
            {
                foreach (var item in connections)
                {
                    // The connection string is rebuilt in the Java driver's format, and the
                    // provider name and the result are escaped separately around the "|"
                    // separator.
                    var connType = TransCSConnType(item.GetAttr("providername"), item.GetAttr("connectionstring"), "Java");

                    sb.Append("  <context-param>\n");
                    sb.Append("    <param-name>" + MIRORELUtil.Escape(item.GetAttr("name")) + "</param-name>\n");
                    sb.Append("    <param-value>" + MIRORELUtil.Escape(item.GetAttr("providername")) + "|" + MIRORELUtil.Escape(connType) + "</param-value>\n");
                    sb.Append("  </context-param>\n");
                }
            }

            sb.Append("</web-app>");

            var configfileContent = sb.ToString();

            return configfileContent;
        }

        /// <summary>
        /// Replaces every character the host OS forbids in file names with '_'. '/' is always
        /// replaced, so "a/b" becomes "a_b". Which other characters are replaced, such as ':',
        /// depends on the OS running the publish.
        /// </summary>
        private string GetName(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }

            return name;
        }

        /// <summary>
        /// Returns the fixed Web.Config body. It probes "bin" for assemblies, denies all users at
        /// the root and re-allows api.rsc, api.aspx, api and help. It also registers the
        /// request-rewriter module and raises limits to maxRequestLength 2097151 KB and
        /// executionTimeout 21600 s, which is six hours.
        /// </summary>
        private static string WebConfigRuleTransfer()
        {
            String webConfigContent = "  <runtime>\r\n" +
    "    <assemblyBinding xmlns=\"urn:schemas-microsoft-com:asm.v1\">\r\n" +
    "      <probing privatePath=\"bin\" />\r\n" +
    "    </assemblyBinding>\r\n" +
    "  </runtime>\r\n" +
    "  <system.web>\r\n" +
    "    <machineKey validationKey=\"AutoGenerate,IsolateApps\" decryptionKey=\"AutoGenerate,IsolateApps\" validation=\"3DES\" decryption=\"3DES\" />\r\n" +
    "    <!--  This allows very large, slow requests to be processed. -->    \r\n" +
    "    <httpRuntime maxRequestLength=\"2097151\" executionTimeout=\"21600\" />\r\n" +
    "    <authorization>    \r\n" +
    "      <deny users=\"*\" />\r\n" +
    "    </authorization>  \r\n" +
    "  </system.web>\r\n" +
    "  <system.webServer>\r\n" +
    "    <handlers>\r\n" +
    "      <remove name=\"WebDAV\" />\r\n" +
    "    </handlers>\r\n" +
    "    <validation validateIntegratedModeConfiguration=\"false\" />\r\n" +
    "    <modules>\r\n" +
    "      <remove name=\"WebDAVModule\" />\r\n" +
    "      <remove name=\"ScriptModule-4.0\" />\r\n" +
    "      <add name=\"APIModule\" type=\"CData.ApiRequestRewriter\" />\r\n" +
    "    </modules>\r\n" +
    "    <directoryBrowse enabled=\"false\" />\r\n" +
    "    <httpErrors existingResponse=\"PassThrough\">\r\n" +
    "        <clear />\r\n" +
    "    </httpErrors>\r\n" +
    "  <staticContent>\r\n" +
    "      <remove fileExtension=\".woff\" />\r\n" +
    "      <mimeMap fileExtension=\".woff\" mimeType=\"application/x-font-woff\"/>\r\n" +
    "      <remove fileExtension=\".woff2\" />\r\n" +
    "      <mimeMap fileExtension=\".woff2\" mimeType=\"application/x-font-woff\"/>\r\n" +
    "    </staticContent>\r\n" +
    "  </system.webServer>\r\n" +
    "  <location path=\"api.rsc\">\r\n" +
    "    <system.web>\r\n" +
    "      <authorization>\r\n" +
    "        <allow users=\"*\" />\r\n" +
    "      </authorization>\r\n" +
    "    </system.web>\r\n" +
    "  </location>\r\n" +
    "  <location path=\"api.aspx\">\r\n" +
    "    <system.web>\r\n" +
    "      <authorization>\r\n" +
    "        <allow users=\"*\" />\r\n" +
    "      </authorization>\r\n" +
    "    </system.web>\r\n" +
    "  </location>\r\n" +
    "  <location path=\"api\">\r\n" +
    "    <system.web>\r\n" +
    "      <authorization>\r\n" +
    "        <allow users=\"*\" />\r\n" +
    "      </authorization>\r\n" +
    "    </system.web>\r\n" +
    "  </location>\r\n" +
    "  <location path=\"help\">\r\n" +
    "    <system.web>\r\n" +
    "      <authorization>\r\n" +
    "        <allow users=\"*\" />\r\n" +
    "      </authorization>\r\n" +
    "    </system.web>\r\n" +
    "  </location>\r\n";

            return webConfigContent;
        }

        private static string WebXmlRuleTransfer()
        {
            String webXmlContent = "  <description>\n" +
    "    CData API Server Publish\n" +
    "  </description>\n" +
    "  <display-name>Publish</display-name>\n" +
    "  <listener>\n" +
    "    <listener-class>\n" +
    "      melmetro.JavaWebStart\n" +
    "    </listener-class>\n" +
    "  </listener>\n" +
    "\n" +
    "  <filter>\n" +
    "    <filter-name>ApiRequestRewriter</filter-name>\n" +
    "    <filter-class>cdata.ApiRequestRewriter</filter-class>\n" +
    "  </filter>\n" +
    "\n" +
    "  <filter-mapping>\n" +
    "    <filter-name>ApiRequestRewriter</filter-name>\n" +
    "    <url-pattern>/*</url-pattern>\n" +
    "    <dispatcher>REQUEST</dispatcher>\n" +
    "    <dispatcher>FORWARD</dispatcher>\n" +
    "  </filter-mapping>\n" +
    "\n";

            return webXmlContent;
        }


        /// <summary>
        /// Maps a database type to a Windows invariant name or a Java driver class, matching
        /// case-insensitively; for example, "postgresql" becomes "Npgsql" on Windows and
        /// "org.postgresql.Driver" on Java. Unknown types or platforms are returned unchanged.
        /// </summary>
        private static string TransCSDataProviderName(string platform, string csdpname)
        {
            if ("Windows".Equals(platform))
            {
                if ("MySQL".Equals(csdpname, StringComparison.OrdinalIgnoreCase))
                    csdpname = "System.Data.CData.MySQL";
                else if ("SQLite".Equals(csdpname, StringComparison.OrdinalIgnoreCase))
                    csdpname = "System.Data.SQLite";
                else if ("Microsoft SQL Server".Equals(csdpname, StringComparison.OrdinalIgnoreCase))
                    csdpname = "System.Data.SqlClient";
                else if ("Oracle Database".Equals(csdpname, StringComparison.OrdinalIgnoreCase))
                    csdpname = "Oracle.DataAccess.Client";
                else if ("PostgreSQL".Equals(csdpname, StringComparison.OrdinalIgnoreCase))
                    csdpname = "Npgsql";
                else if ("DB2".Equals(csdpname, StringComparison.OrdinalIgnoreCase))
                    csdpname = "IBM.Data.DB2";
            }
            else if ("Java".Equals(platform))
            {
                if ("MySQL".Equals(csdpname, StringComparison.OrdinalIgnoreCase))
                    csdpname = "cdata.jdbc.mysql.MySQLDriver";
                else if ("SQLite".Equals(csdpname, StringComparison.OrdinalIgnoreCase))
                    csdpname = "org.sqlite.JDBC";
                else if ("Microsoft SQL Server".Equals(csdpname, StringComparison.OrdinalIgnoreCase))
                    csdpname = "com.microsoft.sqlserver.jdbc.SQLServerDriver";
                else if ("Oracle Database".Equals(csdpname, StringComparison.OrdinalIgnoreCase))
                    csdpname = "oracle.jdbc.OracleDriver";
                else if ("PostgreSQL".Equals(csdpname, StringComparison.OrdinalIgnoreCase))
                    csdpname = "org.postgresql.Driver";
                else if ("DB2".Equals(csdpname, StringComparison.OrdinalIgnoreCase))
                    csdpname = "com.ibm.db2.jcc.DB2Driver";
            }

            return csdpname;
        }

        /// <summary>
        /// For Java only, the string is parsed with the driver found by the Windows name and
        /// rebuilt with the driver found by the Java name; the numeric arguments are passed as they
        /// stand. If either lookup returns null, or the platform is not Java, the original string
        /// is returned.
        /// </summary>
        private static string TransCSConnType(string csDataProviderName, string connectionString, string platform)
        {
            if ("Java".Equals(platform))
            {
                DriverInfo csDataProviderDef = DriverInfo.FindDriver(null, 2, TransCSDataProviderName("Windows", csDataProviderName));
                DriverInfo csOption = DriverInfo.FindDriver(null, 1, TransCSDataProviderName("Java", csDataProviderName));

                if ((csDataProviderDef != null) && (csOption != null))
                {
                    TypedHashtable<string, string> options = csDataProviderDef.ParseConnectionUrl(connectionString, null, 1);

                    if ("Oracle Database".Equals(csDataProviderName, StringComparison.OrdinalIgnoreCase))
                        options.Put("Host", options.Get2("Server"));

                    return csOption.BuildConnectionString(options, "", 1, null);
                }
            }

            return connectionString;
        }

        /// <summary>
        /// Joins prefix and name with ':'; for example, ("pub", "path") reads the "pub:path" input.
        /// </summary>
        private static String GetAttr(MIRORELContext ctx, string prefix, string name)
        {
            return ctx.GetInput(prefix + ":" + name);
        }

        /// <summary>
        /// A missing or unparsable value counts as true.
        /// </summary>
        private static bool IsAttrTrue(MIRORELContext ctx, string prefix, string name)
        {
            return ToBoolean(GetAttr(ctx, prefix, name), true);
        }

        /// <summary>
        /// bool.TryParse accepts "true"/"false" in any case with surrounding spaces; null, "" or
        /// "yes" fall back to the default.
        /// </summary>
        private static bool ToBoolean(string value, bool defaultValue)
        {
            bool result;
            if (bool.TryParse(value, out result))
                return result;

            return defaultValue;
        }

        /// <summary>
        /// Null and empty values both give the default.
        /// </summary>
        private static string ValueOrDefault(string value, string defaultValue)
        {
            if (string.IsNullOrEmpty(value))
                return defaultValue;

            return value;
        }

        /// <summary>
        /// Any method other than "localFolder", including a missing one or "ftp", throws; nothing
        /// is opened before the check.
        /// </summary>
        private static IOutputPackage GetStream(MIRORELContext ctx, string prefix)
        {
            string method = GetAttr(ctx, prefix, "method");
            IOutputPackage out_stream;
            if ("localFolder".Equals(method))
            {
                out_stream = new FileSystemWriter(GetAttr(ctx, prefix, "path"));
            }
            else
            {
                throw new MIRORELException("publish", "Publish Method [" + method + "] is not supported.");
            }
            return out_stream;
        }

        /// <summary>
        /// Copies the platform, every "pub:*" and "doc:*" input and the database inputs into the
        /// shared "_settings" item. Colons become underscores, so "pub:path" is stored as
        /// "pub_path"; these are the keys the config generators later filter by prefix.
        /// </summary>
        private static void PreparePub(MIRORELContext ctx)
        {
            MIRORELLanguageService globalLanguage = (MIRORELLanguageService)(cginteractive(ctx).GetService("language.service"));
            MIRORELItem globalSettings = globalLanguage.GetItem("_settings");
            globalSettings.SetAttr("platform", ctx.GetInput("platform"));

            string[] pubparams = ctx.GetInputItem().ListAttrs("pub:*");

            if (pubparams != null)
            {
                foreach (string pubparam in pubparams)
                {
                    if (!MIRORELUtil.IsNullOrEmpty(pubparam))
                    {
                        var pubvalue = ctx.GetInput(pubparam);
                        globalSettings.SetAttr(MIRORELUtil.str_replace(pubparam, ":", "_"), pubvalue);
                    }
                }
            }

            globalSettings.SetAttr("docusesamelocation", ctx.GetInput("docusesamelocation"));
            globalSettings.SetAttr("publicapiurl", ctx.GetInput("publicapiurl"));

            string[] docparams = ctx.GetInputItem().ListAttrs("doc:*");

            if (docparams != null)
            {
                foreach (string docparam in docparams)
                {
                    if (!MIRORELUtil.IsNullOrEmpty(docparam))
                    {
                        var docvalue = ctx.GetInput(docparam);
                        globalSettings.SetAttr(MIRORELUtil.str_replace(docparam, ":", "_"), docvalue);
                    }
                }
            }

            globalSettings.SetAttr("userdbtype", ctx.GetInput("userdbtype"));
            globalSettings.SetAttr("userdbconn", ctx.GetInput("userdbconn"));
            globalSettings.SetAttr("useuserdb", ctx.GetInput("useuserdb"));
            globalSettings.SetAttr("logdbtype", ctx.GetInput("logdbtype"));
            globalSettings.SetAttr("logdbconn", ctx.GetInput("logdbconn"));
        }

        /// <summary>
        /// Casts the context to OperationContext; any other context type throws
        /// InvalidCastException.
        /// </summary>
        private static RequestContext cginteractive(MIRORELContext ctx)
        {
            return ((OperationContext)ctx).GetSource();
        }

        /// <summary>
        /// Returns true for deployment-only keys so they stay out of web.xml. "publicapiurl" is not
        /// in the list and is therefore emitted.
        /// </summary>
        private static bool InAttrIgnoreList(string attrKey)
        {
            if (!MIRORELUtil.IsNullOrEmpty(attrKey))
            {
                if ("platform".Equals(attrKey) || "docusesamelocation".Equals(attrKey) || "userdbtype".Equals(attrKey) || "userdbconn".Equals(attrKey) || "useuserdb".Equals(attrKey) || "logdbtype".Equals(attrKey) || "logdbconn".Equals(attrKey) || attrKey.ToLower().StartsWith("pub_") || attrKey.ToLower().StartsWith("doc_"))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Logs every value of every input attribute, including repeated ones. A value is masked as
        /// "***" when its key contains "password" or "conn" in any case, for example "pub:password"
        /// or "userdbconn". Nothing is logged when there are no attributes.
        /// </summary>
        private static void TraceSettings(MIRORELItem ri, MIRORELLogService log)
        {
            StringBuilder sb = new StringBuilder();

            string[] attrs = ri.ListAttrs();
            if (attrs != null && attrs.Length > 0)
            {
                sb.Append("Publish Settings: ");
                foreach (String attrKey in attrs)
                {
                    for (int i = 0; i < ri.GetAttrCount(attrKey); i++)
                    {
                        string attrValue = ri.GetAttr(attrKey, i);
                        if (IsSecretKey(attrKey))
                            attrValue = "***";
                        sb.Append(attrKey).Append("=").Append(attrValue).Append(";");
                    }
                }
            }

            if (sb.Length > 0)
                log.Log("debug", sb.ToString());
        }

        /// <summary>
        /// Uses substring matching on the lowercased key, so any key containing "conn" is masked,
        /// including "logdbconn".
        /// </summary>
        private static bool IsSecretKey(string attrKey)
        {
            if (string.IsNullOrEmpty(attrKey))
                return false;

            string key = attrKey.ToLower();
            return key.Contains("password") || key.Contains("conn");
        }

        /// <summary>
        /// A null input stays null; otherwise the text is encoded as UTF-8 before it is written.
        /// </summary>
        private static byte[] GetBytes(string doctext)
        {
            if (doctext == null)
                return null;

            return MIRORELUtil.GetBytes(doctext, "utf-8");
        }
    }
}
