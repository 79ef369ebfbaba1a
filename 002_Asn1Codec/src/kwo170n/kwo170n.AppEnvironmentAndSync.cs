/*
 * Keeps process-wide application settings in static fields and runs database commands through the
 * operation context. AppEnvironment reads three named connection strings from configuration and
 * resolves the data, api, admin and database directories, all under one lock. Any failures are
 * collected as text and sent to the log service when a log target exists. Three formatter classes
 * parse an OData $filter string and report the operator, value or presence of a named column.
 * SyncDatabase builds a parameter item for a command, adjusts SQLite connection strings, and
 * dispatches a "db"-prefixed command whose callback items SyncResultCollector gathers into an
 * array. LockFile derives a ".lock" path from a directory and file name and returns it only when
 * the steps on it succeed.
 */
using System;
using System.IO;
using System.Collections;
using System.Net.Sockets;
using System.Management;
using System.Data.Common;
using System.Data.OleDb;
using MelmeTro;
using Microsoft.VisualBasic;
using System.Configuration;
using System.Security;
using System.Web.Configuration;
using System.Runtime.InteropServices;
namespace kwo170n
{
    /// <summary>
    /// Static holder for configuration that is resolved once per process and re-resolved only when
    /// CheckInitAndStart is called with force set to true. Callers should run CheckInitAndStart
    /// before using the getters, because every field starts as null.
    /// </summary>
    internal sealed class AppEnvironment
    {
        private const int RELATIVE_PATH_DB = 0;

        private const int RELATIVE_PATH_LOGS = 1;

        private const int RELATIVE_PATH_USERS = 2;

        private const int RELATIVE_PATH_ALL = 3;

        /// <summary>
        /// Guards CheckInitAndStart and ManualSetConnection so that initialisation and manual
        /// overrides of the connection arrays do not interleave.
        /// </summary>
        private static object synclock = new object();

        private static string dirApiData = null;

        private static string dirApiVDS = null;

        private static string dirAdminApi = null;

        private static string dirDb = null;

        /// <summary>
        /// Set only when the fallback data directory cannot be resolved. Nothing in this class
        /// resets it, so once it is set, GetAppDataDir and GetDbDir keep throwing it, even after a
        /// forced re-initialisation.
        /// </summary>
        private static ua exInit = null;

        /// <summary>
        /// Configuration connection-string names. An entry's position is the slot index used in
        /// clientDb and serverDb: 0 is the application database, 1 the logs database and 2 the
        /// users database.
        /// </summary>
        private static string[] dbNames = new string[3]
        {
            "AppDb",
            "AppLogs",
            "AppUsers"
        };

        /// <summary>
        /// Holds the provider name read from configuration for each slot.
        /// </summary>
        private static string[] clientDb = new string[3];

        /// <summary>
        /// Holds the connection string read from configuration for each slot. Both arrays stay null
        /// for a name that is missing from configuration.
        /// </summary>
        private static string[] serverDb = new string[3];

        /// <summary>
        /// Throws the stored initialisation error instead of returning a path when resolving the
        /// fallback data directory failed.
        /// </summary>
        public static string GetAppDataDir()
        {
            if (exInit != null)
            {
                throw exInit;
            }
            return dirApiData;
        }

        public static string GetApiDir()
        {
            return dirApiVDS;
        }

        public static string GetAdminApiDir()
        {
            return dirAdminApi;
        }

        public static string GetDbDir()
        {
            if (exInit != null)
            {
                throw exInit;
            }
            return dirDb;
        }

        /// <summary>
        /// The Provider getters read clientDb, which stores ProviderName. The Connection getters
        /// read serverDb, which stores ConnectionString.
        /// </summary>
        public static string GetAppDbProvider()
        {
            return clientDb[0];
        }

        public static string GetAppDbConnection()
        {
            return serverDb[0];
        }

        public static string GetLogsDbProvider()
        {
            return clientDb[1];
        }

        public static string GetLogsDbConnection()
        {
            return serverDb[1];
        }

