/*
 * Holds server-wide settings in static fields: provider names and connection strings for the
 * configuration entries named in ConnectionNames, plus the app, api, admin and db directory paths.
 * RunInitialization fills them under SyncRoot. It loads the connections first and then, only when
 * IsPublishEnabled is false, resolves the directories from app settings or the host's mapped root
 * path. Each step records its failures as messages rather than throwing, and the messages go to
 * the "log.service" service only when CanLogErrors returns true. A failed app-directory setup is
 * kept in initError, which GetAppDirectory and GetDbDirectory rethrow.
 */
using System;
using System.Configuration;
using System.IO;
using MelmeTro;

namespace Asn1Codec {
    internal sealed class ServerBootstrap {
        /// <summary>
        /// Slot positions shared by ConnectionNames, connectionStrings and providerNames, so
        /// AppLogsIndex 1 pairs with the name "AppLogs".
        /// </summary>
        private const int AppDbIndex = 0;
        private const int AppLogsIndex = 1;
        private const int AppUsersIndex = 2;
        private const int MaxIndex = 3;

        /// <summary>
        /// Taken by RunInitialization and SetUsersConnection so that a full load and the users
        /// override cannot interleave on the connection arrays.
        /// </summary>
        private static object SyncRoot = new object();
        private static string appDirectory = null;
        private static string apiDirectory = null;
        private static string adminDirectory = null;
        private static string dbDirectory = null;
        /// <summary>
        /// Set only when InitAppDirectory cannot resolve even the default directory; nothing in
        /// this class clears it.
        /// </summary>
        private static MIRORELException initError = null;
        private static string[] ConnectionNames = new string[] { "AppDb", "AppLogs", "AppUsers" };
        /// <summary>
        /// A slot stays null until LoadConnection finds a configuration entry for it, so the
        /// connection getters return null before initialization or when the entry is absent.
        /// </summary>
        private static string[] connectionStrings = new string[3];
        private static string[] providerNames = new string[3];

        public static string GetAppDirectory() {
            if (initError != null) throw initError;
            return appDirectory;
        }

        public static string GetApiDirectory() {
            return apiDirectory;
        }

        public static string GetAdminDirectory() {
            return adminDirectory;
        }

        public static string GetDbDirectory() {
            if (initError != null) throw initError;
            return dbDirectory;
        }

        public static string GetDbConnectionString() {
            return connectionStrings[AppDbIndex];
        }

        public static string GetDbProviderName() {
            return providerNames[AppDbIndex];
        }

        public static string GetLogsConnectionString() {
            return connectionStrings[AppLogsIndex];
        }

        public static string GetLogsProviderName() {
            return providerNames[AppLogsIndex];
        }

        public static string GetUsersConnectionString() {
            return connectionStrings[AppUsersIndex];
        }

        public static string GetUsersProviderName() {
            return providerNames[AppUsersIndex];
        }

        /// <summary>
        /// Directory.GetParent of "C:\web\site\" gives "C:\web\site" itself, so one trailing
        /// separator is trimmed first; after that, "C:\web\site" yields "C:\web". CreateDirectory
        /// runs unless StringUtil.P returns true for the result.
        /// </summary>
        public static string ResolveDefaultDataDirectory(MIRORELContext context) {
            string path = context.MapPath("~");
            if (path.EndsWith("\\") || path.EndsWith("/")) {
                path = path.Substring(0, path.Length - 1);
            }
            string directory = Directory.GetParent(path).FullName;
            if (!StringUtil.P(directory)) {
                StringUtil.CreateDirectory(directory);
            }
            return directory;
        }

        /// <summary>
        /// Runs a non-reload pass, so slots and directories that already hold values are kept.
        /// </summary>
        public static void Initialize(MIRORELContext context) {
            RunInitialization(context, false);
        }

