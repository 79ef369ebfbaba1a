/*
 * Wraps an inner data connection so that calls first make sure an OAuth access token is present
 * and, after a ProviderException, retry once. Most overrides call EnsureTokenForOperation and
 * forward to inner. On failure they call connection.B with expiresin and "1", set the shared
 * retrying flag and call themselves again. AcquireOAuthToken drives the token cycle: it loads
 * key=value settings from a file, judges the token with GetTokenState, takes a lock tied to the
 * settings file, runs a token script through RefreshToken, saves the settings and passes persisted
 * values to connection.B. Every value is read through GetProperty from the connection's
 * properties.
 */
using EvdeFen.Sql;
using System;
using System.IO;

namespace SqlFunctions
{
    internal partial class OAuthConnection : DataAccessBase, INextPageWatcher
    {
        /// <summary>
        /// Shared by every retrying override. It is true only while the one retry call runs, so a
        /// ProviderException inside that retry is rethrown instead of recursing again.
        /// </summary>
        private bool retrying = false;

        public override void SetConnection(IDataConnection c)
        {
            base.SetConnection(c);
        }

        /// <summary>
        /// Every override that follows uses this pattern. It checks the token for Metadata mode,
        /// forwards to inner and returns true when inner is null. On a ProviderException it retries
        /// once, and only when GetInitiateMode is not 0.
        /// </summary>
        public override bool GetAutoCommit()
        {
            EnsureTokenForOperation(ExecuteMode.Metadata);
            try
            {
                var r = inner;
                if (r != null) return (r.GetAutoCommit());
            }
            catch (ProviderException e)
            {
                var r = this.GetInitiateMode();
                // Mode 0 means OAuth initiation is off, so the error goes straight to the caller.
                // It is also rethrown if this is already the retry.
                if (r == 0 || retrying) throw e;
                connection.B("expiresin", "1");
                retrying = true;
                // The finally clears the flag even when the retry throws, so a later call can
                // retry once more.
                try { return GetAutoCommit(); } finally { retrying = false; }
            }
            return true;
        }

        public override void SetAutoCommit(bool c)
        {
            EnsureTokenForOperation(ExecuteMode.Metadata);
            try
            {
                var r = inner;
                if (r != null) r.SetAutoCommit(c);
            }
            catch (ProviderException e)
            {
                var r = this.GetInitiateMode();
                if (r == 0 || retrying) throw e;
                connection.B("expiresin", "1");
                retrying = true;
                try { SetAutoCommit(c); } finally { retrying = false; }
            }
        }

        public override void BeginTransaction()
        {
            EnsureTokenForOperation(ExecuteMode.Metadata);
            try
            {
                var r = inner;
                if (r != null) r.BeginTransaction();
            }
            catch (ProviderException c)
            {
                var r = this.GetInitiateMode();
                if (r == 0 || retrying) throw c;
                connection.B("expiresin", "1");
                retrying = true;
                try { BeginTransaction(); } finally { retrying = false; }
            }
        }

        public override void CommitTransaction()
        {
            EnsureTokenForOperation(ExecuteMode.Metadata);
            try
            {
                var r = inner;
                if (r != null) r.CommitTransaction();
            }
            catch (ProviderException e)
            {
                var r = this.GetInitiateMode();
                if (r == 0 || retrying) throw e;
                connection.B("expiresin", "1");
                retrying = true;
                try { CommitTransaction(); } finally { retrying = false; }
            }
        }

        public override void RollbackTransaction()
        {
            EnsureTokenForOperation(ExecuteMode.Metadata);
            try
            {
                var r = inner;
                if (r != null) r.RollbackTransaction();
            }
            catch (ProviderException e)
            {
                var r = this.GetInitiateMode();
                if (r == 0 || retrying) throw e;
                connection.B("expiresin", "1");
                retrying = true;
                try { RollbackTransaction(); } finally { retrying = false; }
            }
        }

