/*
 * Supplies saved license keys to the component licensing system and defines the MySQL data adapter
 * and data reader types. On its first GetSavedLicenseKey call, ProviderLicenseContext looks for
 * serialized license data in one of two places: a license file named in the app domain setup, or a
 * ".licenses" manifest resource named after an assembly. LoadLicenseData deserializes that data
 * into a shared hashtable, and every later lookup by assembly-qualified type name reads from it.
 * MySQLDataAdapter holds four typed commands, takes its connection from the first command that has
 * one, and raises row update events through its Events list. MySQLDataReader forwards each
 * accessor to its base reader and adds name-based and unsigned overloads.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Security.Permissions;

namespace SqlFunctions {
    /// <summary>
    /// License context that fills its cache once, lazily, and answers every later key lookup from
    /// that cache.
    /// </summary>
    internal sealed class ProviderLicenseContext : System.ComponentModel.LicenseContext {
        /// <summary>
        /// Maps an assembly-qualified type name to its saved key string. It stays null until the
        /// first lookup. After that it is never null, because an empty Hashtable is stored when
        /// nothing loads, so the search never runs twice.
        /// </summary>
        internal Hashtable cachedLicenses;

        /// <summary>
        /// On the first call with a null resourceAssembly, the search goes in this order. First it
        /// tries the app domain license file. If no file path can be built, it tries the entry
        /// assembly's resource. If there is no entry assembly, it tries the first loaded assembly
        /// that carries a matching resource. Types with no entry in the cache get null.
        /// </summary>
        public override string GetSavedLicenseKey(Type type, Assembly resourceAssembly) {
            if (cachedLicenses == null) {
                Uri licenseFile = null;
                if (resourceAssembly == null) {
                    // LicenseFile comes from the app domain setup, and ApplicationBase is read
                    // just below. Both must be non-null for a file URI to be built.
                    string rawFile = AppDomain.CurrentDomain.SetupInformation.LicenseFile;
                    string rawPath;
                    // Unrestricted file access is asserted only around the ApplicationBase read.
                    // The finally block reverts the assert even if the read throws.
                    FileIOPermission permission = new FileIOPermission(PermissionState.Unrestricted);
                    permission.Assert();
                    try {
                        rawPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                    } finally {
                        CodeAccessPermission.RevertAssert();
                    }
                    if (rawFile != null && rawPath != null) {
                        // A relative LicenseFile is resolved against the ApplicationBase URI, so a
                        // bare file name points into the application directory.
                        licenseFile = new Uri(new Uri(rawPath), rawFile);
                    }
                }

                // The resource search runs only when no license file path could be built.
                if (licenseFile == null && resourceAssembly == null) {
                    resourceAssembly = Assembly.GetEntryAssembly();
                    if (resourceAssembly == null) {
                        Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                        for (int index = 0; index < assemblies.Length; index++) {
                            Assembly asm = assemblies[index];
                            // Dynamic assemblies built through Reflection.Emit are skipped before
                            // their code base is read.
                            if (asm is System.Reflection.Emit.AssemblyBuilder) {
                                continue;
                            }
                            // The resource name is the assembly's file name plus ".licenses". For
                            // example, a code base ending in "App.exe" gives "App.exe.licenses".
                            string fileName = new Uri(asm.EscapedCodeBase, true).LocalPath;
                            fileName = new FileInfo(fileName).Name;

                            Stream stream = asm.GetManifestResourceStream(fileName + ".licenses");
                            if (stream == null) {
                                // If the exact-case lookup fails, this retries with a
                                // case-insensitive name match.
                                stream = FindManifestResource(asm, fileName + ".licenses");
                            }
                            if (stream != null) {
                                // The key passed in is the upper-cased file name, for example
                                // "APP.EXE". The loop stops at the first assembly that has such a
                                // resource, even if that data's key later fails to match and
                                // nothing is cached.
                                LoadLicenseData(stream, fileName.ToUpper(CultureInfo.InvariantCulture), this);
                                break;
                            }
                        }
                    } else {
                        // When the entry assembly exists, only that assembly is searched, using
                        // the same resource naming as the loop.
                        string fileName = new Uri(resourceAssembly.EscapedCodeBase, true).LocalPath;
                        fileName = new FileInfo(fileName).Name;
                        string licResourceName = fileName + ".licenses";

                        Stream stream = resourceAssembly.GetManifestResourceStream(licResourceName);
                        if (stream == null) {
                            // Same invariant-culture, case-insensitive match as
                            // FindManifestResource, written inline. The first matching name wins.
                            string resolvedName = null;
                            CompareInfo comparer = CultureInfo.InvariantCulture.CompareInfo;
                            string[] resourceNames = resourceAssembly.GetManifestResourceNames();
                            for (int index = 0; index < resourceNames.Length; index++) {
                                string existingName = resourceNames[index];
                                if (comparer.Compare(existingName, licResourceName, CompareOptions.IgnoreCase) == 0) {
                                    resolvedName = existingName;
                                    break;
                                }
                            }
                            if (resolvedName != null) {
                                stream = resourceAssembly.GetManifestResourceStream(resolvedName);
                            }
                        }
                        if (stream != null) {
                            LoadLicenseData(stream, fileName.ToUpper(CultureInfo.InvariantCulture), this);
                        }
                    }
                }

                // This block is reached with a file path only when the resource search was
                // skipped, so the cache is still empty here.
                if (licenseFile != null && cachedLicenses == null) {
                    Stream stream = OpenLicenseUrl(licenseFile);
                    if (stream != null) {
                        string[] segments = licenseFile.Segments;
                        string lastSegment = segments[segments.Length - 1];
                        // The key is the last URI segment without its final extension. For
                        // example, "App.exe.licenses" becomes "App.exe", then "APP.EXE", which is
                        // the same form the resource search uses.
                        string key = lastSegment.Substring(0, lastSegment.LastIndexOf("."));
                        LoadLicenseData(stream, key.ToUpper(CultureInfo.InvariantCulture), this);
                    }
                }

                // Storing an empty table marks the search as done. Later calls skip all loading
                // and return null for every type.
                if (cachedLicenses == null) {
                    cachedLicenses = new Hashtable();
                }
            }

            // The Hashtable indexer returns null for a missing key, so types without a saved
            // license get null rather than an exception.
            return (string)cachedLicenses[type.AssemblyQualifiedName];
        }

        /// <summary>
        /// Returns the stream for the first manifest resource whose name equals the given name,
        /// ignoring case under the invariant culture. If nothing matches, the name is left
        /// unchanged, and the lookup repeats the exact-case request the caller already made.
        /// </summary>
        private Stream FindManifestResource(Assembly assembly, string name) {
            CompareInfo comparer = CultureInfo.InvariantCulture.CompareInfo;
            string[] resourceNames = assembly.GetManifestResourceNames();
            for (int index = 0; index < resourceNames.Length; index++) {
                string existingName = resourceNames[index];
                if (comparer.Compare(existingName, name, CompareOptions.IgnoreCase) == 0) {
                    name = existingName;
                    break;
                }
            }
            return assembly.GetManifestResourceStream(name);
        }

        /// <summary>
        /// The data is accepted only as an object array whose first element is a string equal to
        /// assemblyKey. Its second element is then stored as the hashtable on context, not on this.
        /// Any other shape leaves context unchanged.
        /// </summary>
        internal void LoadLicenseData(Stream stream, string assemblyKey, ProviderLicenseContext context) {
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // During Deserialize, the permission stack is narrowed to serialization-formatter
            // permission and that permission is asserted. The finally block undoes both even if
            // deserialization throws.
            new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).PermitOnly();
            new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).Assert();
            object data;
            try {
                data = formatter.Deserialize(stream);
            } finally {
                CodeAccessPermission.RevertAssert();
                CodeAccessPermission.RevertPermitOnly();
            }

            object[] entries = data as object[];
            if (entries != null) {
                // Comparing against assemblyKey ties the data to the assembly it was named for. A
                // mismatch leaves the cache null, so the caller falls back to an empty table.
                if (entries[0] is string && (string)entries[0] == assemblyKey) {
                    context.cachedLicenses = (Hashtable)entries[1];
                }
            }
        }

        /// <summary>
        /// Opens the license URI with WebClient, so file URIs and other schemes go through one
        /// path. Any exception is swallowed and null is returned, which leaves the caller with an
        /// empty cache.
        /// </summary>
        private static Stream OpenLicenseUrl(Uri licenseFile) {
            Stream stream = null;
            // The full permission set is asserted only for the open, and reverted in finally.
            PermissionSet permissions = new PermissionSet(PermissionState.Unrestricted);
            permissions.Assert();
            try {
                stream = new System.Net.WebClient().OpenRead(licenseFile.ToString());
            } catch (Exception) {
            } finally {
                CodeAccessPermission.RevertAssert();
            }
            return stream;
        }
    }
}
namespace System.Data.CData.MySQL {
    /// <summary>
    /// Row-updating arguments created by CreateRowUpdatingEvent. It passes every value straight to
    /// the base class and adds nothing.
    /// </summary>
    internal sealed class TemplateRowUpdatingEventArgs : System.Data.Common.RowUpdatingEventArgs {
        public TemplateRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping)
            : base(row, command, statementType, tableMapping) {
        }
    }

    /// <summary>
    /// Row-updated arguments created by CreateRowUpdatedEvent, likewise adding nothing to the base
    /// class.
    /// </summary>
    internal sealed class TemplateRowUpdatedEventArgs : System.Data.Common.RowUpdatedEventArgs {
        public TemplateRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping)
            : base(row, command, statementType, tableMapping) {
        }
    }

    /// <summary>
    /// Data adapter whose four MySQLCommand fields back both the new typed command properties and
    /// the explicit IDbDataAdapter properties.
    /// </summary>
    [
    ToolboxItem("System.Data.CData.MySQL.MySQLDataAdapterToolboxItem, System.Data.CData.MySQL.Designer, Version=17.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf"),
    Designer("System.Data.CData.MySQL.MySQLDataAdapterDesigner, System.Data.CData.MySQL.Designer, Version=17.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")
    ]
    public class MySQLDataAdapter : global::EvdeFen.ADO.ADODataAdapterImpl, IDbDataAdapter {
        /// <summary>
        /// Shared backing fields, so a command set through the typed property or the interface
        /// property is seen by both.
        /// </summary>
        private MySQLCommand selectCommand;
        private MySQLCommand insertCommand;
        private MySQLCommand updateCommand;
        private MySQLCommand deleteCommand;

        /// <summary>
        /// Designer-facing property. The getter always returns a fixed string and the setter
        /// discards any value.
        /// </summary>
        [
        Editor(typeof(AboutMySQLConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
        Description("Information about the component. Click to visit the product web page."),
        DefaultValue("CData ADO.NET Provider for MySQL 2017J - www.provider.example"),
        ParenthesizePropertyName(true),
        ]
        public string About {
            get {
                return "CData ADO.NET Provider for MySQL 2017J [Build 6656]";
            }
            set {}
        }

        /// <summary>
        /// Key objects for the Events list. Handlers are matched by object identity, so each event
        /// needs its own static instance.
        /// </summary>
        static readonly private object EventRowUpdated = new object();

        static readonly private object EventRowUpdating = new object();

        public MySQLDataAdapter() {
        }

        /// <summary>
        /// Each of these constructors sets only SelectCommand. The insert, update and delete
        /// commands stay null until assigned.
        /// </summary>
        public MySQLDataAdapter(MySQLCommand command) : this() {
            this.SelectCommand = command;
        }

        public MySQLDataAdapter(string commandText, MySQLConnection connection) : this() {
            this.SelectCommand = new MySQLCommand(commandText, connection);
        }

        public MySQLDataAdapter(string commandText, string connectionString) : this() {
            // Builds a new connection from the connection string for each adapter created this
            // way.
            this.SelectCommand = new MySQLCommand(commandText, new MySQLConnection(connectionString));
        }

        /// <summary>
        /// The batch size is stored and read through the base GetBatchSize and SetBatchSize
        /// methods.
        /// </summary>
        override public int UpdateBatchSize {
            get { return GetBatchSize(); }
            set { SetBatchSize(value); }
        }

        new public MySQLCommand SelectCommand {
            get { return selectCommand; }
            set { selectCommand = value; }
        }

        /// <summary>
        /// The interface setters cast to MySQLCommand. Null passes through, and any other command
        /// type throws InvalidCastException.
        /// </summary>
        IDbCommand IDbDataAdapter.SelectCommand {
            get { return selectCommand; }
            set { selectCommand = (MySQLCommand)value; }
        }

        new public MySQLCommand InsertCommand {
            get { return insertCommand; }
            set { insertCommand = value; }
        }

        IDbCommand IDbDataAdapter.InsertCommand {
            get { return insertCommand; }
            set { insertCommand = (MySQLCommand)value; }
        }

        new public MySQLCommand UpdateCommand {
            get { return updateCommand; }
            set { updateCommand = value; }
        }

        IDbCommand IDbDataAdapter.UpdateCommand {
            get { return updateCommand; }
            set { updateCommand = (MySQLCommand)value; }
        }

        new public MySQLCommand DeleteCommand {
            get { return deleteCommand; }
            set { deleteCommand = value; }
        }

        IDbCommand IDbDataAdapter.DeleteCommand {
            get { return deleteCommand; }
            set { deleteCommand = (MySQLCommand)value; }
        }

        /// <summary>
        /// Factory the base update logic calls for each row. It returns the provider-specific
        /// argument type.
        /// </summary>
        protected override System.Data.Common.RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping) {
            return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
        }

        protected override System.Data.Common.RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping) {
            return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
        }

        /// <summary>
        /// Invokes the handlers added through RowUpdating. It does nothing when no handler is
        /// registered or the arguments are null.
        /// </summary>
        protected override void OnRowUpdating(System.Data.Common.RowUpdatingEventArgs value) {
            RowUpdatingEventHandler handler = (RowUpdatingEventHandler)this.Events[EventRowUpdating];
            if (null != handler && null != value) {
               handler(this, value);
            }
        }

        protected override void OnRowUpdated(System.Data.Common.RowUpdatedEventArgs value) {
            RowUpdatedEventHandler handler = (RowUpdatedEventHandler)this.Events[EventRowUpdated];
            if (null != handler && null != value) {
               handler(this, value);
            }
        }

        /// <summary>
        /// Takes the connection from the select, insert, update and delete commands in that order.
        /// It returns the first non-null connection, or null when no command has one.
        /// </summary>
        protected override global::EvdeFen.ADO.ADOConnectionImpl GetConnection() {
            if (this.selectCommand != null && this.selectCommand.Connection != null) {
                return this.selectCommand.Connection;
            }
            if (this.insertCommand != null && this.insertCommand.Connection != null) {
                return this.insertCommand.Connection;
            }
            if (this.updateCommand != null && this.updateCommand.Connection != null) {
                return this.updateCommand.Connection;
            }
            if (this.deleteCommand != null && this.deleteCommand.Connection != null) {
              return this.deleteCommand.Connection;
            }

            // else return null.
            return null;
        }

        /// <summary>
        /// Handlers are stored under EventRowUpdating, the same key OnRowUpdating reads, so adding
        /// and raising stay paired.
        /// </summary>
        new public event RowUpdatingEventHandler RowUpdating {
            add {
                Events.AddHandler(EventRowUpdating, value);
            }
            remove {
                Events.RemoveHandler(EventRowUpdating, value);
            }
        }

        /// <summary>
        /// Stored under EventRowUpdated, which OnRowUpdated reads.
        /// </summary>
        new public event RowUpdatedEventHandler RowUpdated {
            add {
                Events.AddHandler(EventRowUpdated, value);
            }
            remove {
                Events.RemoveHandler(EventRowUpdated, value);
            }
        }
    }

    /// <summary>
    /// Reader over a result set. Nearly every member forwards to the base reader.
    /// </summary>
    public class MySQLDataReader : global::EvdeFen.ADO.ADODataReaderImpl {
        /// <summary>
        /// Internal constructor, so only code in this assembly creates readers.
        /// </summary>
        internal MySQLDataReader(global::EvdeFen.Sql.IResultSet results, string schemaTableName) : base(results, schemaTableName) {
        }

        /// <summary>
        /// Finalizer closes the reader when the caller never called Close.
        /// </summary>
        ~MySQLDataReader() {
            this.Close();
        }

        /// <summary>
        /// Closed adds and removes handlers on the base closing event.
        /// </summary>
        public event EventHandler Closed {
            add { closing += value; }
            remove { closing -= value; }
        }

        public override object this[int ordinal] {
            get { return base.GetValue(ordinal); }
        }

        public override object this[string name] {
            // Resolves the name to an ordinal, then reads through the integer indexer.
            get { return this[GetOrdinal(name)]; }
        }

        public override int Depth {
            get { return GetDepth(); }
        }

        public override int FieldCount {
            get { return GetColumnCount(); }
        }

        public override bool HasRows {
            get { return HasRows2(); }
        }

        public override bool IsClosed {
            get { return IsClosed2(); }
        }

        public override int RecordsAffected {
            get { return GetRecordsAffected(); }
        }

        public override int VisibleFieldCount {
            get { return base.VisibleFieldCount; }
        }

        public override bool Read() {
            return base.Read();
        }

        public override bool NextResult() {
            return base.NextResult();
        }

        public override DataTable GetSchemaTable() {
            return base.GetSchemaTable();
        }

        public override void Close() {
            base.Close();
        }

        #region Typed Accessors

        public override string GetName(int ordinal) {
            return base.GetName(ordinal);
        }

        public override object GetValue(int ordinal) {
            return base.GetValue(ordinal);
        }

        public object GetValue(string name) {
            return this.GetValue(this.GetOrdinal(name));
        }

        public override int GetValues(object[] values) {
            return base.GetValues(values);
        }

        public override bool IsDBNull(int ordinal) {
            return base.IsDBNull(ordinal);
        }

        public bool IsDBNull(string name) {
            return this.IsDBNull(this.GetOrdinal(name));
        }

        public override Type GetFieldType(int ordinal) {
            return base.GetFieldType(ordinal);
        }

        public Type GetFieldType(string name) {
            return this.GetFieldType(this.GetOrdinal(name));
        }

        public override string GetDataTypeName(int ordinal) {
            return base.GetDataTypeName(ordinal);
        }

        public string GetDataTypeName(string name) {
            return this.GetDataTypeName(this.GetOrdinal(name));
        }

        public override bool GetBoolean(int ordinal) {
            return base.GetBoolean(ordinal);
        }

        public bool GetBoolean(string name) {
            return this.GetBoolean(GetOrdinal(name));
        }

        public override byte GetByte(int ordinal) {
            return base.GetByte(ordinal);
        }

        public byte GetByte(string name) {
            return this.GetByte(this.GetOrdinal(name));
        }

        /// <summary>
        /// In the default unchecked context, the base byte is reinterpreted, so 200 becomes -56.
        /// </summary>
        public sbyte GetSByte(int ordinal) {
            return (sbyte)base.GetByte(ordinal);
        }

        public sbyte GetSByte(string name) {
            return (sbyte)this.GetByte(this.GetOrdinal(name));
        }

        public override char GetChar(int ordinal) {
            return base.GetChar(ordinal);
        }

        public char GetChar(string name) {
            return this.GetChar(this.GetOrdinal(name));
        }

        public override DateTime GetDateTime(int ordinal) {
            return base.GetDateTime(ordinal);
        }

        public DateTime GetDateTime(string name) {
            return this.GetDateTime(GetOrdinal(name));
        }

        /// <summary>
        /// Declared new rather than override, so the base method is hidden, not replaced.
        /// </summary>
        public new TimeSpan GetTimeSpan(int ordinal) {
            return base.GetTimeSpan(ordinal);
        }

        public new TimeSpan GetTimeSpan(string name) {
            return base.GetTimeSpan(GetOrdinal(name));
        }

        public override decimal GetDecimal(int ordinal) {
            return base.GetDecimal(ordinal);
        }

        public decimal GetDecimal(string name) {
            return this.GetDecimal(GetOrdinal(name));
        }

        public override double GetDouble(int ordinal) {
            return base.GetDouble(ordinal);
        }

        public double GetDouble(string name) {
            return this.GetDouble(GetOrdinal(name));
        }

        public override float GetFloat(int ordinal) {
            return base.GetFloat(ordinal);
        }

        public float GetFloat(string name) {
            return this.GetFloat(GetOrdinal(name));
        }

        public override Guid GetGuid(int ordinal) {
            return base.GetGuid(ordinal);
        }

        public Guid GetGuid(string name) {
            return this.GetGuid(GetOrdinal(name));
        }

        public override short GetInt16(int ordinal) {
            return base.GetInt16(ordinal);
        }

        public short GetInt16(string name) {
            return this.GetInt16(GetOrdinal(name));
        }

        public override int GetInt32(int ordinal) {
            return base.GetInt32(ordinal);
        }

        public int GetInt32(string name) {
            return this.GetInt32(GetOrdinal(name));
        }

        public override long GetInt64(int ordinal) {
            return base.GetInt64(ordinal);
        }

        public long GetInt64(string name) {
            return this.GetInt64(GetOrdinal(name));
        }

        /// <summary>
        /// Reinterprets the signed Int16 value, so -1 becomes 65535.
        /// </summary>
        public ushort GetUInt16(int ordinal) {
            return (ushort)base.GetInt16(ordinal);
        }

        public ushort GetUInt16(string name) {
            return (ushort)this.GetInt16(GetOrdinal(name));
        }

        /// <summary>
        /// Reinterprets the signed Int32 value, so -1 becomes 4294967295.
        /// </summary>
        public uint GetUInt32(int ordinal) {
            return (uint)base.GetInt32(ordinal);
        }

        public uint GetUInt32(string name) {
            return (uint)this.GetInt32(GetOrdinal(name));
        }

        /// <summary>
        /// Reinterprets the signed Int64 value, so -1 becomes 18446744073709551615.
        /// </summary>
        public ulong GetUInt64(int ordinal) {
            return (ulong)base.GetInt64(ordinal);
        }

        public ulong GetUInt64(string name) {
            return (ulong)this.GetInt64(GetOrdinal(name));
        }

        public override string GetString(int ordinal) {
            return base.GetString(ordinal);
        }

        public string GetString(string name) {
            return this.GetString(this.GetOrdinal(name));
        }

        /// <summary>
        /// Public name-to-ordinal lookup that every name-based overload here goes through.
        /// </summary>
        public int GetOrdinal(string name) {
            return base.GetOrdinal(name);
        }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) {
            return base.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        public long GetBytes(string name, long dataOffset, byte[] buffer, int bufferOffset, int length) {
            return this.GetBytes(this.GetOrdinal(name), dataOffset, buffer, bufferOffset, length);
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) {
            return base.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        public long GetChars(string name, long dataOffset, char[] buffer, int bufferOffset, int length) {
            return this.GetChars(this.GetOrdinal(name), dataOffset, buffer, bufferOffset, length);
        }
        #endregion
    }
}
