/*
 * Wraps base.Y so that most delegated metadata, transaction and query calls first run an OAuth
 * check through i, which calls L when NeedsOAuth says a token is needed. L loads key=value pairs
 * from the OAuth settings file into connection properties and grades the stored token with
 * GetTokenState. When the token is not valid, L requests a new one or refreshes it under a static
 * lock, and also under a lock tied to the settings path when one is set. It then writes the
 * persisted values back through SaveSettings. Token values live twice in the connection
 * properties, under a live name and a _persist_ name, and V ties each persisted name to its live
 * name. Cursors from ExecuteQuery get this object as a next-page watcher, and Un runs L when the
 * _nextpage_ensureoauth property allows it.
 */
using System;
using System.IO;

namespace kwo170n
{

    /// <summary>
    /// Connection wrapper that runs the OAuth token check before each delegated operation. On an
    /// EHp from the wrapped connection it retries the operation once, but only when initiate
    /// mode is not OFF.
    /// </summary>
    internal class nTH : nTv, IPageWatcher
    {
        /// <summary>
        /// Connection property names. The _persist_ names hold the copies that are saved to and
        /// loaded from the settings file.
        /// </summary>
        public const string dfq = "initiateoauth";
        public const string dfr = "xauthproperties";
        public const string H = "authmode";
        public const string p = "oauthaccesstoken";
        public const string c = "expiresin";
        public const string d = "oauthrefreshtoken";
        public const string F = "oauthaccesstokensecret";
        public const string dfs = "oauthclientid";
        public const string G = "oauthclientsecret";
        public const string O = "oauthserverurl";
        public const string E = "oauthjwtcert";
        public const string S = "oauthverifier";
        public const string j = "companyid";
        public const string q = "instanceurl";
        public const string M = "GetOAuthAccessToken.mirorel";
        public const string I = "GetOAuthAccessToken";
        public const string dft = "RefreshOAuthAccessToken.mirorel";
        public const string dfu = "_persist_";
        public const string U = "_persist_token_timestamp";
        public const string W = "_persist_oauthexpiresin";
        public const string Y = "_persist_oauthaccesstoken";
        public const string dfv = "_persist_oauthrefreshtoken";
        public const string dfw = "_persist_oauthaccesstokensecret";
        public const string A = "_persist_oauthserverurl";
        public const string dfx = "_persist_instanceurl";
        public const string z = "_persist_companyid";
        public const string NT = "OAuthTokenLeaseTime";
        public const string NN = "_nextpage_ensureoauth";
        /// <summary>
        /// Argument values for RequestToken: 0 refreshes with the stored refresh token and 1 asks
        /// for a new token. RequestToken itself switches on the literals.
        /// </summary>
        private const int RefreshTokenRequest = 0;

        private const int AccessTokenRequest = 1;

        /// <summary>
        /// Values returned by GetInitiateMode. Callers compare against the plain numbers 0, 1 and 2
        /// rather than these names.
        /// </summary>
        private const int InitiateOff = 0;

        private const int InitiateGetAndRefresh = 1;

        private const int InitiateRefresh = 2;

        /// <summary>
        /// Floor in milliseconds for the lease time that L uses; L compares against the literal
        /// 2000.
        /// </summary>
        private const int MinimumLeaseTime = 2000;

        /// <summary>
        /// Maps each _persist_ property name to its live property name. BuildSettingsText walks its
        /// keys to write the file. StoreTokenResult reads each live name from a token result and
        /// writes the value under both names. The token timestamp maps to itself.
        /// </summary>
        protected internal nn<string, string> V = null;

        /// <summary>
        /// F holds the resolved settings file path, and an empty path makes L skip the file lock. g
        /// says whether read and write errors are thrown as OauthException; the constructor sets it
        /// to true.
        /// </summary>
        private REQ.h settings = null;

        /// <summary>
        /// Set only while RetryOnce runs. The catch blocks check it, so an EHp thrown by the
        /// retried call is rethrown instead of starting a second retry.
        /// </summary>
        private bool retrying = false;

        /// <summary>
        /// Runs h with retrying set and clears the flag in finally, even when h throws, so a later
        /// call on this instance can retry again.
        /// </summary>
        private T RetryOnce<T>(Func<T> h)
        {
            base.j.Q(nTH.c, "1");
            this.retrying = true;
            try
            {
                return h();
            }
            finally
            {
                this.retrying = false;
            }
        }

        /// <summary>
        /// Lets the void operations share RetryOnce by wrapping the action in a function whose
        /// result is discarded.
        /// </summary>
        private void RetryOnceVoid(Action h)
        {
            this.RetryOnce<bool>(() => { h(); return true; });
        }