        public override int GetIsolationLevel()
        {
            EnsureTokenForOperation(ExecuteMode.Metadata);
            try
            {
                var r = inner;
                // Without an inner connection the result is -1.
                if (r != null) return (r.GetIsolationLevel());
            }
            catch (ProviderException e)
            {
                var r = this.GetInitiateMode();
                if (r == 0 || retrying) throw e;
                connection.B("expiresin", "1");
                retrying = true;
                try { return GetIsolationLevel(); } finally { retrying = false; }
            }
            return -1;
        }

        public override void SetIsolationLevel(int c)
        {
            EnsureTokenForOperation(ExecuteMode.Metadata);
            try
            {
                var r = inner;
                if (r != null) r.SetIsolationLevel(c);
            }
            catch (ProviderException e)
            {
                var r = this.GetInitiateMode();
                if (r == 0 || retrying) throw e;
                connection.B("expiresin", "1");
                retrying = true;
                try { SetIsolationLevel(c); } finally { retrying = false; }
            }
        }

        /// <summary>
        /// GetCatalogs and GetSchemas skip the token check and the retry, and return empty arrays
        /// when there is no inner connection.
        /// </summary>
        public override string[] GetCatalogs()
        {
            var r = inner;
            if (r != null) return (r.GetCatalogs());
            return new string[0];
        }

        public override SchemaInfo[] GetSchemas(string c)
        {
            var r = inner;
            if (r != null) return (r.GetSchemas(c));
            return new SchemaInfo[0];
        }

        public override TableInfo[] GetTables(string c, string e, string g)
        {
            EnsureTokenForOperation(ExecuteMode.Metadata);
            try
            {
                var r = inner;
                if (r != null) return (r.GetTables(c, e, g));
            }
            catch (ProviderException p)
            {
                var r = this.GetInitiateMode();
                if (r == 0 || retrying) throw p;
                connection.B("expiresin", "1");
                retrying = true;
                try { return GetTables(c, e, g); } finally { retrying = false; }
            }
            return new TableInfo[0];
        }

        public override TableInfo[] GetViews(string c, string e, string g)
        {
            EnsureTokenForOperation(ExecuteMode.Metadata);
            try
            {
                var r = inner;
                if (r != null) return (r.GetViews(c, e, g));
            }
            catch (ProviderException p)
            {
                var r = this.GetInitiateMode();
                if (r == 0 || retrying) throw p;
                connection.B("expiresin", "1");
                retrying = true;
                try { return GetViews(c, e, g); } finally { retrying = false; }
            }
            return new TableInfo[0];
        }

        public override ColumnInfo[] GetColumns(string c, string e, string g)
        {
            EnsureTokenForOperation(ExecuteMode.Metadata);
            try
            {
                var r = inner;
                if (r != null) return (r.GetColumns(c, e, g));
            }
            catch (ProviderException p)
            {
                var r = this.GetInitiateMode();
                if (r == 0 || retrying) throw p;
                connection.B("expiresin", "1");
                retrying = true;
                try { return GetColumns(c, e, g); } finally { retrying = false; }
            }
            return new ColumnInfo[0];
        }

        public override IndexInfo[] GetIndexes(string c, string e, string g)
        {
            EnsureTokenForOperation(ExecuteMode.Metadata);
            try
            {
                var r = inner;
                if (r != null) return (r.GetIndexes(c, e, g));
            }
            catch (ProviderException p)
            {
                var r = this.GetInitiateMode();
                if (r == 0 || retrying) throw p;
                connection.B("expiresin", "1");
                retrying = true;
                try { return GetIndexes(c, e, g); } finally { retrying = false; }
            }
            return new IndexInfo[0];
        }

        public override SpInfo[] GetProcedures(string c, string e, string g)
        {
            EnsureTokenForOperation(ExecuteMode.Metadata);
            try
            {
                var r = inner;
                if (r != null) return (r.GetProcedures(c, e, g));
            }
            catch (ProviderException p)
            {
                var r = this.GetInitiateMode();
                if (r == 0 || retrying) throw p;
                connection.B("expiresin", "1");
                retrying = true;
                try { return GetProcedures(c, e, g); } finally { retrying = false; }
            }
            return new SpInfo[0];
        }