        public static string GetUsersDbProvider()
        {
            return clientDb[2];
        }

        public static string GetUsersDbConnection()
        {
            return serverDb[2];
        }

        /// <summary>
        /// Derives an installation directory from the application root that request.Rc resolves for
        /// "~". It calls StringTools.Z on the result whenever StringTools.Kj rejects it, and then
        /// returns it.
        /// </summary>
        public static string GetInstallDir(IOperationContext request)
        {
            string rootPath = request.Rc("~");
            // When FRC.F matches the root path against a backslash or a forward slash, Rpj.t
            // shortens the path, using a length one less than aR.h reports, before the directory
            // is derived from it.
            if (FRC.F<string, string>(rootPath, "\\", 532, 558) || FRC.F<string, string>(rootPath, "/", 856, 866))
            {
                rootPath = Rpj.t<string>(rootPath, 0, aR.h<string>(rootPath, 'ʔ', '˱') - 1, 907, 'Γ');
            }
            string installDir = Ekp.K<FileSystemInfo>(QS.x<string>(rootPath, 129, '´'), 878, 841);
            if (!StringTools.Kj(installDir))
            {
                StringTools.Z(installDir);
            }
            return installDir;
        }

        public static void CheckInitAndStart(IOperationContext request)
        {
            CheckInitAndStart(request, false);
        }

        /// <summary>
        /// Connection strings are loaded first, in the order logs, application, users. The
        /// directories are loaded next. Only after that can HasLogTarget decide whether the
        /// collected errors can be logged.
        /// </summary>
        public static void CheckInitAndStart(IOperationContext request, bool force)
        {
            T<string> errorList = new T<string>();
            lock (synclock)
            {
                InitConnectionString(request, 1, force, errorList);
                InitConnectionString(request, 0, force, errorList);
                InitConnectionString(request, 2, force, errorList);
                // The four directory initialisers are skipped entirely when IsApiServerPubInstance
                // is true, so in that case their fields keep whatever values they already had.
                if (!IsApiServerPubInstance())
                {
                    InitAppDataDirectory(request, force, errorList);
                    InitApiDirectory(request, force, errorList);
                    InitAdminApiDirectory(request, force, errorList);
                    InitDbDirectory(request, force, errorList);
                }
                if (HasLogTarget())
                {
                    // Each collected error message goes to the "log.service" item from the
                    // request. When no log target exists, the messages are dropped.
                    foreach (string current in errorList)
                    {
                        ((iM)request.RY("log.service")).In(current);
                    }
                }
            }
        }

        /// <summary>
        /// Fills only the users slot (index 2), and only while both of its entries are still null.
        /// A later non-forced initialisation then leaves the manual values alone, because
        /// InitConnectionString skips slots that are already filled.
        /// </summary>
        public static void ManualSetConnection(string serverConn, string clientConn)
        {
            lock (synclock)
            {
                if (serverDb[2] == null && clientDb[2] == null)
                {
                    serverDb[2] = serverConn;
                    clientDb[2] = clientConn;
                }
            }
        }

        /// <summary>
        /// Writes the field without taking synclock. A later forced CheckInitAndStart replaces this
        /// value with the configured or default directory.
        /// </summary>
        public static void ManualSetAppDataDirectory(string path)
        {
            dirApiData = path;
        }

        public static bool IsCloudInstance()
        {
            // Each instance check compares the same fixed string with a different name, so the
            // result depends only on StringTools.Fg.
            return StringTools.Fg("EvdeFen APIServer Publish", "EvdeFen APIServer");
        }

        /// <summary>
        /// CheckInitAndStart uses this check to decide whether the directory initialisers run at
        /// all.
        /// </summary>
        public static bool IsApiServerPubInstance()
        {
            return StringTools.Fg("EvdeFen APIServer Publish", "EvdeFen APIServer Publish");
        }

        public static bool IsConnectInstance()
        {
            return StringTools.Fg("EvdeFen APIServer Publish", "MelmeTro Connect");
        }