        /// <summary>
        /// Sets base.D to false, which NeedsOAuth uses as its reentry guard, and fills V with eight
        /// persisted-to-live name pairs.
        /// </summary>
        public nTH(nvp h)
            : base(h)
        {
            this.settings = new REQ.h();
            this.settings.F = null;
            this.settings.g = true;
            base.D = false;
            this.V = new nn<string, string>();
            this.V.t(nTH.dfv, nTH.d);
            this.V.t(nTH.Y, nTH.p);
            this.V.t(nTH.W, nTH.c);
            this.V.t(nTH.dfw, nTH.F);
            this.V.t(nTH.U, nTH.U);
            this.V.t(nTH.z, nTH.j);
            this.V.t(nTH.dfx, nTH.q);
            this.V.t(nTH.A, nTH.O);
        }

        public override void SetConnection(IConnectionInfo h)
        {
            base.SetConnection(h);
        }

        public override bool GetAutoCommit()
        {
            // Calls of kind nTF.H run the OAuth check before delegating. With no base.Y this
            // reports true.
            this.i(nTF.H);
            bool result;
            try
            {
                result = ((base.Y != null) ? base.Y.GetAutoCommit() : true);
            }
            catch (EHp eHp)
            {
                object obj = eHp;
                if (this.GetInitiateMode() != 0 && !this.retrying)
                {
                    // Writing "1" to expiresin makes the token look nearly expired on the next
                    // check, which forces a refresh or new request before the retry. The retry
                    // runs once, and a failure during it is rethrown.
                    result = this.RetryOnce(() => this.GetAutoCommit());
                }
                else
                {
                    throw ((EHp)obj);
                }
            }
            return result;
        }

        public override void SetAutoCommit(bool h)
        {
            // Without base.Y the value is dropped once the check has run.
            this.i(nTF.H);
            try
            {
                if (base.Y != null)
                {
                    base.Y.SetAutoCommit(h);
                }
            }
            catch (EHp eHp)
            {
                object obj = eHp;
                if (this.GetInitiateMode() != 0 && !this.retrying)
                {
                    this.RetryOnceVoid(() => this.SetAutoCommit(h));
                }
                else
                {
                    throw ((EHp)obj);
                }
            }
        }

        public override void BeginTransaction()
        {
            // The transaction calls below follow the same check, delegate and retry pattern, and
            // do nothing beyond the check when base.Y is null.
            this.i(nTF.H);
            try
            {
                if (base.Y != null)
                {
                    base.Y.BeginTransaction();
                }
            }
            catch (EHp eHp)
            {
                object obj = eHp;
                if (this.GetInitiateMode() != 0 && !this.retrying)
                {
                    this.RetryOnceVoid(() => this.BeginTransaction());
                }
                else
                {
                    throw ((EHp)obj);
                }
            }
        }

        public override void CommitTransaction()
        {
            this.i(nTF.H);
            try
            {
                if (base.Y != null)
                {
                    base.Y.CommitTransaction();
                }
            }
            catch (EHp eHp)
            {
                object obj = eHp;
                if (this.GetInitiateMode() != 0 && !this.retrying)
                {
                    this.RetryOnceVoid(() => this.CommitTransaction());
                }
                else
                {
                    throw ((EHp)obj);
                }
            }
        }

        public override void RollbackTransaction()
        {
            this.i(nTF.H);
            try
            {
                if (base.Y != null)
                {
                    base.Y.RollbackTransaction();
                }
            }
            catch (EHp eHp)
            {
                object obj = eHp;
                if (this.GetInitiateMode() != 0 && !this.retrying)
                {
                    this.RetryOnceVoid(() => this.RollbackTransaction());
                }
                else
                {
                    throw ((EHp)obj);
                }
            }
        }

        public override int GetIsolationLevel()
        {
            this.i(nTF.H);
            int result;
            try
            {
                // Without a wrapped connection the method reports -1.
                result = -1;
                if (base.Y != null)
                {
                    result = base.Y.GetIsolationLevel();
                }
            }
            catch (EHp eHp)
            {
                object obj = eHp;
                if (this.GetInitiateMode() != 0 && !this.retrying)
                {
                    result = this.RetryOnce(() => this.GetIsolationLevel());
                }
                else
                {
                    throw ((EHp)obj);
                }
            }
            return result;
        }

        public override void SetIsolationLevel(int h)
        {
            this.i(nTF.H);
            try
            {
                if (base.Y != null)
                {
                    base.Y.SetIsolationLevel(h);
                }
            }
            catch (EHp eHp)
            {
                object obj = eHp;
                if (this.GetInitiateMode() != 0 && !this.retrying)
                {
                    this.RetryOnceVoid(() => this.SetIsolationLevel(h));
                }
                else
                {
                    throw ((EHp)obj);
                }
            }
        }

        /// <summary>
        /// Does nothing: it neither reaches base.Y nor runs the OAuth check.
        /// </summary>
        public override void Reset()
        {
        }