        /// <summary>
        /// With reload true, every connection slot is cleared and read again and every directory is
        /// recomputed; with reload false, only empty ones are filled. Errors from all steps collect
        /// in one stack, and the lock is held through logging as well.
        /// </summary>
        public static void RunInitialization(MIRORELContext context, bool reload) {
            TypedStack<string> errors = new TypedStack<string>();
            lock (SyncRoot) {
                LoadConnection(context, AppLogsIndex, reload, errors);
                LoadConnection(context, AppDbIndex, reload, errors);
                LoadConnection(context, AppUsersIndex, reload, errors);
                // In publish mode the directory fields keep their previous values, which on a
                // first run are null.
                if (!IsPublishEnabled()) {
                    InitAppDirectory(context, reload, errors);
                    InitApiDirectory(context, reload, errors);
                    InitAdminDirectory(context, reload, errors);
                    InitDbDirectory(context, reload, errors);
                }
                // When CanLogErrors returns false, the collected messages are discarded.
                if (CanLogErrors()) {
                    foreach (string error in errors) {
                        ((MIRORELLogService)context.GetService("log.service")).LogError(error);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the users slot only while both of its values are null, so a configured AppUsers
        /// entry is not replaced. A later run with reload true clears the slot and refills it only
        /// from configuration.
        /// </summary>
        public static void SetUsersConnection(string providerName, string connectionString) {
            lock (SyncRoot) {
                if (providerNames[AppUsersIndex] == null && connectionStrings[AppUsersIndex] == null) {
                    providerNames[AppUsersIndex] = providerName;
                    connectionStrings[AppUsersIndex] = connectionString;
                }
            }
        }

        public static void SetAppDirectory(string directory) {
            appDirectory = directory;
        }

        /// <summary>
        /// Each feature flag is StringUtil.rP called with the same first string and a
        /// feature-specific second string.
        /// </summary>
        public static bool IsServerInstalled() {
            return StringUtil.rP("EvdeFen APIServer", "EvdeFen APIServer");
        }

        public static bool IsPublishEnabled() {
            return StringUtil.rP("EvdeFen APIServer", "EvdeFen APIServer Publish");
        }

        public static bool IsConnectEnabled() {
            return StringUtil.rP("EvdeFen APIServer", "Relay Connect");
        }

        public static bool IsDataSyncEnabled() {
            return StringUtil.rP("EvdeFen APIServer", "EvdeFen Data Sync");
        }

        private static void LoadConnection(MIRORELContext context, int index, bool reload, TypedStack<string> errors) {
            if (index < 0 || index > MaxIndex) return;
            if (!reload && connectionStrings[index] != null && providerNames[index] != null) return;
            // A slot counts as loaded only when both values are non-null. Both are cleared before
            // the read so that a missing entry or a configuration exception leaves nulls rather
            // than stale values.
            connectionStrings[index] = null;
            providerNames[index] = null;
            try {
                ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[ConnectionNames[index]];
                if (settings != null) {
                    providerNames[index] = settings.ProviderName;
                    connectionStrings[index] = settings.ConnectionString;
                }
            } catch (Exception ex) {
                errors.Add("Error initializing database: " + StringUtil.cP(ex));
            }
        }

        /// <summary>
        /// Uses the "AppDirectory" setting when StringUtil.aR returns false for it, creating the
        /// directory unless StringUtil.P returns true and storing its full path. Otherwise it uses
        /// ResolveDefaultDataDirectory.
        /// </summary>
        private static void InitAppDirectory(MIRORELContext context, bool reload, TypedStack<string> errors) {
            if (!reload && appDirectory != null) return;
            try {
                string configured = ConfigurationManager.AppSettings["AppDirectory"];
                if (!StringUtil.aR(configured)) {
                    if (!StringUtil.P(configured)) {
                        StringUtil.CreateDirectory(configured);
                    }
                    appDirectory = Path.GetFullPath(configured);
                    return;
                }
                appDirectory = ResolveDefaultDataDirectory(context);
            } catch (Exception ex) {
                try {
                    appDirectory = ResolveDefaultDataDirectory(context);
                } catch (Exception inner) {
                    // When the fallback also fails, appDirectory keeps its previous value and
                    // initError makes later GetAppDirectory and GetDbDirectory calls throw.
                    errors.Add("Error initializing default data directory: " + StringUtil.cP(inner));
                    initError = new MIRORELException("InitAppDataDirectory", "Error initializing default data directory: " + StringUtil.cP(inner), inner);
                    return;
                }
                // The original error is recorded only after the fallback to the default directory
                // has succeeded.
                errors.Add("Error initializing data directory (Using default DataDirectory): " + StringUtil.cP(ex));
            }
        }

        private static void InitApiDirectory(MIRORELContext context, bool reload, TypedStack<string> errors) {
            if (!reload && apiDirectory != null) return;
            try {
                // On an exception apiDirectory keeps its previous value and only a message is
                // recorded; InitAdminDirectory follows the same pattern for "~/admin/".
                apiDirectory = new FileItem(context.MapPath("~/api/")).GetPathOrDefault();
            } catch (Exception ex) {
                errors.Add("Error initializing api directory: " + StringUtil.cP(ex));
            }
        }

        private static void InitAdminDirectory(MIRORELContext context, bool reload, TypedStack<string> errors) {
            if (!reload && adminDirectory != null) return;
            try {
                adminDirectory = new FileItem(context.MapPath("~/admin/")).GetPathOrDefault();
            } catch (Exception ex) {
                errors.Add("Error initializing admin api directory: " + StringUtil.cP(ex));
            }
        }

        private static void InitDbDirectory(MIRORELContext context, bool reload, TypedStack<string> errors) {
            if (!reload && dbDirectory != null) return;
            try {
                // The "app_data" folder under the mapped root, for example "C:\web\site\app_data".
                // It is created unless StringUtil.P returns true, and stored only when
                // StringUtil.aR returns false.
                string path = Path.Combine(context.MapPath("~"), "app_data");
                if (!StringUtil.aR(path)) {
                    if (!StringUtil.P(path)) {
                        StringUtil.CreateDirectory(path);
                    }
                    dbDirectory = path;
                }
            } catch (Exception ex) {
                errors.Add("Error initializing db directory: " + StringUtil.cP(ex));
            }
        }

        /// <summary>
        /// Returns true when either the logs or the AppDb provider name passes the StringUtil.aR
        /// test, and otherwise when the db directory does. GetDbDirectory rethrows initError, so
        /// after a failed app-directory setup this returns false through the catch.
        /// </summary>
        private static bool CanLogErrors() {
            bool result;
            try {
                result = !StringUtil.aR(GetLogsProviderName()) || !StringUtil.aR(GetDbProviderName());
                if (!result) {
                    result = !StringUtil.aR(GetDbDirectory());
                }
            } catch (Exception) {
                result = false;
            }
            return result;
        }
    }
}