        public static bool IsDataSyncInstance()
        {
            return StringTools.Fg("EvdeFen APIServer Publish", "EvdeFen Data Sync");
        }

        private static void InitConnectionString(IOperationContext request, int index, bool force, T<string> errorList)
        {
            // A slot is loaded only when forced or when both of its entries are null. For example,
            // after ManualSetConnection has filled slot 2, a non-forced call leaves that slot
            // untouched.
            if (index >= 0 && index <= 3 && (force || (clientDb[index] == null && serverDb[index] == null)))
            {
                // Both entries are cleared before the lookup, so a forced reload of a name that is
                // missing from configuration leaves the slot null rather than keeping the old
                // values.
                serverDb[index] = (clientDb[index] = null);
                try
                {
                    ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[dbNames[index]];
                    if (settings != null)
                    {
                        serverDb[index] = settings.ConnectionString;
                        clientDb[index] = settings.ProviderName;
                    }
                }
                catch (Exception ex)
                {
                    errorList.Add("Error initializing database: " + StringTools.FK(ex));
                }
            }
        }

        /// <summary>
        /// Resolves the data directory from the "AppDirectory" app setting and falls back to the
        /// installation directory when the setting is rejected by StringTools.jd or when reading it
        /// throws.
        /// </summary>
        private static void InitAppDataDirectory(IOperationContext request, bool force, T<string> errorList)
        {
            // Runs when forced or when no data directory has been set yet.
            if (!(!force && dirApiData != null))
            {
                try
                {
                    string appDirectory = ConfigurationManager.AppSettings["AppDirectory"];
                    if (!StringTools.jd(appDirectory))
                    {
                        if (!StringTools.Kj(appDirectory))
                        {
                            StringTools.Z(appDirectory);
                        }
                        // The configured directory goes through StringTools.Z (when StringTools.Kj
                        // rejects it) and then through StringTools.Kv, and the method returns
                        // early so that the default below is not applied.
                        dirApiData = StringTools.Kv(appDirectory);
                        return;
                    }
                    dirApiData = GetInstallDir(request);
                }
                catch (Exception ex)
                {
                    try
                    {
                        // Fallback path: if the installation directory also fails, the error is
                        // recorded both in the list and in exInit, and the method returns before
                        // the original error is added.
                        dirApiData = GetInstallDir(request);
                    }
                    catch (Exception defaultEx)
                    {
                        errorList.Add("Error initializing default data directory: " + StringTools.FK(defaultEx));
                        exInit = new ua("InitAppDataDirectory", "Error initializing default data directory: " + StringTools.FK(defaultEx), defaultEx);
                        return;
                    }
                    // This is reached only after the fallback succeeded, so this message records
                    // the original failure alongside a usable default directory.
                    errorList.Add("Error initializing data directory (Using default DataDirectory): " + StringTools.FK(ex));
                }
            }
        }

        /// <summary>
        /// The api directory is whatever L.Q returns for the path that request.Rc resolves from
        /// "~/api/". On failure, the error is listed and the previous value is kept.
        /// </summary>
        private static void InitApiDirectory(IOperationContext request, bool force, T<string> errorList)
        {
            if (!(!force && dirApiVDS != null))
            {
                try
                {
                    dirApiVDS = new L(request.Rc("~/api/")).Q();
                }
                catch (Exception ex)
                {
                    errorList.Add("Error initializing api directory: " + StringTools.FK(ex));
                }
            }
        }

        /// <summary>
        /// Same pattern as the api directory, using the "~/admin/" path.
        /// </summary>
        private static void InitAdminApiDirectory(IOperationContext request, bool force, T<string> errorList)
        {
            if (!(!force && dirAdminApi != null))
            {
                try
                {
                    dirAdminApi = new L(request.Rc("~/admin/")).Q();
                }
                catch (Exception ex)
                {
                    errorList.Add("Error initializing admin api directory: " + StringTools.FK(ex));
                }
            }
        }