        public override string[] GetCatalogs()
        {
            // GetCatalogs and GetSchemas skip both the OAuth check and the EHp retry, and return
            // an empty array when base.Y is null.
            return (string[])((base.Y == null) ? new string[0] : base.Y.GetCatalogs());
        }

        public override SchemaDescription[] GetSchemas(string h)
        {
            return (SchemaDescription[])((base.Y == null) ? new SchemaDescription[0] : base.Y.GetSchemas(h));
        }

        public override TableDescription[] GetTables(string h, string s, string ab)
        {
            // Here the value is returned from inside try, so a retry result goes straight back
            // from the catch block. GetColumns, GetIndexes, GetProcedures and
            // GetProcedureParameters use the same shape.
            this.i(nTF.H);
            try
            {
                if (base.Y != null)
                {
                    return (TableDescription[])base.Y.GetTables(h, s, ab);
                }
                return new TableDescription[0];
            }
            catch (EHp eHp)
            {
                object obj = eHp;
                if (this.GetInitiateMode() != 0 && !this.retrying)
                {
                    return this.RetryOnce(() => this.GetTables(h, s, ab));
                }
                throw ((EHp)obj);
            }
        }

        public override TableDescription[] GetViews(string h, string s, string ab)
        {
            this.i(nTF.H);
            TableDescription[] result;
            try
            {
                if (base.Y != null)
                {
                    result = (TableDescription[])base.Y.GetViews(h, s, ab);
                }
                else
                {
                    result = new TableDescription[0];
                }
            }
            catch (EHp eHp)
            {
                object obj = eHp;
                if (this.GetInitiateMode() != 0 && !this.retrying)
                {
                    result = this.RetryOnce(() => this.GetViews(h, s, ab));
                }
                else
                {
                    throw ((EHp)obj);
                }
            }
            return result;
        }

        public override ColumnDescription[] GetColumns(string h, string s, string ab)
        {
            this.i(nTF.H);
            try
            {
                if (base.Y != null)
                {
                    return (ColumnDescription[])base.Y.GetColumns(h, s, ab);
                }
                return new ColumnDescription[0];
            }
            catch (EHp eHp)
            {
                object obj = eHp;
                if (this.GetInitiateMode() != 0 && !this.retrying)
                {
                    return this.RetryOnce(() => this.GetColumns(h, s, ab));
                }
                throw ((EHp)obj);
            }
        }

        public override ESv[] GetIndexes(string h, string s, string ab)
        {
            this.i(nTF.H);
            try
            {
                if (base.Y != null)
                {
                    return (ESv[])base.Y.GetIndexes(h, s, ab);
                }
                return new ESv[0];
            }
            catch (EHp eHp)
            {
                object obj = eHp;
                if (this.GetInitiateMode() != 0 && !this.retrying)
                {
                    return this.RetryOnce(() => this.GetIndexes(h, s, ab));
                }
                throw ((EHp)obj);
            }
        }

        public override ProcedureDescription[] GetProcedures(string h, string s, string ab)
        {
            this.i(nTF.H);
            try
            {
                if (base.Y != null)
                {
                    return (ProcedureDescription[])base.Y.GetProcedures(h, s, ab);
                }
                return new ProcedureDescription[0];
            }
            catch (EHp eHp)
            {
                object obj = eHp;
                if (this.GetInitiateMode() != 0 && !this.retrying)
                {
                    return this.RetryOnce(() => this.GetProcedures(h, s, ab));
                }
                throw ((EHp)obj);
            }
        }

        public override ProcedureParameterDescription[] GetProcedureParameters(string h, string s, string ab)
        {
            this.i(nTF.H);
            try
            {
                if (base.Y != null)
                {
                    return (ProcedureParameterDescription[])base.Y.GetProcedureParameters(h, s, ab);
                }
                return new ProcedureParameterDescription[0];
            }
            catch (EHp eHp)
            {
                object obj = eHp;
                if (this.GetInitiateMode() != 0 && !this.retrying)
                {
                    return this.RetryOnce(() => this.GetProcedureParameters(h, s, ab));
                }
                throw ((EHp)obj);
            }
        }

        public override IResultCursor ExecuteQuery(ESa h, StatementParameterList s, int ab)
        {
            // Query execution checks with nTF.c instead of nTF.H.
            this.i(nTF.c);
            IResultCursor result;
            try
            {
                if (base.Y != null)
                {
                    // The cursor from base.Y gets this object added as a next-page watcher before
                    // it is handed back. With no base.Y the result is null.
                    object obj = base.Y.ExecuteQuery(h, s, ab);
                    (obj as IResultCursor).AddNextPageWatcher(this);
                    result = (IResultCursor)obj;
                }
                else
                {
                    result = null;
                }
            }
            catch (EHp eHp)
            {
                object obj2 = eHp;
                if (this.GetInitiateMode() != 0 && !this.retrying)
                {
                    result = this.RetryOnce(() => this.ExecuteQuery(h, s, ab));
                }
                else
                {
                    throw ((EHp)obj2);
                }
            }
            return result;
        }

