/*
 * Provides three interchangeable settings stores behind ISettingsStorage: ELv reads and rewrites a
 * whole file-backed EpQ store on every call, ELL runs parameterized SQL against an app_settings
 * table, and ELH merges two read-only sources. Each store's cs builds a fresh key/value result,
 * and pq calls cs with key normalization switched on. ELj and ELp are EvX driver descriptions, and
 * ELj builds its connection string from the three strings an ELF holds. ELT keeps process-wide
 * static level, flag and property state, with every setter serialized on one lock object.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data.Common;
using System.Threading;
using execmodel;
namespace kwo170n
{
    /// <summary>
    /// Plain holder for the three strings given to the constructor, in the order dsn, driver,
    /// extra; ELj reads all three when it describes an ODBC source.
    /// </summary>
    public class ELF
    {
        /// <summary>
        /// Holds the dsn argument; ELj.s writes it right after "Dsn=" in the connection string.
        /// </summary>
        public string e;
        public string K;
        public string j;
        public ELF(string dsn, string driver, string extra) : base()
        {
            this.e = dsn;
            this.K = driver;
            this.j = extra;
        }
        /// <summary>
        /// Starts a transaction through DbConnection.BeginTransaction on the given connection,
        /// which must already be open for that call to succeed; the result comes straight from
        /// ADO.NET with no extra handling.
        /// </summary>
        internal static DbTransaction x<T0>(T0 connection, int key1, int key2) where T0 : DbConnection
        {
            return connection.BeginTransaction();
        }
    }
    /// <summary>
    /// Bag of public fields with their default values (null strings and arrays, zero integers) and
    /// no behavior of its own.
    /// </summary>
    internal sealed class ELg
    {
        public string K = null;
        public int R = 0;
        public int v = 0;
        public int n = 0;
        public int p = 0;
        public int[] j = null;
        public int[] t = null;
    }
    /// <summary>
    /// Settings store backed by one file: every read loads the whole EpQ store from filePath, and
    /// every change loads it, edits it in memory and writes it back through SaveStorage.
    /// </summary>
    internal sealed class ELv : ISettingsStorage
    {
        private string filePath;
        /// <summary>
        /// Carries the optional EHO passed to the constructor in N and the flag read by y and set
        /// by Q in u; a null N turns off all lock calls in LoadStorage and SaveStorage.
        /// </summary>
        private nFO.J options;
        public ELv(string path, EHO lockObject) : base()
        {
            this.filePath = null;
            this.options.N = null;
            this.options.u = false;
            this.filePath = path;
            this.options.N = lockObject;
        }
        /// <summary>
        /// Returns the value of L.amq for the path when StringTools.Kj accepts the path, and -1
        /// otherwise, the same value the other stores always return.
        /// </summary>
        public long op()
        {
            long result;
            if (StringTools.Kj(this.filePath))
            {
                result = new L(this.filePath).amq();
            }
            else
            {
                result = -1L;
            }
            return result;
        }
        public void on()
        {
        }
        public void oo()
        {
        }
        public nn<string, string> pq(string section)
        {
            object result = this.cs(section, true);
            return (nn<string, string>)result;
        }
        /// <summary>
        /// Reads a fresh copy of the store on every call, so the result reflects the file at that
        /// moment; keys come from storage.v for the resolved section and are passed through
        /// StringTools.KI only when normalizeKeys is true.
        /// </summary>
        public nn<string, string> cs(string section, bool normalizeKeys)
        {
            EpQ storage = this.LoadStorage();
            section = this.ResolveSection(section);
            nn<string, string> settings = new nn<string, string>();
            T<string> keys = storage.v(section);
            int index = 0;
            // A null key list from storage.v ends the loop at once and yields an empty result
            // rather than an exception.
            while (keys != null && index < keys.x())
            {
                string key = keys.x(index) as string;
                string value = storage.g(section, key) as string;
                // Values that are not strings become null through the as cast and are skipped, so
                // such entries never appear in the result.
                if (value != null)
                {
                    settings.t(normalizeKeys ? StringTools.KI(key) : key, value);
                }
                index++;
            }
            return settings;
        }
        /// <summary>
        /// Writes the value whether or not the name already exists; the save rewrites the whole
        /// file, even when only one entry changed.
        /// </summary>
        public void xU(string section, string name, string value)
        {
            EpQ storage = this.LoadStorage();
            storage.T(this.ResolveSection(section), name, value);
            this.SaveStorage(storage);
        }
        /// <summary>
        /// Unlike xU, refuses to overwrite: when storage.O reports the name already present in the
        /// resolved section, nothing is saved and a ua is thrown whose message ends in " already
        /// exists".
        /// </summary>
        public void xW(string section, string name, string value)
        {
            EpQ storage = this.LoadStorage();
            section = this.ResolveSection(section);
            if (!storage.O(section, name))
            {
                storage.T(section, name, value);
                this.SaveStorage(storage);
                return;
            }
            throw new ua("Add", TwoPartConcatProxy.B<string, string>(name, " already exists", 'Ȫ', 570));
        }
        /// <summary>
        /// Deleting a name that storage.O does not find is a silent no-op and leaves the file
        /// untouched, because the save only runs after a removal.
        /// </summary>
        public void ch(string section, string name)
        {
            EpQ storage = this.LoadStorage();
            section = this.ResolveSection(section);
            if (storage.O(section, name))
            {
                storage.u(section, name);
                this.SaveStorage(storage);
            }
        }
        public bool y()
        {
            return this.options.u;
        }
        /// <summary>
        /// Setting true makes ResolveSection return null for every section, so all later reads and
        /// writes go through the null section regardless of the section argument.
        /// </summary>
        public void Q(bool ignoreSections)
        {
            this.options.u = ignoreSections;
        }
        /// <summary>
        /// Every public operation routes its section through here, so one flag switches the whole
        /// store between per-section and section-less access.
        /// </summary>
        private string ResolveSection(string section)
        {
            return this.options.u ? null : section;
        }
        /// <summary>
        /// Throws before touching the file when StringTools.jd rejects the path; otherwise either
        /// starts an empty store or reads the existing one.
        /// </summary>
        private EpQ LoadStorage()
        {
            if (StringTools.jd(this.filePath))
            {
                throw new ua("FileStorage", "FilePath must not be empty.");
            }
            EpQ storage;
            // When Kj does not accept the path, calls StringTools.Kd on the result of KF for the
            // path and returns a new empty EpQ without reading anything; the first SaveStorage
            // then creates the file's contents.
            if (!StringTools.Kj(this.filePath))
            {
                StringTools.Kd(StringTools.KF(this.filePath));
                storage = new EpQ();
            }
            else
            {
                // The N.oG call sits inside the try, so N.od in the finally runs even if oG or the
                // read throws.
                try
                {
                    if (this.options.N != null)
                    {
                        this.options.N.oG();
                    }
                    // A result of EpQ.K that is not an EpQ becomes null here and is returned as
                    // such to the caller.
                    storage = EpQ.K(this.filePath) as EpQ;
                }
                finally
                {
                    if (this.options.N != null)
                    {
                        this.options.N.od();
                    }
                }
            }
            return storage;
        }
        /// <summary>
        /// Wraps the write in N.oj and N.ob, the second pair of lock calls, with ob in a finally so
        /// it runs even when storage.Q throws.
        /// </summary>
        private void SaveStorage(EpQ storage)
        {
            try
            {
                if (this.options.N != null)
                {
                    this.options.N.oj();
                }
                storage.Q(this.filePath);
            }
            finally
            {
                if (this.options.N != null)
                {
                    this.options.N.ob();
                }
            }
        }
    }
    /// <summary>
    /// Settings store over the [app_settings] table with [name], [value] and [section] columns;
    /// each operation builds SQL text with @-named placeholders and binds values on the held ETg
    /// rather than inlining them.
    /// </summary>
    public class ELL : ISettingsStorage
    {
        private string connectionString;
        private string providerName;
        /// <summary>
        /// Holds the live ETg in its a field; it is null until on succeeds or the ETg constructor
        /// supplies one, and oo resets it to null.
        /// </summary>
        private abr connectionHolder;
        public ELL(string connection, string provider) : base()
        {
            this.connectionHolder = new abr();
            this.connectionHolder.a = null;
            this.connectionString = null;
            this.providerName = null;
            this.connectionString = connection;
            this.providerName = provider;
        }
        /// <summary>
        /// Adopts a connection created elsewhere, so on skips creating one; the connection string
        /// and provider are copied from its Z and a results.
        /// </summary>
        public ELL(ETg connection) : base()
        {
            this.connectionHolder = new abr();
            this.connectionHolder.a = null;
            this.connectionString = null;
            this.providerName = null;
            this.connectionHolder.a = connection;
            this.connectionString = connection.Z();
            this.providerName = connection.a();
        }
        /// <summary>
        /// Always returns -1; this store reports no value of its own here.
        /// </summary>
        public long op()
        {
            long result = -1L;
            return result;
        }
        /// <summary>
        /// Opens lazily and only once: if a connection is already held, nothing happens. Any
        /// failure while creating or configuring the ETg is rethrown as a ua built from vk.L of the
        /// exception; if that happens after the new ETg was assigned, the field keeps it.
        /// </summary>
        public void on()
        {
            if (this.connectionHolder.a == null)
            {
                try
                {
                    this.connectionHolder.a = new ETg(8);
                    ((Epv)this.connectionHolder.a).v(false);
                    this.connectionHolder.a.T(this.providerName, this.connectionString, null, null);
                    this.connectionHolder.a.v(true);
                }
                catch (Exception ex)
                {
                    throw new ua("DbSettingsStorage", vk.L(ex));
                }
            }
        }
        /// <summary>
        /// Calls m on the held connection and drops it, so a later operation fails in J until on is
        /// called again; a second call does nothing.
        /// </summary>
        public void oo()
        {
            if (this.connectionHolder.a != null)
            {
                this.connectionHolder.a.m();
                this.connectionHolder.a = null;
            }
        }
        public nn<string, string> pq(string section)
        {
            object result = this.cs(section, true);
            return (nn<string, string>)result;
        }
        public nn<string, string> cs(string section, bool normalizeKeys)
        {
            ETg connection = this.J();
            connection.lZ();
            string sql = "SELECT [name], [value] FROM [app_settings]";
            // The placeholder is bound on the connection right after its text is added, so the
            // bound parameters always match the placeholders in the final SQL.
            if (section != null)
            {
                sql = RvB.J<string, string, string>(sql, " WHERE [section] = ", ELL.ParameterName("section"), 'ɑ', 615);
                connection.J("section", section, 1);
            }
            // Column 0 is the name and column 1 the value, matching the order in the SELECT list;
            // both pass through nXk.Y before use.
            EpH reader = (EpH)connection.vj(sql);
            try
            {
                nn<string, string> settings = new nn<string, string>();
                while (reader != null && reader.qe())
                {
                    settings.t(normalizeKeys ? StringTools.KI(nXk.Y<object>(reader.pF(0), 505, 'ƴ')) : nXk.Y<object>(reader.pF(0), 383, 'Ĳ'), nXk.Y<object>(reader.pF(1), 719, 'ʂ'));
                }
                return settings;
            }
            catch (Exception ex)
            {
                // Failures while reading rows are rethrown as ua; the finally still calls qY on
                // the reader either way.
                throw new ua("DbSettingsStorage", vk.L(ex));
            }
            finally
            {
                if (reader != null)
                {
                    reader.qY();
                }
            }
        }
        /// <summary>
        /// Rejects a name that StringTools.jd flags. A null value is treated as a delete and passed
        /// to ch.
        /// </summary>
        public void xU(string section, string name, string value)
        {
            if (StringTools.jd(name))
            {
                throw new ua("DbSettingsStorage", "Name must be set.");
            }
            if (value == null)
            {
                this.ch(section, name);
            }
            else
            {
                ETg connection = this.J();
                connection.lZ();
                // Produces UPDATE [app_settings] SET [value] = @value WHERE [name] = @name, with "
                // and [section] = @section" added below when a section is given; rows that do not
                // match are not created here.
                string sql = FL.t<string, string, string, string>("UPDATE [app_settings] SET [value] = ", ELL.ParameterName("value"), " WHERE [name] = ", ELL.ParameterName("name"), 815, 'ͻ');
                connection.J("value", value, 1);
                connection.J("name", name, 1);
                if (section != null)
                {
                    sql = RvB.J<string, string, string>(sql, " and [section] = ", ELL.ParameterName("section"), '͡', 855);
                    connection.J("section", section, 1);
                }
                connection.vI(sql);
            }
        }
        /// <summary>
        /// Inserts a new row; a null value makes the call do nothing at all, with no statement and
        /// no exception, unlike xU which deletes.
        /// </summary>
        public void xW(string section, string name, string value)
        {
            if (StringTools.jd(name))
            {
                throw new ua("DbSettingsStorage", "Name must be set.");
            }
            if (value != null)
            {
                ETg connection = this.J();
                connection.lZ();
                // Column list and placeholders are built in the same order. With section null the
                // result is INSERT INTO [app_settings] ([name], [value]) VALUES (@name,@value);
                // with a section it is INSERT INTO [app_settings] ([name], [value], [section])
                // VALUES (@name,@value, @section).
                string sql = RvB.J<string, string, string>("INSERT INTO [app_settings] ([name], [value]", (section == null) ? "" : ", [section]", ")", '-', 27);
                string[] parts = new string[]
                {
                    sql,
                    " VALUES (",
                    ELL.ParameterName("name"),
                    ",",
                    ELL.ParameterName("value")
                };
                sql = EkR.f(parts, 'ˏ', 745);
                connection.J("name", name, 1);
                connection.J("value", value, 1);
                if (section != null)
                {
                    sql = RvB.J<string, string, string>(sql, ", ", ELL.ParameterName("section"), 'Ή', 959);
                    connection.J("section", section, 1);
                }
                // The closing parenthesis of VALUES is added only after the optional section
                // placeholder, so both forms end correctly.
                sql = sql + ")";
                connection.vI(sql);
            }
        }
        /// <summary>
        /// Deletes by name, further restricted by section when one is given; with a null section,
        /// the name is deleted in every section.
        /// </summary>
        public void ch(string section, string name)
        {
            if (StringTools.jd(name))
            {
                throw new ua("DbSettingsStorage", "Name must be set.");
            }
            ETg connection = this.J();
            connection.lZ();
            string sql = TwoPartConcatProxy.B<string, string>("DELETE FROM [app_settings] WHERE [name] = ", ELL.ParameterName("name"), 'ʭ', 701);
            connection.J("name", name, 1);
            if (section != null)
            {
                sql = RvB.J<string, string, string>(sql, " AND [section] = ", ELL.ParameterName("section"), 'ˇ', 753);
                connection.J("section", section, 1);
            }
            connection.vI(sql);
        }
        /// <summary>
        /// Every statement method goes through here, so any call before on (or without an adopted
        /// connection) throws "Storage is not opened." instead of failing deeper down.
        /// </summary>
        public ETg J()
        {
            if (this.connectionHolder.a == null)
            {
                throw new ua("DbSettingsStorage", "Storage is not opened.");
            }
            return this.connectionHolder.a;
        }
        /// <summary>
        /// Runs a caller-supplied statement. lZ is called on the connection before the parameters
        /// from the list are bound, as in the table operations.
        /// </summary>
        public void P(string sql, StatementParameterList parameters)
        {
            ETg connection = this.J();
            connection.lZ();
            ELL.BindParameters(connection, parameters);
            connection.vI(sql);
        }
        /// <summary>
        /// Unlike P, does not call lZ before binding, and hands back the reader from vj without
        /// calling qY on it, unlike cs.
        /// </summary>
        public EpH y(string sql, StatementParameterList parameters)
        {
            ETg connection = this.J();
            ELL.BindParameters(connection, parameters);
            return (EpH)connection.vj(sql);
        }
        /// <summary>
        /// Binds each entry of the list by the type code B returns. An empty or null list binds
        /// nothing. Integer and floating codes keep a value of the right type from N; otherwise
        /// they parse the text from a, where text rejected by StringTools.jd binds null.
        /// </summary>
        private static void BindParameters(ETg connection, StatementParameterList parameters)
        {
            if (parameters == null || parameters.v() <= 0)
            {
                return;
            }
            int index = 0;
            while (index < parameters.v())
            {
                StatementParameter parameter = parameters.u(index);
                object value = parameter.N();
                switch (parameter.B())
                {
                    // Codes 2, 10 and 11 bind with type code 2; for example a parameter whose N
                    // returns the int 5 is bound as 5 unchanged, without looking at its text.
                    case 2:
                    case 10:
                    case 11:
                        {
                            if (!(value is int))
                            {
                                string text = parameter.a() as string;
                                if (StringTools.jd(text))
                                {
                                    value = null;
                                }
                                else
                                {
                                    value = StringTools.FK(text, 0);
                                }
                            }
                            connection.J(parameter.S(), value, 2);
                            break;
                        }
                    // Codes 7 and 8 follow the same pattern with a double check, parsing through
                    // StringTools.FY with 0d as the default, and bind with type code 3.
                    case 7:
                    case 8:
                        {
                            if (!(value is double))
                            {
                                string text = parameter.a() as string;
                                if (StringTools.jd(text))
                                {
                                    value = null;
                                }
                                else
                                {
                                    value = StringTools.FY(text, 0d);
                                }
                            }
                            connection.J(parameter.S(), value, 3);
                            break;
                        }
                    // Every other code binds the raw value from a with type code 1, the code the
                    // table operations use for their string parameters.
                    default:
                        connection.J(parameter.S(), (object)parameter.a(), 1);
                        break;
                }
                index++;
            }
        }
        private static string ParameterName(string name)
        {
            return TwoPartConcatProxy.B<string, string>("@", name, '̃', 787);
        }
    }
    /// <summary>
    /// Read-only store that merges two sources; op, on and oo do nothing useful, and every write
    /// operation throws "Unsupported operation.".
    /// </summary>
    internal sealed class ELH : ISettingsStorage
    {
        private nn<string, string> externalSettings = null;
        /// <summary>
        /// A missing context is rejected at once. The "publish:externalsettings" entry is copied
        /// only when Rk returns non-null for it, so externalSettings otherwise stays null.
        /// </summary>
        public ELH(IOperationContext context) : base()
        {
            if (context == null)
            {
                throw new ua("DeploySettingsStorage", "MIRORELContext cannot be null.");
            }
            if (context.Rk("publish:externalsettings") != null)
            {
                this.externalSettings = (nn<string, string>)context.Rk("publish:externalsettings");
            }
        }
        public long op()
        {
            long result = -1L;
            return result;
        }
        public void on()
        {
        }
        public void oo()
        {
        }
        public nn<string, string> pq(string section)
        {
            object result = this.cs(section, true);
            return result as nn<string, string>;
        }
        /// <summary>
        /// Ignores the section argument entirely; the same merged result is built for any section.
        /// </summary>
        public nn<string, string> cs(string section, bool normalizeKeys)
        {
            nn<string, string> settings = new nn<string, string>();
            // The first source is a string array of keys; each key whose StringTools.jd check
            // fails is skipped, and the rest are looked up through a second call of the same
            // shape.
            string[] keys = (string[])(object)LogicalOperator.R<NameValueCollection>(dbops.PostGreSQLDataAccess.JK.C(720, '˖'), 187, 215);
            int index = 0;
            while (index < keys.Length)
            {
                string key = keys[index];
                if (!StringTools.jd(key))
                {
                    settings.t(normalizeKeys ? StringTools.KI(key) : key, EMi.K<NameValueCollection, string>(dbops.PostGreSQLDataAccess.JK.C(374, 'Ű'), key, 307, 322));
                }
                index++;
            }
            // External settings are added after the first source, through the same t call, and
            // keys that jd flags are skipped here too.
            a enumerator = (a)(object)StringTools.Fb<string, string>(this.externalSettings);
            while (enumerator.l())
            {
                string key = (string)enumerator.A();
                string value = (string)(object)this.externalSettings.e(key);
                if (!StringTools.jd(key))
                {
                    settings.t(normalizeKeys ? StringTools.KI(key) : key, value);
                }
            }
            return settings;
        }
        public void xU(string section, string name, string value)
        {
            throw new ua("DeploySettingsStorage", "Unsupported operation.");
        }
        public void xW(string section, string name, string value)
        {
            throw new ua("DeploySettingsStorage", "Unsupported operation.");
        }
        public void ch(string section, string name)
        {
            throw new ua("DeploySettingsStorage", "Unsupported operation.");
        }
    }
    /// <summary>
    /// EvX driver description whose constructor passes kind code 1 to the base and then applies r
    /// through O and z through T; loading a driver dynamically is refused.
    /// </summary>
    public class ELp : EvX
    {
        public ELp(string e, string q, string r, string z, T<ELE> ab) : base(e, 1, q, ab)
        {
            this.O(r);
            this.T(z);
        }
        protected override void ok()
        {
            throw new ua("InitProperties", "Unsupported to load driver dynamically for JDBCDriverInfo.");
        }
        /// <summary>
        /// Builds a fresh instance from the inherited k value and EvX.dvi with no extra data, then
        /// returns whatever u yields when given this instance.
        /// </summary>
        protected override EvX oU()
        {
            object e = new ELp(this.k, EvX.dvi, null, null, null).u(this as EvX);
            return (e as EvX);
        }
    }
    /// <summary>
    /// Process-wide static state with a level scale of -1, 0, 1, 10, 25 and 100. Setters take
    /// syncRoot, while the simple getters read the fields without locking.
    /// </summary>
    public class ELT : object
    {
        public const int dvz = -1;
        public const int d = 0;
        public const int dwa = 1;
        public const int X = 10;
        public const int q = 25;
        public const int L = 100;
        /// <summary>
        /// The single lock for every setter and for property lookups, so changes from different
        /// threads never interleave.
        /// </summary>
        private static object syncRoot = new object();
        private static ELd licenseHandler = null;
        private static bool firstOption = false;
        private static bool secondOption = false;
        private static bool thirdOption = false;
        private static int counter = 0;
        private static string infoText = "";
        private static nn<string, string> properties = new nn<string, string>();
        /// <summary>
        /// Starts at -1, the value that ft reports as "No valid license" and a reports as false.
        /// </summary>
        private static int level = -1;
        public static void v(ELd handler)
        {
            object lockObject;
            Yd.w<object>(lockObject = ELT.syncRoot, 669, 682);
            try
            {
                ELT.licenseHandler = handler;
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 975, 'λ');
            }
        }
        /// <summary>
        /// Reads the flag set by i(bool); the getters below likewise pair with N(bool), f(bool) and
        /// K(int).
        /// </summary>
        public static bool f()
        {
            return ELT.thirdOption;
        }
        public static int P()
        {
            return ELT.counter;
        }
        public static bool D()
        {
            return ELT.secondOption;
        }
        public static bool E()
        {
            return ELT.firstOption;
        }
        public static bool r()
        {
            return ELT.level == 0;
        }
        public static bool a()
        {
            return ELT.level > -1;
        }
        public static bool K()
        {
            return ELT.level >= 1;
        }
        public static bool u()
        {
            return ELT.level >= ELT.X;
        }
        public static bool Q()
        {
            return ELT.level >= ELT.q;
        }
        public static bool g()
        {
            return ELT.level >= ELT.L;
        }
        /// <summary>
        /// Checks thresholds from highest to lowest, so each level maps to one name: 100 or more is
        /// Enterprise, 25 to 99 Professional, 10 to 24 Standard, 1 to 9 Express or Starter, 0 Free,
        /// and anything below 0 "No valid license".
        /// </summary>
        public static string ft()
        {
            string edition;
            if (ELT.g())
            {
                edition = "Enterprise";
            }
            else
            {
                if (ELT.Q())
                {
                    edition = "Professional";
                }
                else
                {
                    if (ELT.u())
                    {
                        edition = "Standard";
                    }
                    else
                    {
                        if (ELT.K())
                        {
                            // Levels 1 to 9 share one range, and the name depends only on
                            // ELw.KM(18): Express when it returns true, Starter otherwise.
                            edition = ELw.KM(18) ? "Express" : "Starter";
                        }
                        else
                        {
                            if (ELT.r())
                            {
                                edition = "Free";
                            }
                            else
                            {
                                edition = "No valid license";
                            }
                        }
                    }
                }
            }
            return edition;
        }
        public static string ff()
        {
            return ELT.infoText;
        }
        /// <summary>
        /// The name is passed through StringTools.Kp first, the same step g applies, so lookups
        /// match keys stored by g; a name that jd flags returns null without taking the lock.
        /// </summary>
        public static string P(string name)
        {
            string result = null;
            if (!StringTools.jd(name))
            {
                name = StringTools.Kp(name);
                object lockObject;
                Yd.w<object>(lockObject = ELT.syncRoot, 689, 646);
                try
                {
                    if (OrdinalKeyList.b<object, Hashtable>(ELT.properties, name, 407, 'Ɠ'))
                    {
                        result = ELT.properties.e(name);
                    }
                }
                finally
                {
                    MonitorExitProxy.e<object>(lockObject, 637, 'ȉ');
                }
            }
            return result;
        }
        public static bool v(string name, bool defaultValue)
        {
            return StringTools.Fx(ELT.P(name), defaultValue);
        }
        /// <summary>
        /// Any exception while converting the stored text yields the default, so callers always get
        /// an int back.
        /// </summary>
        public static int O(string name, int defaultValue)
        {
            try
            {
                return StringTools.FK(ELT.P(name), defaultValue);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
        public static int fP()
        {
            return ELT.level;
        }
        public static void w(int newLevel)
        {
            object lockObject;
            Yd.w<object>(lockObject = ELT.syncRoot, 381, 330);
            try
            {
                ELT.level = newLevel;
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 515, 'ɷ');
            }
        }
        /// <summary>
        /// Maps an edition name back to a level for w; only the five names compared here are
        /// recognized, so "Express" or any other text sets -1. For example "Professional" sets 25,
        /// which ft then reports as "Professional" again.
        /// </summary>
        public static void Q(string edition)
        {
            int newLevel = -1;
            if (StringTools.Fg(edition, "Enterprise"))
            {
                newLevel = ELT.L;
            }
            else
            {
                if (StringTools.Fg(edition, "Professional"))
                {
                    newLevel = ELT.q;
                }
                else
                {
                    if (StringTools.Fg(edition, "Standard"))
                    {
                        newLevel = ELT.X;
                    }
                    else
                    {
                        if (StringTools.Fg(edition, "Starter"))
                        {
                            newLevel = 1;
                        }
                        else
                        {
                            if (StringTools.Fg(edition, "Free"))
                            {
                                newLevel = 0;
                            }
                        }
                    }
                }
            }
            ELT.w(newLevel);
        }
        public static void N(bool value)
        {
            object lockObject;
            Yd.w<object>(lockObject = ELT.syncRoot, 23, 32);
            try
            {
                ELT.firstOption = value;
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 547, 'ɗ');
            }
        }
        public static void i(bool value)
        {
            object lockObject;
            Yd.w<object>(lockObject = ELT.syncRoot, 995, 980);
            try
            {
                ELT.thirdOption = value;
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 286, 'Ū');
            }
        }
        public static void f(bool value)
        {
            object lockObject;
            Yd.w<object>(lockObject = ELT.syncRoot, 447, 392);
            try
            {
                ELT.secondOption = value;
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 92, '(');
            }
        }
        public static void K(int value)
        {
            object lockObject;
            Yd.w<object>(lockObject = ELT.syncRoot, 532, 547);
            try
            {
                ELT.counter = value;
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 450, 'ƶ');
            }
        }
        public static void S(string value)
        {
            object lockObject;
            Yd.w<object>(lockObject = ELT.syncRoot, 379, 332);
            try
            {
                ELT.infoText = value;
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 125, '\t');
            }
        }
        /// <summary>
        /// A null value removes the property when present and otherwise does nothing; any other
        /// value is stored under the Kp-converted name.
        /// </summary>
        public static void g(string name, string value)
        {
            if (!StringTools.jd(name))
            {
                name = StringTools.Kp(name);
                object lockObject;
                Yd.w<object>(lockObject = ELT.syncRoot, 859, 876);
                try
                {
                    if (value == null)
                    {
                        if (OrdinalKeyList.b<object, Hashtable>(ELT.properties, name, 692, 'ʰ'))
                        {
                            ELT.properties.K(name);
                        }
                    }
                    else
                    {
                        ELT.properties.t(name, value);
                    }
                }
                finally
                {
                    // This method releases the lock with Monitor.Exit directly, while the other
                    // methods release it through MonitorExitProxy.e.
                    Monitor.Exit(lockObject);
                }
            }
        }
        /// <summary>
        /// Delegates the whole check to the handler set by v(ELd); the handler field is read
        /// without taking syncRoot.
        /// </summary>
        public static void u(IOperationContext context, object[] arguments)
        {
            if (ELT.licenseHandler == null)
            {
                throw new ua("CheckLicense", "License handler must be set.");
            }
            ELT.licenseHandler.LicenseCheck(context, arguments);
        }
    }
    /// <summary>
    /// ODBC driver description built from an ELF, which it keeps in i for building connection
    /// strings and cloning.
    /// </summary>
    public class ELj : EvX
    {
        internal ELF i = null;
        public ELj(ELF e, T<ELE> q) : base(e.e, 4, "System.Data.Odbc", q)
        {
            this.i = e;
            if (!StringTools.jd(e.j))
            {
                try
                {
                    // The extra string from the ELF, when jd does not flag it, is given to EvX.K
                    // with code 2, and a resulting EvX is passed to w; any exception here is
                    // swallowed, so a bad extra value leaves the description without it.
                    object obj = EvX.K((string)null, 2, e.j);
                    if (!(obj as EvX == null))
                    {
                        this.w(obj as EvX);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Looks up "User", "Password" and "Other" under the prefix q, each key passed through
        /// StringTools.KI, with "" for missing entries. The output starts as
        /// Dsn=&lt;dsn&gt;;Driver={&lt;driver&gt;};Uid=&lt;user&gt;; the password fragment then
        /// comes from v("Pwd", ..., r), followed by ";" and the raw Other text.
        /// </summary>
        public override string s(nn<string, string> e, string q, int r, string z)
        {
            EF ef = new EF();
            ef.l("Dsn=").l(this.i.e).l(";Driver={").l(this.i.K).l("};Uid=").l(StringTools.FI(e.e(TwoPartConcatProxy.B<string, string>(q, StringTools.KI("User"), 'ɵ', 613)), "")).l("").l(this.v("Pwd", StringTools.FI(e.e(TwoPartConcatProxy.B<string, string>(q, StringTools.KI("Password"), ']', 77)), ""), r)).l(";").l(StringTools.FI(e.e(TwoPartConcatProxy.B<string, string>(q, StringTools.KI("Other"), 'ϓ', 963)), ""));
            return ef.ToString();
        }
        protected override void ok()
        {
            throw new ua("InitProperties", "Unsupported to load driver dynamically for ODBCDriverInfo.");
        }
        /// <summary>
        /// Clones by building a new instance over the same ELF, so the clone shares the i object
        /// rather than a copy, then returns what u yields for this instance.
        /// </summary>
        protected override EvX oU()
        {
            object obj = new ELj(this.i, null).u(this as EvX);
            return obj as EvX;
        }
    }
}