        public override SpParameterInfo[] GetProcedureParameters(string c, string e, string g)
        {
            EnsureTokenForOperation(ExecuteMode.Metadata);
            try
            {
                var r = inner;
                if (r != null) return (r.GetProcedureParameters(c, e, g));
            }
            catch (ProviderException p)
            {
                var r = this.GetInitiateMode();
                if (r == 0 || retrying) throw p;
                connection.B("expiresin", "1");
                retrying = true;
                try { return GetProcedureParameters(c, e, g); } finally { retrying = false; }
            }
            return new SpParameterInfo[0];
        }

        /// <summary>
        /// The result set gets this object added as its next-page watcher, which ties paging to
        /// OnNextPage. With no inner connection the method returns null.
        /// </summary>
        public override IResultSet ExecuteQuery(SQLQuery c, QueryParameterCollection e, int g)
        {
            EnsureTokenForOperation(ExecuteMode.Query);
            try
            {
                var r = inner;
                if (r != null)
                {
                    var p = r.ExecuteQuery(c, e, g);
                    p.AddNextPageWatcher(this);
                    return (p);
                }
            }
            catch (ProviderException v)
            {
                var r = this.GetInitiateMode();
                if (r == 0 || retrying) throw v;
                connection.B("expiresin", "1");
                retrying = true;
                try { return ExecuteQuery(c, e, g); } finally { retrying = false; }
            }
            return null;
        }

        public override void TestConnection()
        {
            EnsureTokenForOperation(ExecuteMode.Query);
            try
            {
                var r = inner;
                if (r != null) r.TestConnection();
            }
            catch (ProviderException c)
            {
                var r = this.GetInitiateMode();
                if (r == 0 || retrying) throw c;
                connection.B("expiresin", "1");
                retrying = true;
                try { TestConnection(); } finally { retrying = false; }
            }
        }

        public override void Connect()
        {
            EnsureAuthenticated();
            try
            {
                var r = inner;
                if (r != null) r.Connect();
            }
            catch (ProviderException c)
            {
                var r = this.GetInitiateMode();
                if (r == 0 || retrying) throw c;
                connection.B("expiresin", "1");
                retrying = true;
                try { Connect(); } finally { retrying = false; }
            }
        }

        /// <summary>
        /// Disconnect neither checks the token nor retries.
        /// </summary>
        public override void Disconnect()
        {
            var r = inner;
            if (r != null) r.Disconnect();
        }

        /// <summary>
        /// Unlike EnsureTokenForOperation, the execute mode is not looked at; only
        /// ShouldEnsureOAuth decides whether a token is acquired.
        /// </summary>
        public void EnsureAuthenticated()
        {
            if (ShouldEnsureOAuth()) AcquireOAuthToken();
            var r = inner;
            if (r != null) r.Connect();
        }

        public void OnNextPage()
        {
            // _nextpage_ensureoauth defaults to true when the property is empty. AcquireOAuthToken
            // is then called without ShouldEnsureOAuth.
            if (Utilities.ParseBool(GetProperty("_nextpage_ensureoauth"), true)) AcquireOAuthToken();
        }

        public void EnsureTokenForOperation(ExecuteMode c)
        {
            // Descriptive and Data modes never trigger token acquisition. Metadata, Query and any
            // other mode go on to ShouldEnsureOAuth.
            var g = (c == ExecuteMode.Descriptive);
            var p = (c == ExecuteMode.Data);
            var skip = (g || p);
            if (!skip && ShouldEnsureOAuth()) AcquireOAuthToken();
        }