        public override void TestConnection()
        {
            // Also checks with nTF.c.
            this.i(nTF.c);
            try
            {
                if (base.Y != null)
                {
                    base.Y.TestConnection();
                }
            }
            catch (EHp eHp)
            {
                object obj = eHp;
                if (this.GetInitiateMode() != 0 && !this.retrying)
                {
                    this.RetryOnceVoid(() => this.TestConnection());
                }
                else
                {
                    throw ((EHp)obj);
                }
            }
        }

        public override void Connect()
        {
            // w runs L when NeedsOAuth holds and calls base.Y.Connect itself; the try block below
            // then calls base.Y.Connect again.
            w();
            try
            {
                if (base.Y != null)
                {
                    base.Y.Connect();
                }
            }
            catch (EHp eHp)
            {
                object obj = eHp;
                if (this.GetInitiateMode() != 0 && !this.retrying)
                {
                    this.RetryOnceVoid(() => this.Connect());
                }
                else
                {
                    throw ((EHp)obj);
                }
            }
        }

        public override void Disconnect()
        {
            // No OAuth check or retry; the call goes straight to base.Y when it is present.
            if (base.Y != null)
            {
                base.Y.Disconnect();
            }
        }

        public void w()
        {
            // Unlike i, this asks NeedsOAuth without regard to the kind of call.
            if (this.NeedsOAuth())
            {
                L();
            }
            if (base.Y != null)
            {
                base.Y.Connect();
            }
        }

        public void Un()
        {
            // Runs L without asking NeedsOAuth, when StringTools.FV reads the
            // _nextpage_ensureoauth property as true. True is passed as its second argument.
            if (StringTools.FV(ReadProperty("_nextpage_ensureoauth"), true))
            {
                L();
            }
        }

        public void i(nTF h)
        {
            // Calls of kind nTF.b or nTF.Y never trigger L here. Every other kind does when
            // NeedsOAuth returns true.
            bool flag2 = h == nTF.b;
            bool flag3 = h == nTF.Y;
            if (!(flag2 || flag3) && this.NeedsOAuth())
            {
                L();
            }
        }

        private bool NeedsOAuth()
        {
            bool result;
            // base.D guards reentry: while it is true, a nested call returns false at once. The
            // finally block clears it even when the lookup throws.
            if (base.D)
            {
                result = false;
            }
            else
            {
                try
                {
                    base.D = true;
                    string connectionProperty = ProcessOptions.A.Q(OptionKey.QK);
                    // Option QK must be "*" or "Always", and the initiate mode must not be OFF.
                    // With "*", the base.j.L lookup for GetOAuthAccessToken must also give a
                    // nonzero y().
                    if (connectionProperty != "*" && connectionProperty != "Always")
                    {
                        result = false;
                    }
                    else
                    {
                        bool flag2 = GetInitiateMode() != 0;
                        if (flag2 && connectionProperty != "Always")
                        {
                            object obj = base.j.L(null, null, nTH.I);
                            if ((obj as nBd).y() == 0)
                            {
                                flag2 = false;
                            }
                        }
                        result = flag2;
                    }
                }
                finally
                {
                    base.D = false;
                }
            }
            return result;
        }

