/*
 * Implements an ADO.NET connection on top of the inner connection object inherited from
 * ADOConnectionImpl, adding license validation, connection-string setup, transaction wrappers,
 * schema reads and pool clearing. Construction validates a license, either directly from an
 * explicit runtime key or through the .NET LicenseManager, which calls MySQLConnectionExtraValues
 * to read or save a runtime key. Open calls CheckLicense, then copies each connection-string
 * setting into the inner connection unless one is already set, and raises StateChange when the
 * base open changes the state. Transaction calls reach the inner connection only when the
 * SupportTransaction configuration flag is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

using System.Data;
using System.Data.Common;

using System.Drawing.Design;

using System.Linq;

using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Permissions;

using System.Text;

using System.Resources;
using System.Transactions;
using System.Windows.Forms;

using EvdeFen.Sql;

using SqlFunctions;
using EmbeddedLicense = Asn1Codec.EmbeddedLicense;

namespace System.Data.CData.MySQL {
    /// <summary>
    /// The LicenseProvider attribute is what makes LicenseManager.Validate in the constructor call
    /// MySQLConnectionExtraValues.GetLicense for this type.
    /// </summary>
    [Designer("System.Data.CData.MySQL.MySQLConnectionDesigner, System.Data.CData.MySQL.Designer, Version=17.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
    [LicenseProvider(typeof(MySQLConnectionExtraValues))]
    [ToolboxItem("System.Data.CData.MySQL.MySQLConnectionToolboxItem, System.Data.CData.MySQL.Designer, Version=17.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
    public class MySQLConnection : global::EvdeFen.ADO.ADOConnectionImpl, IDbConnection, IDisposable, ICloneable {
        /// <summary>
        /// Runtime key for this instance; it is set by the constructor, by the RuntimeLicense
        /// setter (including from GetLicense) or by CheckLicense from the connection string's RTK
        /// value.
        /// </summary>
        string rtk = null;
        /// <summary>
        /// Only the design-time path of the constructor assigns this; the runtime path discards the
        /// result of Validate.
        /// </summary>
        License license;
        /// <summary>
        /// Backing store for ConnectionString and the source of the default values that Open copies
        /// into the inner connection.
        /// </summary>
        internal MySQLConnectionStringBuilder connString = new MySQLConnectionStringBuilder();
        /// <summary>
        /// Once true, CheckLicense does nothing; the constructor sets it immediately when it is
        /// given an explicit key.
        /// </summary>
        bool rtk_pass = false; // for runtime license
        /// <summary>
        /// Stays -1 until a Validate call writes it through its ref parameter; CheckLicense reads
        /// it afterwards.
        /// </summary>
        int daysLeft = -1;

        [ParenthesizePropertyName(true)]
        [DefaultValue("CData ADO.NET Provider for MySQL 2017J - www.cdata.co.jp")]
        [Description("Information about the component. Click to visit the product web page.")]
        [Editor(typeof(AboutMySQLConnectionTypeEditor), typeof(UITypeEditor))]
        #pragma warning disable 0109
        public new String About {
        #pragma warning restore
            get {
                String ret = "CData ADO.NET Provider for MySQL 2017J [Build 6656]";
                return ret;
            }
            // The setter discards the value, so designers can show and serialize the property
            // without changing the fixed text.
            set { return; }
        }

        /// <summary>
        /// The same object must be passed to LockContext and UnlockContext, so it is a single
        /// static instance shared by all connections.
        /// </summary>
        static readonly object licenseManagerLock = new object();

        internal override String ProductName() {
            String ret = "CData ADO.NET Provider for MySQL 2017J";
            return ret;
        }

        internal override String ProductVersion() {
            String ret = "17.0.6656.0";
            return ret;
        }

        /// <summary>
        /// Runs once before the first instance or static member is used, so localized messages
        /// already use this culture when the constructors run.
        /// </summary>
        static MySQLConnection() {
            Localizer.SetCulture("jp");
        }

        /// <summary>
        /// Chains with a null key, so a parameterless connection always goes through the
        /// LicenseManager path.
        /// </summary>
        public MySQLConnection() : this("") {
        }
        ~MySQLConnection() {
        }

        /// <summary>
        /// Reads settings.ConnectionString immediately, so a null builder fails with a
        /// NullReferenceException before any license check.
        /// </summary>
        public MySQLConnection(MySQLConnectionStringBuilder settings) : this(settings.ConnectionString, null) {
        }

        public MySQLConnection(MySQLConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) {
        }

        public MySQLConnection(string connectionString) : this(connectionString, null) {
        }
        public MySQLConnection(string connectionString, string rtk) {
            // The string is applied before licensing, so a string that
            // EnsureConnectionStringEditable or the builder rejects stops construction before any
            // key is checked.
            this.ConnectionString = connectionString;

            if (rtk != null) {
                this.rtk = rtk;
                // An explicit key skips LicenseManager entirely; if this call throws, rtk is
                // already stored but rtk_pass stays false.
                LicenseCache.ValidateLicense(15, typeof(MySQLConnection), rtk, ref daysLeft);
                rtk_pass = true;
                return;
            }
            else {
                // At runtime, failures are swallowed so construction still succeeds, and licensing
                // is enforced later by CheckLicense in Open.
                if (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                    // CurrentContext is process-wide, so swapping it is serialized across threads,
                    // and the finally block restores the previous context even when Validate
                    // throws.
                    lock (typeof(LicenseManager)) {
                        LicenseContext licenseContext = LicenseManager.CurrentContext;
                        try {
                            LicenseManager.CurrentContext = new ProviderLicenseContext();
                            LicenseManager.LockContext(licenseManagerLock);
                            // Validate calls GetLicense with this instance, which may push a saved
                            // key into RuntimeLicense.
                            LicenseManager.Validate(typeof(MySQLConnection), this);
                        }
                        catch (Exception) {
                        }
                        finally {
                            LicenseManager.UnlockContext(licenseManagerLock);
                            LicenseManager.CurrentContext = licenseContext;
                        }
                    }
                }
                else {
                    // At design time, exceptions from Validate reach the caller and the license is
                    // kept on the instance.
                    license = LicenseManager.Validate(typeof(MySQLConnection), this);
                }

            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DefaultValue("")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [Category("MySQL")]
        [Browsable(false)]
        public string RuntimeLicense {
            // Returns the cached key if there is one; otherwise it asks LicenseCache once and
            // caches the result. The local daysLeft hides the field, so this getter never changes
            // the field.
            get {
                if (rtk != null && rtk.Length > 0)
                    return rtk;

                try
                {
                    int daysLeft = 0;
                    rtk = LicenseCache.GetRuntimeKey(15, typeof(MySQLConnection), ref daysLeft);
                }
                catch (Exception)
                {

                }
                // Any exception from the lookup is swallowed, so callers get an empty string
                // rather than null.
                return (rtk == null) ? "" : rtk;
            }
            // Null or empty values are ignored. "-" has length 1, so it is first stored and then
            // replaced by null, which clears the key.
            set {
                if (value != null && value.Length > 0)
                    rtk = value;

                if (value == "-")
                    rtk = null;
            }
        }

        #region General Properties

        public override string ConnectionString {
            get { return connString.ConnectionString; }
            set {
                // Runs before the builder changes, so if it throws the previous connection string
                // stays in place.
                EnsureConnectionStringEditable();
                connString.ConnectionString = value;
            }
        }

        public override int ConnectionTimeout {
            get {
                // The value comes from the inner connection's current timeout, not from the
                // builder.
                int ret = InnerConnection.GetTimeoutSeconds();
                return ret;
            }
        }

        public override string Database {
            get {
                // The value is always empty; it does not reflect the Database setting in the
                // connection string.
                string ret = "";
                return ret;
            }
        }

        public override string DataSource {
            get {
                string ret = "CData ADO.NET Provider for MySQL 2017J";
                return ret;
            }
        }

        protected override DbProviderFactory DbProviderFactory {
            get {
                // The base DbConnection uses this to reach the provider's shared factory
                // singleton.
                DbProviderFactory ret = ProviderFactory;
                return ret;
            }
        }

        public MySQLProviderFactory ProviderFactory {
            get {
                MySQLProviderFactory ret = MySQLProviderFactory.Instance;
                return ret;
            }
        }

        public override string ServerVersion {
            get {
                string ret = "17.0.6656.0";
                return ret;
            }
        }

        public override ConnectionState State {
            get {
                // Only Open or Closed can be reported, based solely on whether the inner
                // connection says it is connected.
                ConnectionState ret = InnerConnection.IsConnected() ? ConnectionState.Open : ConnectionState.Closed;
                return ret;
            }
        }
        #endregion

        #region Events

        public event global::EvdeFen.ADO.ADOConnectionImpl.LogEventHandler Log {
            // Adding a handler registers this connection as the log sink. Removing any handler
            // clears the sink to null, whatever other handlers remain.
            add { this.LogHandler += value; InnerConnection.SetLogEventSink(this); }
            remove { InnerConnection.SetLogEventSink(null); this.LogHandler -= value; }
        }

        public event SyncTransformEventHandler SyncTransformSchema {
            add {
                TransformStartedHandler = Delegate.Combine(TransformStartedHandler, value);
                // Each add re-registers this connection for update logging; the remove accessor
                // does not unregister it.
                InnerConnection.SetUpdateLog(this);
            }
            remove {
                TransformStartedHandler = Delegate.Remove(TransformStartedHandler, value);
            }
        }

        public event SyncTransformEventHandler SyncTransformRow {
            add {
                TransformCompletedHandler = Delegate.Combine(TransformCompletedHandler, value);
                InnerConnection.SetUpdateLog(this);
            }
            remove {
                TransformCompletedHandler = Delegate.Remove(TransformCompletedHandler, value);
            }
        }

        #endregion

        #region Public Methods
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
            // The base DbConnection.BeginTransaction routes here, so both entry points share the
            // behaviour below.
            DbTransaction ret = BeginTransaction(isolationLevel);
            return ret;
        }
        public static void RegisterFunction(global::EvdeFen.Sql.IFunction function) {
            // Registration is static, so a registered function applies to the registry as a whole
            // and not to one connection.
            FunctionRegistry.Register(function);
        }
        public MySQLTransaction BeginTransaction(IsolationLevel isolationLevel) {
            // With the flag false, no connection is opened and no transaction is started; the
            // caller still gets a MySQLTransaction object.
            if (MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.SupportTransaction, false)) {
                try {
                    if (State != ConnectionState.Open)
                        Open();

                    // The enum value is passed as a raw int, so IsolationLevel.ReadCommitted
                    // reaches the inner connection as 4096.
                    InnerConnection.SetTransactionIsolation((int)isolationLevel);
                    InnerConnection.StartTransaction();
                }
                catch (Exception e) {
                    throw ErrorMessages3.WrapException(e);
                }
                return new MySQLTransaction(this, isolationLevel);
            }
            else {
                return new MySQLTransaction(this);
            }
        }

        public override void EnlistTransaction(System.Transactions.Transaction transaction) {
            // Ambient System.Transactions transactions are ignored; the connection never enlists.
            return;
        }

        public override void ChangeDatabase(string databaseName) {
            // The call is a no-op, so switching databases requires a new connection string.
            return;
        }

        public override void Close() {
            try {
                // The state is captured before closing so that StateChange is raised only on a
                // real transition; closing a connection that is already closed raises nothing.
                ConnectionState beforeState = this.State;
                base.Close();
                if (beforeState != State)
                    OnStateChange(new StateChangeEventArgs(beforeState, State));
            }
            catch (Exception e) {
                throw ErrorMessages3.WrapException(e);
            }
        }
        protected override DbCommand CreateDbCommand() {
            // Commands start with empty text and are bound to this connection.
            DbCommand ret = new MySQLCommand("", this);
            return ret;
        }

        public MySQLCommand CreateCommand() {
            MySQLCommand ret = new MySQLCommand("", this);
            return ret;
        }
        public override void Open() {
            // The license check comes first, so a license failure happens before any connection
            // property is touched.
            CheckLicense();
            if (InnerConnection.IsConnected())
                throw ErrorMessages3.CreateException(200);

            try {
                // Each setting is copied only when the inner connection has no value yet, so
                // values already present there take precedence over the connection string; for
                // example, an existing Port value is kept even if the string names another port.
                if (InnerConnection.GetConnectionProperty("Database") == null)
                    InnerConnection.SetConnectionProperty("Database", connString.Database.ToString());

                if (InnerConnection.GetConnectionProperty("IntegratedSecurity") == null)
                    InnerConnection.SetConnectionProperty("IntegratedSecurity", connString.IntegratedSecurity.ToString());

                if (InnerConnection.GetConnectionProperty("Location") == null)
                    InnerConnection.SetConnectionProperty("Location", connString.Location.ToString());

                if (InnerConnection.GetConnectionProperty("Logfile") == null)
                    InnerConnection.SetConnectionProperty("Logfile", connString.Logfile.ToString());

                if (InnerConnection.GetConnectionProperty("MaxLogFileSize") == null)
                    InnerConnection.SetConnectionProperty("MaxLogFileSize", connString.MaxLogFileSize.ToString());

                if (InnerConnection.GetConnectionProperty("Offline") == null)
                    InnerConnection.SetConnectionProperty("Offline", connString.Offline.ToString());

                if (InnerConnection.GetConnectionProperty("Other") == null)
                    InnerConnection.SetConnectionProperty("Other", connString.Other.ToString());

                if (InnerConnection.GetConnectionProperty("Password") == null)
                    InnerConnection.SetConnectionProperty("Password", connString.Password.ToString());

                if (InnerConnection.GetConnectionProperty("PoolIdleTimeout") == null)
                    InnerConnection.SetConnectionProperty("PoolIdleTimeout", connString.PoolIdleTimeout.ToString());

                if (InnerConnection.GetConnectionProperty("PoolMaxSize") == null)
                    InnerConnection.SetConnectionProperty("PoolMaxSize", connString.PoolMaxSize.ToString());

                if (InnerConnection.GetConnectionProperty("PoolWaitTime") == null)
                    InnerConnection.SetConnectionProperty("PoolWaitTime", connString.PoolWaitTime.ToString());

                if (InnerConnection.GetConnectionProperty("Port") == null)
                    InnerConnection.SetConnectionProperty("Port", connString.Port.ToString());

                if (InnerConnection.GetConnectionProperty("") == null)
                    InnerConnection.SetConnectionProperty("QueryPassthrough", connString.QueryPassthrough.ToString());

                if (InnerConnection.GetConnectionProperty("Readonly") == null)
                    InnerConnection.SetConnectionProperty("Readonly", connString.Readonly.ToString());

                if (InnerConnection.GetConnectionProperty("RTK") == null)
                    InnerConnection.SetConnectionProperty("RTK", connString.RTK.ToString());

                if (InnerConnection.GetConnectionProperty("Server") == null)
                    InnerConnection.SetConnectionProperty("Server", connString.Server.ToString());

                if (InnerConnection.GetConnectionProperty("Tables") == null)
                    InnerConnection.SetConnectionProperty("Tables", connString.Tables.ToString());

                if (InnerConnection.GetConnectionProperty("Timeout") == null)
                    InnerConnection.SetConnectionProperty("Timeout", connString.Timeout.ToString());

                if (InnerConnection.GetConnectionProperty("UseConnectionPooling") == null)
                    InnerConnection.SetConnectionProperty("UseConnectionPooling", connString.UseConnectionPooling.ToString());

                if (InnerConnection.GetConnectionProperty("User") == null)
                    InnerConnection.SetConnectionProperty("User", connString.User.ToString());

                if (InnerConnection.GetConnectionProperty("Verbosity") == null)
                    InnerConnection.SetConnectionProperty("Verbosity", connString.Verbosity.ToString());

                if (InnerConnection.GetConnectionProperty("Views") == null)
                    InnerConnection.SetConnectionProperty("Views", connString.Views.ToString());

                if (InnerConnection.GetConnectionProperty("ZeroDatesToNull") == null)
                    InnerConnection.SetConnectionProperty("ZeroDatesToNull", connString.ZeroDatesToNull.ToString());

                // Undocumented properties are applied without the null check and after the named
                // ones, so they overwrite any earlier value for the same key.
                foreach (KeyValuePair<string, string> prop in connString.UndocumentedProperties)
                    InnerConnection.SetConnectionProperty(prop.Key, prop.Value);

                ConnectionState beforeState = this.State;
                // The inner settings must be in place before the base open runs.
                base.Open();
                if (beforeState != State)
                    OnStateChange(new StateChangeEventArgs(beforeState, State));
            }
            catch (ArgumentException) {
                // ArgumentException and DbException pass through unchanged; any other exception is
                // wrapped by ErrorMessages3.
                throw;
            }
            catch (DbException) {
                throw;
            }
            catch (Exception e) {
                throw ErrorMessages3.WrapException(e);
            }

        }

        internal void CheckLicense() {
            // Runs at most once per instance. The connection string's RTK value is used only when
            // no key is already held, so a key from the constructor or RuntimeLicense wins.
            if(!rtk_pass) {
                if (!String.IsNullOrEmpty(connString.RTK) && String.IsNullOrEmpty(rtk))
                    rtk = connString.RTK;

                if (LicenseChecker.IsEnabled())
                {
                    LicenseChecker.ValidateLicense(15, typeof(MySQLConnection), rtk, ref daysLeft);
                    // A delay is set only when 1 to 30 days remain; the values -1, 0 or 31 leave
                    // TrialDelay unchanged.
                    if (0 < daysLeft && daysLeft <= 30)
                    {
                        // (int)1000 / 20 is integer division, so TrialDelay becomes 50.
                        InnerConnection.TrialDelay = (int)1000 / 20;
                    }
                }
                else
                {
                    LicenseCache.ValidateLicense(15, typeof(MySQLConnection), rtk, ref daysLeft);
                }

                // The flag is set only after validation returns, so a throwing validation is
                // retried on the next Open.
                rtk_pass = true;
            }
         
        }

        public System.Collections.Hashtable GetLastResult() {
            // The table is built fresh on each call from the inner connection's last result
            // attributes.
            System.Collections.Hashtable ret = BuildAttributeTable();
            return ret;
        }

        public new void TestConnection() {
            base.TestConnection();
        }

        public void SetConnectionProperty(string name, object value) {
            // The value is stored on the inner connection, so a value set here before Open can
            // make Open skip the matching connection-string setting.
            InnerConnection.StoreConnectionProperty(name, value);
        }

        public override DataTable GetSchema() {
            // With no collection name, this returns the list of metadata collections.
            DataTable ret = GetSchema(MetaDataCollectionNames.MetaDataCollections);
            return ret;
        }

        public override DataTable GetSchema(string collection) {
            DataTable ret = GetSchema(collection, null);
            return ret;
        }

        public override DataTable GetSchema(string collection, string[] restrictions) {
            try {
                // DbException passes through unchanged; any other exception, including one from an
                // unknown collection name, is wrapped.
                return ReadSchemaTable(collection, restrictions);
            }

            catch (DbException) {
                throw;
            }

            catch (Exception e) {
                throw ErrorMessages3.WrapException(e);
            }
        }

        public virtual void CommitTransaction() {
            // With the flag false, commit silently does nothing.
            if (MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.SupportTransaction, false)) {
                try {
                    if (State != ConnectionState.Open)
                        throw ErrorMessages3.CreateException(201);

                    InnerConnection.CommitPendingTransaction();
                }
                catch (Exception e) {
                    throw ErrorMessages3.WrapException(e);
                }
            }
        }

        public virtual void RollbackTransaction() {
            // This mirrors CommitTransaction: it does nothing when the flag is false and throws
            // error 201 when the connection is not open.
            if (MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.SupportTransaction, false)) {
                try {
                    if (State != ConnectionState.Open)
                        throw ErrorMessages3.CreateException(201);

                    InnerConnection.RollbackPendingTransaction();
                }
                catch (Exception e) {
                    throw ErrorMessages3.WrapException(e);
                }
            }
        }

        public string Config(string config)
        {
            // The option name is parsed into a ConnectionOptions7, and the base class resolves its
            // current value as a string.
            global::Asn1Codec.ConnectionOptions7 setting = new global::Asn1Codec.ConnectionOptions7(config);
            return ResolveConnectionOption(setting);
        }

#endregion

        #region ConnectionPooling

        public static void ClearPool(MySQLConnection connection) {
            // A null connection or a missing pool instance makes this a no-op; otherwise only that
            // connection's inner connection is released.
            if (connection != null) {
                if (global::Asn1Codec.ConnectionPool.Instance != null) {
                    global::Asn1Codec.ConnectionPool.Instance.ReleaseConn(connection.GetInnerConnection());
                }
            }
        }

        public static void ClearAllPools() {
            // Does nothing if no pool has been created yet.
            if (global::Asn1Codec.ConnectionPool.Instance != null) {
                global::Asn1Codec.ConnectionPool.Instance.ClearAll();
            }
        }
        #endregion

        public object Clone() {
            // A clone built with a non-null key is validated directly through LicenseCache; with a
            // null key it goes back through LicenseManager.
            object ret = new MySQLConnection(ConnectionString, rtk);
            return ret;
        }

    }

    /// <summary>
    /// GetLicense returns null only for a null context; any other context gets an EmbeddedLicense.
    /// At runtime a saved key is returned as a license and pushed into the connection. Otherwise a
    /// runtime key is looked up and saved to the context for later use.
    /// </summary>
    sealed class MySQLConnectionExtraValues : LicenseProvider {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            int daysLeft = 0;
            License lic = null;
            if (null == context) {
                lic = null;
            }
            else {
                if (context.UsageMode == LicenseUsageMode.Runtime) {
                    string key = context.GetSavedLicenseKey(type, null);
                    if (key != null) {
                        // The key is encoded with the system default code page and a trailing NUL
                        // character before it is wrapped.
                        lic = new EmbeddedLicense(Encoding.Default.GetBytes(key + "\0"));
                        // The cast assumes the instance is a MySQLConnection; any other instance
                        // throws InvalidCastException.
                        MySQLConnection obj = (MySQLConnection)instance;
                        obj.RuntimeLicense = key;
                    }
                    if (lic != null) {
                        return lic;
                    }
                }

                // normal getlicense
                if (lic == null) {

                    string key = null;
                    // Lookup failures are swallowed, so a missing key only means nothing is saved;
                    // the method still returns a license.
                    try
                    {
                        if (LicenseChecker.IsEnabled())
                        {
                            key = LicenseChecker.GetRuntimeKey(1, type, ref daysLeft);
                        }
                        else
                        {
                            key = LicenseCache.GetRuntimeKey(1, type, ref daysLeft);
                        }
                    }
                    catch (Exception)
                    {

                    }
                    if (key != null)
                    {
                        context.SetSavedLicenseKey(type, key);
                    }
                }

                // This license carries no key bytes and is returned whether or not a key was found
                // or saved.
                lic = new EmbeddedLicense(null);
            }
            return lic;
        }
    }
    [ComVisible(false)]
    public class AboutMySQLConnectionTypeEditor : AboutEditor {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            // The designer's editor button opens the product page instead of editing the value,
            // and passes the value through as the result.
            object ret = OpenProductPage(0, context, provider, value);
            return ret;
        }
    }
}