        private bool ShouldEnsureOAuth()
        {
            // isCheckingOAuth makes a nested call during the check return false instead of
            // recursing. The finally clears it on every exit, the early returns included.
            if (isCheckingOAuth) return (false);
            try
            {
                isCheckingOAuth = true;
                var c = MySqlDbOptions.Config.GetConfigAsString(EvdeFen.Sql.DbOptions.UseOAuth);
                // Only the UseOAuth config values "*" and "Always" allow OAuth at all.
                if (!("*".Equals(c) || "Always".Equals(c))) return false;
                var e = this.GetInitiateMode();
                var g = false;
                if (e == 0) g = false; else g = true;
                // With "Always" a non-zero initiate mode is enough. With "*" the result of
                // connection.v for GetOAuthAccessToken must also be non-empty. For example, "*",
                // mode 1 and a count of 0 give false.
                if (g && !"Always".Equals(c))
                {
                    var p = connection.v(null, null, "GetOAuthAccessToken");
                    if (p.Count() == 0) g = false;
                }
                return (g);
            }
            finally
            {
                isCheckingOAuth = false;
            }
        }

        private void LoadSettings()
        {
            settingsPath = GetSettingsLocation();
            // A leading %APPDATA% is replaced by the app-data folder, and forward slashes are
            // turned into backslashes when the directory separator is a backslash.
            if (settingsPath.StartsWith("%APPDATA%")) settingsPath = Utilities.ReplaceIfNotEmpty(settingsPath, "%APPDATA%", SchemaHelper.GetAppDataFolder());
            if (settingsPath.Contains("/") && FileHandle.DirectorySeparator().Equals("\\")) settingsPath = Utilities.ReplaceIfNotEmpty(settingsPath, "/", "\\");
            // An empty location skips reading and leaves settingsPath empty. That makes
            // SaveSettings return at once and makes AcquireOAuthToken refresh without the file
            // lock.
            if (settingsPath.Length <= 0) return;
            var c = settingsPath;
            var e = false;
            // For the default file under the app-data folder, a missing file falls back to a copy
            // of the same name in the cache path. settingsPath keeps the default location, so
            // SaveSettings writes there.
            if (settingsPath.Equals(SchemaHelper.GetAppDataFolder() + "\\EvdeFen\\MySQL Data Provider\\OAuthSettings.txt"))
            {
                var g = new FileHandle(settingsPath);
                if (!g.IsPresent())
                {
                    var p = new FileHandle(Utilities.CombinePath(SchemaHelper.GetCacheFilePath(), "OAuthSettings.txt"));
                    if (p.IsPresent())
                    {
                        c = Utilities.CombinePath(SchemaHelper.GetCacheFilePath(), "OAuthSettings.txt");
                        // e marks the cache copy for deletion once it has been read.
                        e = true;
                    }
                }
            }
            else
            {
                var v = new FileHandle(settingsPath);
                // An existing directory gets the file name appended, and settingsPath is updated
                // too so saves go to the same file.
                if (v.IsPresent() && !v.IsFile())
                {
                    settingsPath = Utilities.CombinePath(settingsPath, "OAuthSettings.txt");
                    c = settingsPath;
                }
            }

            var w = new FileHandle(c);
            if (w.IsPresent())
            {
                System.IO.StreamReader z = null;
                try
                {
                    z = new System.IO.StreamReader(c);
                    string ag;
                    while ((ag = z.ReadLine()) != null)
                    {
                        var ah = ag.Trim();
                        var ai = ah.IndexOf("=");
                        // Lines without '=' are ignored. ai is the first '=' on the trimmed line,
                        // so the key and the value are cut at that point.
                        if (ai != -1)
                        {
                            var al = StringUtil.h(ah, 0, ai);
                            var am = StringUtil.u(ah, ai + 1);
                            connection.B(al, am);
                        }
                    }
                }
                catch (System.Exception ap)
                {
                    // Read errors are swallowed unless H is true.
                    if (H) throw ErrorFactory.W("OauthException", "An error was encountered when reading the OAuthSettings: [{0}]", Utilities.GetMessage(ap));
                }
                finally
                {
                    if (z != null)
                    {
                        try
                        {
                            z.Close();
                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    // The cache copy is deleted even when reading failed.
                    if (e)
                    {
                        try
                        {
                            w.DeleteEntry();
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An empty settingsPath means nothing is written. The parent directory is created when
        /// missing.
        /// </summary>
        private void SaveSettings()
        {
            if (Utilities.IsNullOrEmpty(settingsPath)) return;
            var c = new FileHandle(settingsPath);
            var e = c.GetDirectory();
            var g = new FileHandle(e);
            if (!g.IsPresent()) g.CreateDirectory();
            // The old file is deleted before appending, so the file holds only the text just
            // built.
            if (c.IsPresent()) c.DeleteEntry();
            try
            {
                Utilities.AppendLine(BuildSettingsText(), settingsPath);
            }
            catch (System.Exception p)
            {
                if (H) throw ErrorFactory.W("OauthException", "An error was encountered when writing the OAuthSettings to disk: [{0}]", Utilities.GetMessage(p));
            }
        }

        /// <summary>
        /// One line is written for each name from SettingsNames.n whose property is non-empty, in
        /// the name=value form that LoadSettings parses back, each line ending in
        /// Environment.NewLine.
        /// </summary>
        private string BuildSettingsText()
        {
            var c = new TextBuilder();
            var e = System.Environment.NewLine;
            var g = SettingsNames.n();
            while (g.HasMore())
            {
                var p = (string)g.NextItem();
                if (!Utilities.IsNullOrEmpty(GetProperty(p))) c.TO(p).TO("=").TO(GetProperty(p)).TO(e);
            }

            var w = c.ToString();
            return w;
        }

        public void AcquireOAuthToken()
        {
            var ForceOAuth = Utilities.ParseBool(GetProperty("EnforceOAuth"), false);
            // Unless EnforceOAuth is true, any non-empty XAuth property ends the call with no
            // token work. With EnforceOAuth, user and password are cleared before OAuth goes on.
            if (!ForceOAuth && HasXAuthValues()) return;
            if (ForceOAuth)
            {
                connection.SetConnectionProperty("user", "");
                connection.SetConnectionProperty("password", "");
            }
            // SyncRoot2 is static, so one token acquisition at a time runs across all instances in
            // the process.
            lock (SyncRoot2) {
                LoadSettings();
                // Settings are loaded first, because the initiate mode and the client credentials
                // may come from the settings file.
                if (GetInitiateMode() == 0) return;
                var e = GetProperty("oauthclientid");
                var g = GetProperty("oauthclientsecret");
                var p = !Utilities.IsNullOrEmpty(GetProperty(""));
                var v = MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.HasEmbeddedOAuthToken);
                // Client id and secret are both required unless an embedded token is configured or
                // the flag p is set. If XAuth properties are configured, the method returns
                // silently instead of throwing.
                if ((e.Length <= 0 || g.Length <= 0) && (!v && !p))
                {
                    var w = HasXAuthProperties();
                    if (w) return;
                    throw ErrorFactory.W("OauthException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.");
                }
                var ag = GetTokenState();
                if (ag != OAuthTokenState.UP_TO_DATE)
                {
                    if (settingsPath.Length > 0)
                    {
                        // The loop treats an empty string from TryAcquireLock as not acquired.
                        // Whatever value is finally acquired is passed to DeleteFile in the
                        // finally.
                        var ah = Utilities.TryAcquireLock(null, settingsPath);
                        try
                        {
                            var ai = SystemHelper.NowUnixMillis();
                            // The wait window al is connection.mb() seconds in milliseconds,
                            // raised to at least the lease time am. am defaults to 2000 and is
                            // never below 2000. For example, mb() of 1 gives 1000, which is raised
                            // to 2000.
                            var al = connection.mb() * 1000;
                            var am = Utilities.ParseInt(GetProperty("OAuthTokenLeaseTime"), 2000);
                            if (am < 2000) am = 2000;
                            if (al < am) al = am;
                            // Before waiting, the .lock file is deleted when GetResolvedSize for
                            // it is below now minus the window.
                            if (Utilities.GetResolvedSize(settingsPath + ".lock") < (ai - al)) Utilities.DeleteFile(settingsPath + ".lock");
                            while (ah.Equals(""))
                            {
                                // The method polls every 50 ms until the lock is acquired.
                                Utilities.WaitOnLock(LockObject, 50, true);
                                if (SystemHelper.NowUnixMillis() > (ai + al))
                                {
                                    // Once the window has passed, a .lock value newer than the
                                    // window start restarts the window. Otherwise the .lock file
                                    // is deleted so the next attempt can succeed.
                                    if (Utilities.GetResolvedSize(settingsPath + ".lock") > ai)
                                    {
                                        ai = SystemHelper.NowUnixMillis();
                                    }
                                    else
                                    {
                                        Utilities.DeleteFile(settingsPath + ".lock");
                                    }
                                }
                                ah = Utilities.TryAcquireLock(null, settingsPath);
                            }
                            // Settings are reloaded under the lock and the state is judged again,
                            // so values written to the file while waiting are used.
                            LoadSettings();
                            ag = GetTokenState();
                            // For EXPIRING or MISSING_EXPIRES the method waits a further am
                            // milliseconds before deciding whether to refresh.
                            if ((ag == OAuthTokenState.EXPIRING || ag == OAuthTokenState.MISSING_EXPIRES) && am > 0)
                            {
                                var ap = SystemHelper.NowUnixMillis();
                                while (SystemHelper.NowUnixMillis() - ap < am) Utilities.WaitOnLock(LockObject, 50, true);
                            }
                            if (ag != OAuthTokenState.UP_TO_DATE) RefreshToken(ag, p);
                        }
                        finally
                        {
                            Utilities.DeleteFile(ah);
                        }
                    }
                    else
                    {
                        RefreshToken(ag, p);
                    }
                }
                // The _persist_ values are passed to connection.B under their plain names, whether
                // or not a refresh ran.
                var z = GetProperty("_persist_oauthaccesstoken");
                if (z.Length > 0) connection.B("oauthaccesstoken", z);
                var aq = GetProperty("_persist_oauthaccesstokensecret");
                if (aq.Length > 0) connection.B("oauthaccesstokensecret", aq);
                var au = GetProperty("_persist_oauthserverurl");
                if (au.Length > 0) connection.B("oauthserverurl", au);
                var av = GetProperty("_persist_companyid");
                if (av.Length > 0) connection.B("companyid", av);
                var aw = GetProperty("_persist_instanceurl");
                if (aw.Length > 0) connection.B("instanceurl", aw);
            }
        }

        /// <summary>
        /// Picks the token action from state c, initiate mode g and flag e. MISSING_ACCESS in mode
        /// 1 requests a new token. EXPIRED or EXPIRING requests a new token when e is set,
        /// otherwise refreshes with a refresh token, otherwise requests a new one in mode 1.
        /// MISSING_ACCESS or MISSING_EXPIRES with a refresh token refreshes. For example, EXPIRING
        /// in mode 2 with no refresh token does nothing.
        /// </summary>
        private void RefreshToken(OAuthTokenState c, bool e)
        {
            var g = this.GetInitiateMode();
            var p = this.GetRefreshToken();
            if (c == OAuthTokenState.MISSING_ACCESS && g == 1)
            {
                this.RequestNewToken(e);
            }
            else if (c == OAuthTokenState.EXPIRED || c == OAuthTokenState.EXPIRING)
            {
                if (e)
                    this.RequestNewToken(e);
                else if (p.Length > 0)
                    RefreshAccessToken();
                else if (g == 1) this.RequestNewToken(e);
            }
            else if ((c == OAuthTokenState.MISSING_ACCESS || c == OAuthTokenState.MISSING_EXPIRES) && p.Length > 0)
            {
                RefreshAccessToken();
            }
            // Settings are saved even when no branch ran.
            SaveSettings();
        }

        private string GetSettingsLocation()
        {
            var c = GetProperty("OAuthSettingsLocation");
            return (c);
        }

        private string GetAccessToken()
        {
            var c = GetProperty("oauthaccesstoken");
            // An empty live access token falls back to the persisted one.
            if (c.Length <= 0) c = GetProperty("_persist_oauthaccesstoken");
            var e = c;
            return (e);
        }

        private string GetExpiresIn()
        {
            var c = GetProperty("expiresin");
            if (c.Length <= 0)
            {
                c = GetProperty("_persist_oauthexpiresin");
                // The fallback value, even when empty, is passed to connection.B under expiresin.
                // The same happens for oauthrefreshtoken in GetRefreshToken.
                connection.B("expiresin", c);
            }
            var e = c;
            return (e);
        }

        private string GetRefreshToken()
        {
            var c = GetProperty("oauthrefreshtoken");
            if (c.Length <= 0)
            {
                c = GetProperty("_persist_oauthrefreshtoken");
                connection.B("oauthrefreshtoken", c);
            }
            var e = c;
            return (e);
        }

        private int GetInitiateMode()
        {
            // Returns 0 for empty or OFF, 1 for GETANDREFRESH, 2 for REFRESH and 1 for a value
            // SchemaHelper.ParseBoolean accepts; any other value gives 0. GETANDREFRESH is tested
            // before REFRESH. Mode 0 turns off retries and acquisition, and only mode 1 lets
            // RefreshToken fall back to requesting a new token.
            var c = GetProperty("initiateoauth");
            if (Utilities.IsNullOrEmpty(c) || StringUtil.n(c, "OFF")) return (0);
            if (StringUtil.n(c, "GETANDREFRESH")) return (1);
            if (StringUtil.n(c, "REFRESH")) return (2);
            if (SchemaHelper.ParseBoolean(c)) return (1);
            return (0);
        }

        private string GetVerifier()
        {
            var c = GetProperty("oauthverifier");
            return (c);
        }

        /// <summary>
        /// A null property becomes "", so callers can read Length without a null check.
        /// </summary>
        private string GetProperty(string c)
        {
            var e = connection.GetConnectionProperty(c);
            var g = e == null ? "" : e;
            return (g);
        }

        /// <summary>
        /// This is true once an XAuth property list is configured. HasXAuthValues also requires one
        /// of the listed properties to have a non-blank value.
        /// </summary>
        private bool HasXAuthProperties()
        {
            var c = MySqlDbOptions.Config.GetConfigAsString(EvdeFen.Sql.DbOptions.XAuthProperties);
            if (!Utilities.IsNullOrEmpty(c)) return (true);
            return (false);
        }

        private bool HasXAuthValues()
        {
            var c = MySqlDbOptions.Config.GetConfigAsString(EvdeFen.Sql.DbOptions.XAuthProperties);
            if (!Utilities.IsNullOrEmpty(c))
            {
                var e = Utilities.SplitChar(c, true, ',');
                for (var g = 0; g < e.Length; g++)
                {
                    var p = e[g];
                    if (GetProperty(p).Trim().Length > 0) return (true);
                }
            }
            return (false);
        }

        private void RequestNewToken(bool c)
        {
            // CheckPromptMode is looked up with connection.h, with true as its second argument.
            // PromptMode defaults to "prompt".
            var e = connection.h("CheckPromptMode", true);
            var g = Utilities.ValueOrDefault(connection.GetConnectionProperty("PromptMode"), "prompt");
            // A new token needs a prompt. When prompting is checked, PromptMode is noprompt and c
            // is false, a ConnectionException is thrown instead.
            if (e && StringUtil.n(g, "noprompt") && !c) throw ErrorFactory.W("ConnectionException", "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.");
            RunTokenScript(1);
        }

        private void RefreshAccessToken()
        {
            RunTokenScript(0);
        }

        /// <summary>
        /// c is 1 for a new token and 0 for a refresh, the only values the callers pass.
        /// </summary>
        private void RunTokenScript(int c)
        {
            var e = new ExtraInfoMap();
            ExpressionList<Binding> g = null;
            // The timestamp is stored before the script runs, so GetTokenState measures token age
            // from the request start.
            connection.SetConnectionProperty("_persist_token_timestamp", "" + SystemHelper.NowUnixMillis());
            if (c == 1)
            {
                // authmode is WEB when a verifier is present, in which case the verifier is passed
                // too; otherwise it is APP.
                e.a("authmode", (Utilities.IsNullOrEmpty(GetVerifier()) ? "APP" : "WEB"));
                if (!Utilities.IsNullOrEmpty(GetVerifier())) e.a("Verifier", GetVerifier());
                g = ExecuteRows(null, null, 0, "GetOAuthAccessToken.mirorel", e, 0, ExecuteMode.Query);
            }
            else if (c == 0)
            {
                e.a("oauthrefreshtoken", this.GetRefreshToken());
                g = ExecuteRows(null, null, 0, "RefreshOAuthAccessToken.mirorel", e, 0, ExecuteMode.Query);
            }
            // Only the first returned row is stored. No rows leaves the current values as they
            // are.
            if (g.GetCount() > 0) StoreTokenValues(g.GetAt(0));
        }

        /// <summary>
        /// For each settings name g, the row field named by SettingsNames.J(g) is read. When that
        /// value is non-empty, it is passed to connection.B under both names.
        /// </summary>
        private void StoreTokenValues(Binding c)
        {
            var e = SettingsNames.n();
            while (e.HasMore())
            {
                var g = (string)e.NextItem();
                var p = SettingsNames.J(g);
                var v = c.pK(p);
                if (!Utilities.IsNullOrEmpty(v))
                {
                    connection.B(g, v);
                    connection.B(p, v);
                }
            }
        }

        /// <summary>
        /// The timestamp and the elapsed time are in milliseconds, while expiresin is in seconds
        /// and -1 means never expiring. Int64.Parse throws on non-numeric text. A token counts as
        /// near expiry past 90% of its life or with under 10 s left. It is EXPIRING until 2 s past
        /// expiry and EXPIRED after that. For example, expiresin 3600 gives z = 3,600,000. Then w =
        /// 3,300,000 is EXPIRING and w = 3,603,000 is EXPIRED. An expiresin of 1 is EXPIRING before
        /// 3000 ms and EXPIRED after.
        /// </summary>
        private OAuthTokenState GetTokenState()
        {
            if (GetAccessToken().Length <= 0) return (OAuthTokenState.MISSING_ACCESS);
            var c = GetExpiresIn();
            var e = GetProperty("_persist_token_timestamp");
            if (c.Length <= 0 || e.Length <= 0) return (OAuthTokenState.MISSING_EXPIRES);
            var g = Int64.Parse(c);
            if (g == -1) return (OAuthTokenState.UP_TO_DATE);
            var p = Int64.Parse(e);
            var v = SystemHelper.NowUnixMillis();
            var w = v - p;
            var z = g * 1000;
            if (w > (z * 0.90) || (z - w) < 10000)
            {
                if (w < (z + 2000)) return (OAuthTokenState.EXPIRING);
                return (OAuthTokenState.EXPIRED);
            }
            return (OAuthTokenState.UP_TO_DATE);
        }

        /// <summary>
        /// Static object passed to Utilities.WaitOnLock in both 50 ms wait loops.
        /// </summary>
        internal static object LockObject = new object();

        /// <summary>
        /// Static lock that serializes AcquireOAuthToken across instances.
        /// </summary>
        private static object SyncRoot2 = new object();
    }
}