        private void LoadSettings()
        {
            // Expands %APPDATA% with nLj.L(). It also turns forward slashes into backslashes when
            // kwo170n.L.T is a backslash, so the path can match the default path, which is built
            // with backslashes below.
            this.settings.F = this.GetSettingsLocation();
            if (this.settings.F.Contains("%APPDATA%"))
            {
                this.settings.F = this.settings.F.Replace("%APPDATA%", nLj.L());
            }
            if (this.settings.F.Contains("/") && kwo170n.L.T == "\\")
            {
                this.settings.F = this.settings.F.Replace("/", "\\");
            }
            // Only a non-empty path is read. text is the file actually read and may differ from
            // settings.F.
            if (this.settings.F.Length > 0)
            {
                string text = this.settings.F;
                bool flag = false;
                // For the default path under nLj.L(), when P() is false for it, OAuthSettings.txt
                // joined to nLj.a() is read instead. flag marks this case so the finally block
                // calls u() on that file after reading. settings.F keeps the default path, so
                // SaveSettings writes there.
                if (this.settings.F == nLj.L() + "\\EvdeFen\\APIServer Data Provider\\OAuthSettings.txt")
                {
                    L l2 = new L(this.settings.F);
                    if (!l2.P())
                    {
                        L l3 = new L(StringTools.T(nLj.a(), "OAuthSettings.txt"));
                        if (l3.P())
                        {
                            text = StringTools.T(nLj.a(), "OAuthSettings.txt");
                            flag = true;
                        }
                    }
                }
                else
                {
                    // For any other path, when P() holds and f() does not, OAuthSettings.txt is
                    // joined onto it and both settings.F and text take the joined path.
                    L l4 = new L(this.settings.F);
                    if (l4.P() && !l4.f())
                    {
                        this.settings.F = StringTools.T(this.settings.F, "OAuthSettings.txt");
                        text = this.settings.F;
                    }
                }
                L l5 = new L(text);
                if (l5.P())
                {
                    StreamReader streamReader = null;
                    try
                    {
                        streamReader = new StreamReader(text);
                        string text2;
                        while ((text2 = streamReader.ReadLine()) != null)
                        {
                            // Each line is trimmed and split at its first '=', so the value may
                            // contain '='; for example, "a=b=c" stores "b=c" under "a". Lines
                            // without '=' are skipped. Keys are not checked, so any property named
                            // in the file is set through base.j.Q.
                            string line = text2.Trim();
                            int num = line.IndexOf('=');
                            if (num != -1)
                            {
                                string key = line.Substring(0, num);
                                object value = line.Substring(num + 1);
                                base.j.Q(key, value);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Read errors surface as OauthException only when settings.g is true.
                        // Otherwise the lines read before the error stay applied.
                        if (this.settings.g)
                        {
                            throw ProviderMessages.T("OauthException", "An error was encountered when reading the OAuthSettings: [{0}]", new object[]
                            {
                                StringTools.FK(ex)
                            });
                        }
                    }
                    finally
                    {
                        // Failures while closing the reader or calling u() are swallowed, so they
                        // never replace an earlier exception or the result of the read.
                        if (streamReader != null)
                        {
                            try
                            {
                                streamReader.Close();
                            }
                            catch (Exception)
                            {
                            }
                        }
                        if (flag)
                        {
                            try
                            {
                                l5.u();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }

        private void SaveSettings()
        {
            // Nothing is written without a path. Otherwise d() is called on the L built from the
            // path's j() when P() is false for it, and u() is called on the file itself when P()
            // holds. Only then does StringTools.g write the text.
            if (StringTools.jd(this.settings.F))
            {
                return;
            }
            object obj = new L(this.settings.F);
            object obj2 = (obj as L).j();
            object obj3 = new L((string)obj2);
            if (!((L)obj3).P())
            {
                (obj3 as L).d();
            }
            if (((L)obj).P())
            {
                ((L)obj).u();
            }
            try
            {
                StringTools.g(this.BuildSettingsText(), this.settings.F);
            }
            catch (Exception ex)
            {
                object obj4 = ex;
                // Write errors follow the same settings.g rule as reads.
                if (this.settings.g)
                {
                    throw ProviderMessages.T("OauthException", "An error was encountered when writing the OAuthSettings to disk: [{0}]", new object[]
                    {
                        StringTools.FK(obj4 as Exception)
                    });
                }
            }
        }

        private string BuildSettingsText()
        {
            EF eF = new EF();
            object obj = nCT.A('Ȩ', 622);
            // Walks V's keys, which are the _persist_ names. The file therefore holds only
            // persisted names, and LoadSettings restores them to the same properties.
            a enumerator = this.V.c();
            while (enumerator.l())
            {
                string text = (string)enumerator.A();
                string value = this.ReadProperty(text);
                // Only persisted keys with a non-empty value are written. The file stores each
                // value under its persisted key.
                if (!StringTools.jd(value))
                {
                    eF.l(text).l("=").l(value).l((string)obj);
                }
            }
            return (string)nXk.Y(eF, 576, 'ȍ');
        }

        /// <summary>
        /// Update the OAuth settings
        /// </summary>
        public void L()
        {
            // With EnforceOAuth false, any auth property named in option Qa that has a value skips
            // all OAuth work. With EnforceOAuth true, that shortcut is not taken and the user and
            // password properties are blanked first.
            bool enforceCheck = StringTools.FV(ReadProperty("EnforceOAuth"), false);

            if (!enforceCheck && IsAnyAuthPropertySet())
            {
                return;
            }

            if (enforceCheck)
            {
                base.j.SetConnectionProperty("user", "");
                base.j.SetConnectionProperty("password", "");
            }

            // settingsLock is static, so every nTH instance in the process runs this block one
            // caller at a time. The returns inside the block release the lock.
            lock (settingsLock)
            {
                LoadSettings();
                if (GetInitiateMode() == 0)
                {
                    return;
                }
                object connectionProperty = ReadProperty("oauthclientid");
                object connectionProperty2 = ReadProperty("oauthclientsecret");
                bool hasJwtCert = !StringTools.jd(ReadProperty("oauthjwtcert"));
                bool allowWithoutClient = ProcessOptions.A.i(OptionKey.FY);
                // Without both a client id and a client secret, OAuth still goes on when option FY
                // holds or a JWT certificate is set. Otherwise it throws, unless option Qa names
                // auth properties, in which case L returns quietly.
                if (((connectionProperty as string).Length <= 0 || (connectionProperty2 as string).Length <= 0) && !allowWithoutClient && !hasJwtCert)
                {
                    bool result = HasAuthProperties();
                    if (!result)
                    {
                        throw ProviderMessages.T("OauthException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", new object[0]);
                    }
                    else
                    {
                        return;
                    }
                }
                nTH.TokenState state = GetTokenState();
                if (state != nTH.TokenState.Valid)
                {
                    // With a settings path, the token is only acquired after StringTools.u yields
                    // a lock path for settings.F. Without a path, it is acquired directly.
                    if (settings.F.Length > 0)
                    {
                        // text is the lock path obtained by StringTools.u, and an empty result means
                        // another holder has it. The finally block releases whatever was obtained.
                        string text = StringTools.u((string)null, settings.F);
                        try
                        {
                            // num3 is the lease: the larger of base.j.mQ() times 1000 and
                            // OAuthTokenLeaseTime, where the lease time is first raised to at
                            // least 2000. Example: an mQ() of 30 and a lease of 500 give num4 2000
                            // and num3 30000.
                            long num2 = kwo170n.E.T();
                            long num3 = (long)base.j.mQ() * 1000L;
                            int num4 = StringTools.FK(this.ReadProperty(nTH.NT), 2000);
                            if (num4 < 2000)
                            {
                                num4 = 2000;
                            }
                            if (num3 < (long)num4)
                            {
                                num3 = (long)num4;
                            }
                            // A .lock file whose StringTools.S value is older than now minus the
                            // lease is passed to StringTools.g before the wait starts.
                            if (StringTools.S(settings.F + ".lock") < num2 - num3)
                            {
                                StringTools.g(settings.F + ".lock");
                            }
                            // Polls on waitLock in steps of 50. Once the lease has passed since
                            // num2, a .lock file with an S value newer than num2 restarts the wait
                            // window; an older one is passed to StringTools.g. The lock is
                            // requested again on each pass.
                            while (text == "")
                            {
                                StringTools.K(waitLock, 50, true);
                                if (kwo170n.E.T() > num2 + num3)
                                {
                                    if (StringTools.S(settings.F + ".lock") > num2)
                                    {
                                        num2 = kwo170n.E.T();
                                    }
                                    else
                                    {
                                        StringTools.g(settings.F + ".lock");
                                    }
                                }
                                text = StringTools.u((string)null, settings.F);
                            }
                            // Re-reads the file and regrades the token once the lock is held, so
                            // values written to the file while this caller waited are picked up
                            // instead of a token being requested again.
                            LoadSettings();
                            state = GetTokenState();
                            // A token near expiry or of unknown expiry makes the caller wait num4
                            // milliseconds before acquiring. The state is not graded again after
                            // this wait.
                            if ((state == nTH.TokenState.NearExpiry || state == nTH.TokenState.UnknownExpiry) && num4 > 0)
                            {
                                long num5 = kwo170n.E.T();
                                while (kwo170n.E.T() - num5 < (long)num4)
                                {
                                    StringTools.K(waitLock, 50, true);
                                }
                            }
                            if (state != nTH.TokenState.Valid)
                            {
                                AcquireToken(state, hasJwtCert);
                            }
                        }
                        finally
                        {
                            StringTools.g(text);
                        }
                    }
                    else
                    {
                        AcquireToken(state, hasJwtCert);
                    }
                }

                // Copies each non-empty persisted value into its live property whenever L gets
                // past the client checks, even for a valid token. expiresin and the refresh token
                // are not copied here; GetExpiresIn and GetRefreshToken fall back to their
                // persisted names when read.
                object obj = ReadProperty("_persist_oauthaccesstoken");
                if ((obj as string).Length > 0)
                {
                    base.j.Q("oauthaccesstoken", obj);
                }
                object obj2 = ReadProperty("_persist_oauthaccesstokensecret");
                if ((obj2 as string).Length > 0)
                {
                    base.j.Q("oauthaccesstokensecret", obj2);
                }
                object obj3 = ReadProperty("_persist_oauthserverurl");
                if ((obj3 as string).Length > 0)
                {
                    base.j.Q("oauthserverurl", obj3);
                }
                object obj4 = ReadProperty("_persist_companyid");
                if ((obj4 as string).Length > 0)
                {
                    base.j.Q("companyid", obj4);
                }
                object obj5 = ReadProperty("_persist_instanceurl");
                if ((obj5 as string).Length > 0)
                {
                    base.j.Q("instanceurl", obj5);
                }
            }
        }

        private void AcquireToken(nTH.TokenState h, bool s)
        {
            // h is the token state and s says a JWT certificate is set; mode 1 is GETANDREFRESH
            // and mode 2 is REFRESH. No token under mode 1 gets a new token. For an expired or
            // nearly expired token, a JWT certificate gets a new token, else a stored refresh
            // token is used, else mode 1 gets a new token. No token under another mode, or unknown
            // expiry, is refreshed only when a refresh token exists. SaveSettings runs in every
            // case, even when nothing was requested.
            int num = GetInitiateMode();
            string ab = GetRefreshToken();
            if (h == nTH.TokenState.NoToken && num == 1)
            {
                RequestNewToken(s);
            }
            else if (h == nTH.TokenState.Expired || h == nTH.TokenState.NearExpiry)
            {
                if (s)
                {
                    RequestNewToken(s);
                }
                else if ((ab as string).Length > 0)
                {
                    RefreshAccessToken();
                }
                else if (num == 1)
                {
                    RequestNewToken(s);
                }
            }
            else if ((h == nTH.TokenState.NoToken || h == nTH.TokenState.UnknownExpiry) && (ab as string).Length > 0)
            {
                RefreshAccessToken();
            }
            SaveSettings();
        }

        private string GetSettingsLocation()
        {
            // Reads as "" when the property is not a string, and LoadSettings then reads no file.
            return (string)ReadProperty("OAuthSettingsLocation");
        }

        private string GetAccessToken()
        {
            // Falls back to the persisted access token without copying it into the live property.
            string result = (string)ReadProperty("oauthaccesstoken");
            if ((result as string).Length <= 0)
            {
                result = (string)ReadProperty("_persist_oauthaccesstoken");
            }
            return result;
        }

        private string GetExpiresIn()
        {
            // When the live value is empty, the persisted value is read and also written to the
            // live expiresin property. The "1" that RetryOnce writes lands in that same live
            // property, which is read first.
            string text = (string)ReadProperty("expiresin");
            if ((text as string).Length <= 0)
            {
                text = (string)ReadProperty("_persist_oauthexpiresin");
                base.j.Q("expiresin", text);
            }
            return (string)text;
        }

        private string GetRefreshToken()
        {
            // Same fallback as GetExpiresIn: an empty live refresh token is replaced from the
            // persisted one and written back.
            string text = (string)ReadProperty("oauthrefreshtoken");
            if ((text as string).Length <= 0)
            {
                text = (string)ReadProperty("_persist_oauthrefreshtoken");
                base.j.Q("oauthrefreshtoken", (object)text);
            }
            return (string)text;
        }

        private int GetInitiateMode()
        {
            string connectionProperty = ReadProperty("initiateoauth");
            int result;
            // Empty or OFF gives 0, GETANDREFRESH gives 1 and REFRESH gives 2. Any other value
            // gives 1 when nLj.E accepts it, and 0 otherwise.
            if (StringTools.jd(connectionProperty) || Ek.p(connectionProperty, "OFF"))
            {
                result = 0;
            }
            else if (Ek.p(connectionProperty, "GETANDREFRESH"))
            {
                result = 1;
            }
            else if (Ek.p(connectionProperty, "REFRESH"))
            {
                result = 2;
            }
            else if (nLj.E(connectionProperty))
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        private string GetVerifier()
        {
            // An empty result makes RequestToken use the APP auth mode instead of WEB.
            object connectionProperty = this.ReadProperty("oauthverifier");
            return connectionProperty as string;
        }

        private string ReadProperty(string h)
        {
            object connectionProperty = base.j.GetConnectionProperty(h);
            // Any non-string value, null included, reads as "", so callers can take Length without
            // a null check.
            object result = (connectionProperty is string) ? ((string)connectionProperty) : "";
            return result as string;
        }

        private bool HasAuthProperties()
        {
            string authProperties = ProcessOptions.A.Q(OptionKey.Qa);
            return !StringTools.jd(authProperties);
        }

        private bool IsAnyAuthPropertySet()
        {
            string authProperties = ProcessOptions.A.Q(OptionKey.Qa);
            bool result;
            if (!StringTools.jd(authProperties))
            {
                // Returns true as soon as one property named in option Qa has a non-blank value
                // after trimming.
                string[] array = Asn1Codec.StringUtil.SplitTrimmed(authProperties, true, ',');
                foreach (string text in array)
                {
                    if (this.ReadProperty(text).Trim().Length > 0)
                    {
                        result = true;
                        return result;
                    }
                }
            }
            result = false;
            return result;
        }

        private void RequestNewToken(bool h)
        {
            // h is the JWT flag from L. When base.j.m gives true for CheckPromptMode and
            // PromptMode reads noprompt, with "prompt" passed to StringTools.FI, a request without
            // a JWT certificate is refused with a ConnectionException and never reaches
            // RequestToken.
            bool flag = base.j.m("CheckPromptMode", true);
            object connectionProperty = StringTools.FI(base.j.GetConnectionProperty("PromptMode"), "prompt");
            if (flag && Ek.p(connectionProperty as string, "noprompt") && !h)
            {
                throw ProviderMessages.T("ConnectionException", "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.", new object[0]);
            }
            this.RequestToken(1);
        }

        private void RefreshAccessToken()
        {
            this.RequestToken(0);
        }

        private void RequestToken(int h)
        {
            nk nk = new nk();
            object response = null;
            // The timestamp is stamped before the script runs, so GetTokenState measures a token's
            // age from the time of the request. Any h other than 0 or 1 returns after stamping.
            base.j.SetConnectionProperty("_persist_token_timestamp", "" + kwo170n.E.T());
            switch (h)
            {
                case 1:
                    {
                        if (StringTools.jd(this.GetVerifier()))
                        {
                            nk.R("authmode", "APP");
                        }
                        else
                        {
                            nk.R("authmode", "WEB");
                            nk.R("Verifier", this.GetVerifier());
                        }
                        response = this.C(null, null, 0, nTH.M, nk, 0, nTF.c);
                        break;
                    }
                case 0:
                    {
                        nk.R("oauthrefreshtoken", this.GetRefreshToken());
                        response = this.C(null, null, 0, nTH.dft, nk, 0, nTF.c);
                        break;
                    }
                default:
                    return;
            }
            // Only the first item of the result is stored. An empty result leaves the stored token
            // values as they were, apart from the new timestamp.
            if (((ng<IScriptItem>)response).h() > 0)
            {
                StoreTokenResult(((ng<IScriptItem>)response).Get(0));
            }
        }

        private void StoreTokenResult(IScriptItem h)
        {
            // For each persisted name, reads the live-name field from h through YY and, when
            // StringTools.jd does not hold, writes it under both names, so the next SaveSettings
            // persists it. Because the timestamp key maps to itself, a returned
            // _persist_token_timestamp field replaces the stamp set in RequestToken.
            a enumerator = V.c();
            while (enumerator.l())
            {
                string key = (string)enumerator.A();
                object obj = V.e(key);
                object obj2 = h.YY((string)obj);
                if (!StringTools.jd(obj2 as string))
                {
                    base.j.Q(key, obj2);
                    base.j.Q((string)obj, obj2);
                }
            }
        }

        private nTH.TokenState GetTokenState()
        {
            // A missing access token gives NoToken. A missing expiresin or timestamp gives
            // UnknownExpiry. A parsed expiresin of -1 counts as never expiring.
            if (GetAccessToken().Length <= 0)
            {
                return nTH.TokenState.NoToken;
            }
            object connectionProperty = GetExpiresIn();
            object connectionProperty2 = this.ReadProperty("_persist_token_timestamp");
            if ((connectionProperty as string).Length <= 0 || (connectionProperty2 as string).Length <= 0)
            {
                return nTH.TokenState.UnknownExpiry;
            }
            long num = FFZ.t((string)connectionProperty, 480, 427);
            if (num == -1L)
            {
                return nTH.TokenState.Valid;
            }
            long num2 = FFZ.t((string)connectionProperty2, 853, 798);
            long num3 = kwo170n.E.T();
            long num4 = num3 - num2;
            // Elapsed time is compared with expiresin times 1000. With 3600, num5 is 3600000:
            // NearExpiry once more than 3240000 (90%) has passed, and Expired from 3602000. With
            // 20, num5 is 20000, and the 10000 margin makes it NearExpiry after 10000. With
            // RetryOnce's "1", it is NearExpiry after 900 and Expired from 3000.
            long num5 = num * 1000L;
            if (num4 > (long)((double)num5 * 0.9) || (double)(num5 - num4) < 10000.0)
            {
                if (num4 >= num5 + 2000L)
                {
                    return nTH.TokenState.Expired;
                }
                return nTH.TokenState.NearExpiry;
            }
            return nTH.TokenState.Valid;
        }

        /// <summary>
        /// The monitor passed to StringTools.K in L's polling loops.
        /// </summary>
        private static object waitLock = new object();

        /// <summary>
        /// Static, so L's token work is serialized across all instances in the process.
        /// </summary>
        private static object settingsLock = new object();

        /// <summary>
        /// Grades returned by GetTokenState. AcquireToken chooses a new token or a refresh from
        /// them, and L waits before acquiring for NearExpiry and UnknownExpiry.
        /// </summary>
        private enum TokenState
        {
            Valid,
            Expired,
            NearExpiry,
            UnknownExpiry,
            NoToken
        }

    }
}