        private static void InitDbDirectory(IOperationContext request, bool force, T<string> errorList)
        {
            if (!(!force && dirDb != null))
            {
                try
                {
                    // The database directory is the application root combined with "app_data"
                    // through StringTools.T.
                    string dbDirectory = StringTools.T(request.Rc("~"), "app_data");
                    // When StringTools.jd accepts the combined path, dirDb is not assigned and
                    // keeps its previous value, which may be null.
                    if (!StringTools.jd(dbDirectory))
                    {
                        if (!StringTools.Kj(dbDirectory))
                        {
                            StringTools.Z(dbDirectory);
                        }
                        dirDb = dbDirectory;
                    }
                }
                catch (Exception ex)
                {
                    errorList.Add("Error initializing db directory: " + StringTools.FK(ex));
                }
            }
        }

        /// <summary>
        /// Reports whether collected errors have somewhere to go: true when either the logs or the
        /// application connection string passes the StringTools.jd check, and otherwise true only
        /// when the database directory does.
        /// </summary>
        private static bool HasLogTarget()
        {
            bool result = false;
            try
            {
                result = !StringTools.jd(GetLogsDbConnection()) || !StringTools.jd(GetAppDbConnection());
                if (!result)
                {
                    // GetDbDir throws exInit when the data directory failed to initialise. The
                    // catch below turns that into false, so in that case the errors are silently
                    // discarded when both connection strings are also rejected.
                    result = !StringTools.jd(GetDbDir());
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
    }

    /// <summary>
    /// Formatter that returns the operator of the first filter node whose column matches args[0],
    /// checked on the root node or on the two nodes directly beneath it.
    /// </summary>
    public class ODataFilterGetOperator : SingleAttributeFormatter, iw
    {
        /// <summary>
        /// Returns the descriptor markup that names this formatter, its one required ColumnName
        /// input and its output.
        /// </summary>
        public string Iq()
        {
            return "<mirorel:info title='odataFilterGetOperator' desc='Get operator of the column in the odata filter.'><input name='ColumnName' desc='The column name' req=true /><output desc='the operator of the column in the odata filter'/></mirorel:info>";
        }

        public override string lW(string filter, string[] args)
        {
            // An empty filter is rejected before parsing and is not wrapped by the catch below.
            if (StringTools.jd(filter))
            {
                throw new ua("ODataFilterGetOperator", "$filter can not be empty.");
            }
            try
            {
                // The filter text is the only non-null argument passed to the parser. A null
                // result leads to the null return at the end.
                ESi eSi = ESi.x(null, null, null, filter, null, null, null, null, null);
                if (eSi != null)
                {
                    object node = eSi.dtb.nU();
                    if (node is ERB)
                    {
                        // For an ERB root, the two children from v() and X() are checked in that
                        // order, so when both match, the operator from v() wins. Children that are
                        // not ERX are ignored.
                        ERB eRB = (ERB)node;
                        ERX left = eRB.v() as ERX;
                        ERX right = eRB.X() as ERX;
                        if (left != null && StringTools.Fg(left.O(), args[0]))
                        {
                            return left.WJ();
                        }
                        if (right is ERX && StringTools.Fg(right.O(), args[0]))
                        {
                            return right.WJ();
                        }
                    }
                    else if (node is ERX && StringTools.Fg(((ERX)node).O(), args[0]))
                    {
                        return ((ERX)node).WJ();
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure inside the parse, including a missing args[0], is rethrown as ua
                // with a message built by vk.L.
                throw new ua("ODataFilterGetOperator", vk.L(ex));
            }
            // Null means the column was not found at the root or at the first level beneath it.
            return null;
        }
    }

    /// <summary>
    /// Formatter that returns the value paired with a column name in the parsed filter.
    /// </summary>
    public class ODataFilterGetValue : SingleAttributeFormatter, iw
    {
        public string Iq()
        {
            return "<mirorel:info title='odataFilterGetValue' desc='Get value of the column in the odata filter.'><input name='ColumnName' desc='The column name' req=true /><output desc='Value of the column in the odata filter'/></mirorel:info>";
        }

        public override string lW(string filter, string[] args)
        {
            if (StringTools.jd(filter))
            {
                throw new ua("odataFilterGetValue", "$filter can not be empty.");
            }
            try
            {
                ESi eSi = ESi.x(null, null, null, filter, null, null, null, null, null);
                if (eSi != null && eSi.dta != null && RXu.K<ArrayList, object>(eSi.dta, args[0], '\u009A', 172))
                {
                    // The column's position in dta is used to read dsz, so this relies on dta and
                    // dsz lining up entry for entry. For example, a column at position 2 in dta
                    // yields dsz entry 2.
                    int index = ListIndexOfProxy.w<object, ArrayList>(eSi.dta, args[0], 385, 'Ǐ');
                    if (eSi.dsz != null)
                    {
                        // When dsz is null, no value is returned even though the column was found,
                        // and the method falls through to null.
                        return (string)nXk.Y<object>(eSi.dsz.x(index), 661, '˘');
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including a missing args[0] or a failed cast to string, are rethrown
                // as ua.
                throw new ua("odataFilterGetValue", vk.L(ex));
            }
            return null;
        }
    }

    /// <summary>
    /// Formatter that answers "true" or "false" as text, depending on whether the parsed filter's
    /// dta list matches args[0] through RXu.K.
    /// </summary>
    public class ODataFilterHasColumn : SingleAttributeFormatter, iw
    {
        public string Iq()
        {
            return "<mirorel:info title='odataFilterHasColumn' desc='Check the filter does contains the column'><input name='ColumnName' desc='The column name' req=true /><output desc='return a boolean value'/></mirorel:info>";
        }

        public override string lW(string filter, string[] args)
        {
            if (StringTools.jd(filter))
            {
                throw new ua("odataFilterHasColumn", "$filter can not be empty.");
            }
            try
            {
                ESi eSi = ESi.x(null, null, null, filter, null, null, null, null, null);
                // A null parse result or a null dta gives "false" rather than an error. Only empty
                // input or an exception raises ua.
                if (eSi != null && eSi.dta != null && RXu.K<ArrayList, object>(eSi.dta, args[0], 'ν', 907))
                {
                    return "true";
                }
            }
            catch (Exception ex)
            {
                throw new ua("odataFilterHasColumn", vk.L(ex));
            }
            return "false";
        }
    }

    /// <summary>
    /// Builds a parameter item for each database command and dispatches it through the request,
    /// returning the collected result items.
    /// </summary>
    internal class SyncDatabase
    {
        /// <summary>
        /// The enforcement code 1 writes enforceparameterizedquery="true", code 2 writes "false",
        /// and any other value, such as 0, writes nothing.
        /// </summary>
        public const int syncEnforceParameterizedQuery = 1;

        public const int syncTransactionActionNone = 0;

        public const int syncTransactionActionEnd = 1;

        public const int syncTransactionActionBegin = 2;

        public const string spectra_connstr_attrib = "<input name='conn' desc='The connection string' />";

        public const string database_connstr_attrib_name = "conn";

        public const string database_provider_default = "System.Data.SQLite";

        public const string sqlite_provider_name = "System.Data.SQLite";

        public const string spectra_provider_attrib = "<input name='provider' desc='The database provider' default='System.Data.SQLite' />";

        public const string database_provider_attrib_name = "provider";

        /// <summary>
        /// Starts as true and is switched off the first time getSQLiteJournalAndNoSyncEnabled runs,
        /// if the SQLite provider lookup fails.
        /// </summary>
        private static bool enableSQLiteJournalAndNoSync = true;

        /// <summary>
        /// Set once the provider check has run, so that later calls return the cached answer.
        /// </summary>
        private static bool bEnableSQLiteJournalAndNoSync_Init = false;

        public static IScriptItem[] Query(IOperationContext request, string provider, string connection, string query, string transactionId)
        {
            return Query(request, provider, connection, query, transactionId, (IScriptItem)null);
        }

        public static IScriptItem[] Query(IOperationContext request, string provider, string connection, string query, string transactionId, IScriptItem docparams)
        {
            return Query(request, provider, connection, query, transactionId, docparams, 0);
        }

        /// <summary>
        /// Full Query overload. It places the query text next to the connection fields and sends
        /// the "Query" command with fresh result and specific-parameter items.
        /// </summary>
        public static IScriptItem[] Query(IOperationContext request, string provider, string connection, string query, string transactionId, IScriptItem docparams, int nQueryEnforcement)
        {
            string command = "Query";
            IScriptItem ndocParams = request.IM();
            syncSetConnStrDocParams(ndocParams, provider, connection, transactionId, docparams, nQueryEnforcement);
            ndocParams.xz("query", query);
            return syncExecute(request, command, ndocParams, request.IM(), request.IM());
        }

        public static IScriptItem[] Query(IOperationContext request, string connection, string query, int nQueryEnforcement)
        {
            return Query(request, connection, query, nQueryEnforcement, (IScriptItem)null);
        }

        public static IScriptItem[] Query(IOperationContext request, string connection, string query, int nQueryEnforcement, IScriptItem docparams)
        {
            return Query(request, connection, query, nQueryEnforcement, docparams, 0);
        }

        /// <summary>
        /// Forwards an empty provider, which later becomes the SQLite default, and an empty
        /// transaction id. The last argument of this overload becomes nQueryEnforcement in the full
        /// overload, so the default of 0 adds no enforcement flag.
        /// </summary>
        public static IScriptItem[] Query(IOperationContext request, string connection, string query, int nQueryEnforcement, IScriptItem docparams, int nConnectionType)
        {
            return Query(request, "", connection, query, "", docparams, nConnectionType);
        }

        public static IScriptItem[] BeginTransaction(IOperationContext request, string provider, string connection, string transactionId)
        {
            // Transactions are sent only for the SQLite provider and only while the provider check
            // passes. Otherwise, the method returns null instead of an empty array, so callers
            // must handle null.
            if (provider == null || !StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(provider, 840, 'ͯ'), Http2ConnectionState.T<string>("System.Data.SQLite", 311, 'Đ'), 535, 557) || !getSQLiteJournalAndNoSyncEnabled())
            {
                return null;
            }
            string command = "BeginTransaction";
            IScriptItem ndocParams = request.IM();
            // Code 2 here and in the other helpers explicitly writes
            // enforceparameterizedquery="false".
            syncSetConnStrDocParams(ndocParams, provider, connection, transactionId, null, 2);
            return syncExecute(request, command, ndocParams, request.IM(), request.IM());
        }

        public static IScriptItem[] EndTransaction(IOperationContext request, string provider, string connection, string transactionId, bool commit)
        {
            if (provider == null || !StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(provider, 179, '\u0094'), Http2ConnectionState.T<string>("System.Data.SQLite", 834, 'ͥ'), 720, 746) || !getSQLiteJournalAndNoSyncEnabled())
            {
                return null;
            }
            string command = "EndTransaction";
            IScriptItem ndocParams = request.IM();
            syncSetConnStrDocParams(ndocParams, provider, connection, transactionId, null, 2);
            // The transactionaction field is always written, with "commit" or "rollback" chosen by
            // the flag.
            if (commit)
            {
                ndocParams.xz("transactionaction", "commit");
            }
            else
            {
                ndocParams.xz("transactionaction", "rollback");
            }
            return syncExecute(request, command, ndocParams, request.IM(), request.IM());
        }

        public static IScriptItem[] ListTables(IOperationContext request, string provider, string connection)
        {
            string command = "ListTables";
            IScriptItem ndocParams = request.IM();
            syncSetConnStrDocParams(ndocParams, provider, connection, "", null, 2);
            return syncExecute(request, command, ndocParams, request.IM(), request.IM());
        }

        /// <summary>
        /// Sends a ListTables command on the server connection with a null provider, so the SQLite
        /// default is used. The enforcement flags are not forwarded.
        /// </summary>
        public static IScriptItem[] ListDatabases(IOperationContext request, string serverconnection, int nEnforcementFlags)
        {
            return ListTables(request, null, serverconnection);
        }

        /// <summary>
        /// Writes the fixed set of connection fields, with empty database, username and password
        /// values. Name and value pairs are copied by index, so paramname i and paramvalue i stay
        /// paired. For example, two paramname entries produce indices 0 and 1 for both names and
        /// values.
        /// </summary>
        private static void syncSetConnStrDocParams(IScriptItem ndocParams, string provider, string connection, string transactionId, IScriptItem paramnameValuePairs, int nQueryEnforcement)
        {
            // A null or empty provider, as judged by StringTools.jd, falls back to the SQLite
            // provider name.
            if (StringTools.jd(provider))
            {
                provider = "System.Data.SQLite";
            }
            ndocParams.xz("provider", provider);
            ndocParams.xz("database", "");
            ndocParams.xz(database_connstr_attrib_name, connection);
            ndocParams.xz("username", "");
            ndocParams.xz("password", "");
            ndocParams.xz("transactionid", transactionId);
            if (paramnameValuePairs != null)
            {
                int num = paramnameValuePairs.Yk("paramname");
                for (int i = 0; i < num; i++)
                {
                    ndocParams.lU("paramname", paramnameValuePairs.xV("paramname", i), i);
                    ndocParams.lU("paramvalue", paramnameValuePairs.xV("paramvalue", i), i);
                }
            }
            if (nQueryEnforcement == 1)
            {
                ndocParams.xz("enforceparameterizedquery", "true");
            }
            else if (nQueryEnforcement == 2)
            {
                ndocParams.xz("enforceparameterizedquery", "false");
            }
        }

        /// <summary>
        /// Rewrites the connection string for the provider, then dispatches the command under a
        /// name joined from "db" and the command. The collector receives each callback item, and
        /// its array is returned once request.p has finished.
        /// </summary>
        private static IScriptItem[] syncExecute(IOperationContext request, string command, IScriptItem ndocParams, IScriptItem nResult, IScriptItem nSpecifcParams)
        {
            string execMode = "db";
            ndocParams.xz(database_connstr_attrib_name, syncConvertConnString(ndocParams.YY("provider"), ndocParams.YY(database_connstr_attrib_name)));
            SyncResultCollector collector = new SyncResultCollector(request, execMode);
            request.p(TwoPartConcatProxy.B<string, string>(execMode, command, '̂', 786), ndocParams, collector, nResult, nSpecifcParams);
            return collector.f();
        }

        private static string syncConvertConnString(string provider, string conn)
        {
            // Only SQLite providers, compared ignoring case, with a non-null connection string are
            // rewritten. Other providers pass through unchanged.
            if (FYF.d<string, string>("System.Data.SQLite", provider, StringComparison.CurrentCultureIgnoreCase, 232, 223) && conn != null)
            {
                conn = Http2ConnectionState.T<string>(conn, 633, 'ɞ');
                // The settings are appended only when FRH.f finds no existing key, so a connection
                // string that already sets "synchronous=" or "journal mode=" keeps its own value.
                // A string with neither key gets ";synchronous=normal;" followed by ";journal
                // mode=WAL;".
                if (getSQLiteJournalAndNoSyncEnabled())
                {
                    if (!FRH.f<string, string>(conn, "synchronous=", 903, 'Ϙ'))
                    {
                        conn = TwoPartConcatProxy.B<string, string>(conn, ";synchronous=normal;", 'ǹ', 489);
                    }
                    if (!FRH.f<string, string>(conn, "journal mode=", 280, 'Ň'))
                    {
                        conn += ";journal mode=WAL;";
                    }
                }
            }
            return conn;
        }

        /// <summary>
        /// Computes the flag once: it becomes false when the Fpv.p lookup for the SQLite provider
        /// returns null or throws, and otherwise stays true.
        /// </summary>
        private static bool getSQLiteJournalAndNoSyncEnabled()
        {
            if (bEnableSQLiteJournalAndNoSync_Init)
            {
                return enableSQLiteJournalAndNoSync;
            }
            try
            {
                if (Fpv.p<string>("System.Data.SQLite", 'Ϙ', 984) == null)
                {
                    enableSQLiteJournalAndNoSync = false;
                }
            }
            catch
            {
                enableSQLiteJournalAndNoSync = false;
            }
            bEnableSQLiteJournalAndNoSync_Init = true;
            return enableSQLiteJournalAndNoSync;
        }
    }

    /// <summary>
    /// Receives each item produced by a dispatched command and keeps a stripped copy of it, in
    /// arrival order, for the caller.
    /// </summary>
    internal sealed class SyncResultCollector : IItemCallback
    {
        private IOperationContext request;

        private p list = new p();

        private string execMode = null;

        public SyncResultCollector(IOperationContext request, string execMode)
        {
            this.request = request;
            this.execMode = execMode;
        }

        public void kx(IScriptItem param)
        {
            var values = request.IM();
            // Only keys matching the execMode prefix pattern, "db:*" here, are copied. The part
            // before the first colon is dropped, so "db:name" is stored as "name", while a key
            // with no colon is kept whole.
            var keys = param.Yt(TwoPartConcatProxy.B<string, string>(execMode, ":*", '\b', 24));
            for (var i = 0; i < keys.Length; i++)
            {
                var key = keys[i];
                var name = (key.IndexOf(":") >= 0 ? key.Substring(key.IndexOf(":") + 1) : key);
                values.xz(name, param.YY(key));
            }
            // The transaction id is copied under its own name when present, so that callers can
            // continue a transaction from the results.
            if (!StringTools.jd(param.YY("transactionid")))
            {
                values.xz("transactionid", param.YY("transactionid"));
            }
            list.Add(values);
        }

        /// <summary>
        /// Copies the gathered items into an array in the order they arrived. When no callbacks
        /// occurred, the array is empty.
        /// </summary>
        public IScriptItem[] f()
        {
            var result = new IScriptItem[list.R()];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (IScriptItem)list.c(i);
            }
            return result;
        }
    }

    internal class LockFile
    {
        /// <summary>
        /// Returns the lock path when L.V reports success and the Ep steps complete. It returns an
        /// empty string when StringTools.Kj accepts the path beforehand or when any step throws, so
        /// callers must test for the empty string before using the result.
        /// </summary>
        public static string LockWrite(IOperationContext request, string directory, string filename)
        {
            // The lock name is the result of StringTools.C for the file name with ".lock"
            // appended, placed inside the given directory.
            string lockPath = StringTools.T(directory, TwoPartConcatProxy.B<string, string>(StringTools.C(request, filename), ".lock", 'Ű', 352));
            if (StringTools.Kj(lockPath))
            {
                return "";
            }
            // StringTools.O is called on the directory before the lock path is used.
            StringTools.O(request, directory);
            Ep ep = null;
            bool flag = false;
            try
            {
                flag = new L(lockPath).V();
                if (flag)
                {
                    ep = new Ep(lockPath);
                    ep.c();
                }
            }
            catch (Exception)
            {
                flag = false;
            }
            finally
            {
                // Ep.I runs in finally, so it still runs when Ep.c throws.
                if (ep != null)
                {
                    ep.I();
                }
            }
            return flag ? lockPath : "";
        }

        /// <summary>
        /// Acts only when StringTools.Kj accepts the path. This is the same check that makes
        /// LockWrite give up, so an empty string returned by LockWrite is expected to be passed
        /// here only when nothing is to be done.
        /// </summary>
        public static void LockRemove(IOperationContext request, string fullpath)
        {
            if (StringTools.Kj(fullpath))
            {
                new L(fullpath).u();
            }
        }
    }
}
