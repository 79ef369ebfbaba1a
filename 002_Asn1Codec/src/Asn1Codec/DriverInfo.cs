/*
 * Describes database drivers of three kinds (JDBC, ADO.NET and ODBC) and keeps one process-wide
 * registry of them. Each instance holds an ordered list of connection properties. It turns a table
 * of values into a connection string and parses such a string back, either by matching each
 * property's prefix and suffix in order, or as key=value pairs for drivers whose properties load
 * lazily. Static InitializeDrivers must run first: under a lock it fills the per-type caches and
 * the by-name and by-class indexes, and can add providers and ODBC data sources found on the
 * machine. FindDriver then looks drivers up in those tables and registers indexed-only entries the
 * first time they are found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Win32;
using MelmeTro;

namespace Asn1Codec
{
    /// <summary>
    /// Subclasses must fill the property list in InitializeProperties. They can also override the
    /// virtual hooks (GetCapabilities, OnCapabilitiesSet, OnUrlParsed, CloneDriver) and the string
    /// building and parsing steps. Instance state is per driver, while every static table below is
    /// shared by all drivers.
    /// </summary>
    public abstract class DriverInfo
    {
        /// <summary>
        /// Driver kind codes, stored in driverType and used as the middle part of every registry
        /// key. DriverTypeName and GetDriverCache switch on the literals 1, 2 and 4, so these
        /// values must stay in step with those cases.
        /// </summary>
        public const int JdbcType = 1;
        public const int AdoNetType = 2;
        public const int OdbcType = 4;
        public const int AdoNetLegacyType = 2;

        public const int JdbcFlag = 1;
        public const int AdoNetFlag = 2;
        public const int OdbcFlag = 4;

        /// <summary>
        /// Written in place of a non-empty secret when an ADO.NET string is built (see
        /// MaskOrEncryptValue). DecodeValue returns it unchanged, so a parsed ADO.NET string yields
        /// this text rather than the real secret.
        /// </summary>
        public const string MaskedValue = "******";
        public const string UserKey = "User";
        public const string PasswordKey = "Password";
        public const string RtkKey = "RTK";
        public const string OtherKey = "Other";
        public const string ConnectionStringTypeKey = "connectionstringtype";
        private const string ProviderNamePrefix = "CData ";
        /// <summary>
        /// OtherKeyLower is the table key for the combined string of extra settings, and
        /// OtherPrefix marks single extra settings. With a key prefix of "src.", a setting Timeout
        /// sits under "src.other:Timeout" and the combined string under "src.other".
        /// </summary>
        public const string OtherKeyLower = "other";
        public const string OtherPrefix = "other:";

        public const string CDataMySqlProvider = "System.Data.CData.MySQL";
        public const string CDataAccessProvider = "System.Data.CData.Access";
        public const string MySqlProvider = "MySql.Data.MySqlClient";
        public const string NpgsqlProvider = "Npgsql";
        public const string SQLiteProvider = "System.Data.SQLite";
        public const string SqlClientProvider = "System.Data.SqlClient";
        public const string OracleProvider = "Oracle.DataAccess.Client";
        public const string OracleClientProvider = "System.Data.OracleClient";
        public const string Db2Provider = "IBM.Data.DB2";
        public const string OdbcProvider = "System.Data.Odbc";

        protected internal String driverName;
        protected internal int driverType;
        protected internal String driverClass;
        /// <summary>
        /// Ordered property list. Order matters because both positional parsing and string building
        /// walk it front to back. It stays null until GetProperties loads it for a dynamic driver,
        /// and it can stay null for a non-dynamic driver built without a list.
        /// </summary>
        protected internal TypedStack<ConnectionSettings4> driverProperties;
        /// <summary>
        /// Index of driverProperties by each entry's Key. The key=value parser uses it to recognise
        /// known settings, and it is refilled each time the list is loaded.
        /// </summary>
        protected internal TypedHashtable<string, ConnectionSettings4> propertyMap;
        /// <summary>
        /// True only when discovery was on and no non-empty list was given at construction.
        /// Properties then load on the first GetProperties call, and connection strings parse as
        /// key=value pairs, because IsLoaded returns this flag.
        /// </summary>
        private bool isDynamic;
        /// <summary>
        /// Error from the first failed lazy load. GetProperties rethrows it on every later call
        /// instead of trying to load again.
        /// </summary>
        protected internal MIRORELException lastError;
        /// <summary>
        /// Set by RegisterDriver. Drivers that were only placed in the name and class indexes keep
        /// false until FindDriver registers them.
        /// </summary>
        private bool registered;
        /// <summary>
        /// Pattern for quoting identifiers. JDBC drivers use a %s placeholder and the other kinds
        /// use {0}, and CopyConfigFrom converts between the two styles.
        /// </summary>
        private String valueFormat;
        private char parameterPrefix;
        private bool caseSensitive;
        private bool usesCurrentValue;
        private String lastInsertQuery;
        /// <summary>
        /// Upper-cased names, each stored with the value true, so only the keys carry meaning.
        /// </summary>
        private TypedHashtable<string, bool> nameFlags;
        /// <summary>
        /// Holds several settings under reused field names. keyName is the URL prefix, label the
        /// URL suffix, hint the default schema, isSet the identity flag, alias the default user and
        /// isRequired the qualified-names flag, as the getters and setters below show.
        /// </summary>
        private TextAccumulator.ColumnMetadata metadata;

        /// <summary>
        /// Called only from GetProperties on a dynamic driver, after driverProperties has been set
        /// to a new empty list, so an override is expected to add its entries to that list.
        /// Anything it throws is wrapped and cached in lastError.
        /// </summary>
        protected abstract void InitializeProperties();

        /// <summary>
        /// With no list and discovery enabled, the driver becomes dynamic and loads its properties
        /// on first use.
        /// </summary>
        public DriverInfo(String name, int type, String driverClass)
            : this(name, type, driverClass, null)
        {
        }

        public DriverInfo(String name, int type, String driverClass, TypedStack<ConnectionSettings4> properties)
        {
            // Every field is first reset to a default and then set from the arguments.
            // parameterPrefix starts as '@', and the URL prefix and suffix are reset to empty
            // strings a few steps below.
            metadata = new TextAccumulator.ColumnMetadata();
            driverName = null;
            driverType = JdbcType;
            this.driverClass = null;
            driverProperties = null;
            propertyMap = new TypedHashtable<string, ConnectionSettings4>();
            isDynamic = false;
            lastError = null;
            metadata.keyName = null;
            metadata.label = null;
            registered = false;
            metadata.hint = null;
            metadata.isSet = false;
            metadata.alias = null;
            valueFormat = null;
            parameterPrefix = '@';
            metadata.isRequired = false;
            caseSensitive = false;
            usesCurrentValue = false;
            lastInsertQuery = null;
            nameFlags = new TypedHashtable<string, bool>();

            driverName = name;
            driverType = type;
            this.driverClass = driverClass;
            driverProperties = properties;

            // Empty rather than null, so BuildConnectionString and FormatPropertyList can append
            // them, and the IsEmpty checks in ParseConnectionUrl treat them as absent.
            metadata.keyName = "";
            metadata.label = "";

            // Picks the placeholder style by driver kind: a double-quoted %s for JDBC and a
            // double-quoted {0} otherwise. InitializeDrivers and CopyConfigFrom may overwrite it
            // later.
            if (type == JdbcType)
                valueFormat = "\"%s\"";
            else
                valueFormat = "\"{0}\"";

            // A given non-empty list is indexed by Key at once, whether or not discovery is on.
            // The driver becomes dynamic only when discovery is on and the list is null or empty.
            // With discovery off and no list, the driver stays non-dynamic and its index stays
            // empty.
            if (!discoveryEnabled || (driverProperties != null && driverProperties.GetCount() > 0))
            {
                if (driverProperties != null)
                {
                    foreach (ConnectionSettings4 p in driverProperties)
                        propertyMap.Put(p.Key, p);
                }
            }
            else
            {
                isDynamic = true;
            }
        }

        /// <summary>
        /// Non-dynamic drivers get the list passed to the constructor, which may be null. Dynamic
        /// drivers load once and then return the same list on later calls.
        /// </summary>
        public virtual TypedStack<ConnectionSettings4> GetProperties(String name)
        {
            if (discoveryEnabled && isDynamic)
            {
                // A load that failed before is not retried; the same exception object is thrown
                // again.
                if (lastError != null)
                {
                    throw lastError;
                }

                if (driverProperties == null)
                {
                    try
                    {
                        // The list is assigned before InitializeProperties so the override can add
                        // to it, and the index is cleared so stale keys go away. After sorting,
                        // every entry is indexed again by Key.
                        driverProperties = new TypedStack<ConnectionSettings4>();
                        propertyMap.Clear();
                        InitializeProperties();
                        SortAndMarkProperties(driverProperties);

                        foreach (ConnectionSettings4 p in driverProperties)
                            propertyMap.Put(p.Key, p);
                    }
                    catch (Exception ex)
                    {
                        // Caching makes the failure sticky. driverProperties is already non-null
                        // at this point, so without lastError a later call would return the
                        // half-filled list as if loading had succeeded.
                        lastError = new MIRORELException("GetProperties", StringUtil.GetExceptionMessage(ex), ex);
                        throw lastError;
                    }
                }
            }

            return driverProperties;
        }

        /// <summary>
        /// Output is the URL prefix, then each property's prefix, value and suffix in list order
        /// (only for properties that produce a value), then the URL suffix. strQuery is a key
        /// prefix for looking values up in properties, and null counts as empty. The table passed
        /// in is changed: its "&lt;strQuery&gt;other" entry is replaced by the merged extra
        /// settings, or by null when there are none.
        /// </summary>
        public virtual String BuildConnectionString(TypedHashtable<string, string> properties, String strQuery, int formType, String providerName)
        {
            TextBuilder buffer = new TextBuilder();

            buffer.Append(GetUrlPrefix());

            strQuery = (strQuery == null) ? "" : strQuery;
            // The old "<strQuery>other" string and any "<strQuery>other:<name>" entries are merged
            // before the property walk, so the property named Other picks up the combined value.
            SetOtherValue(properties, strQuery, BuildOtherValue(properties, strQuery));

            // GetProperties may load the list lazily here and throw a load error from now or an
            // earlier call.
            AppendProperties(GetProperties(null), properties, strQuery, formType, buffer);

            buffer.Append(GetUrlSuffix());

            // Strings for every kind except JDBC end with ';'. For example, "Server=db;Port=3306"
            // becomes "Server=db;Port=3306;", while a JDBC URL ending in "/x" is left as it is.
            if (GetDriverType() != JdbcType && buffer.Length > 0 && buffer[buffer.Length - 1] != ';')
                buffer.Append(';');

            return buffer.ToString();
        }

        /// <summary>
        /// Reverse of BuildConnectionString. A null or empty url, or one without the expected URL
        /// prefix or suffix, gives an empty table rather than an error. Otherwise the prefix and
        /// suffix are cut off, the rest is split into values keyed by each property's Signature,
        /// and the "other" string is then expanded.
        /// </summary>
        public virtual TypedHashtable<string, string> ParseConnectionUrl(String url, String strQuery, int dataSourceType)
        {
            TypedHashtable<string, string> props = new TypedHashtable<string, string>();

            if (StringUtil.IsEmpty(url) || (!StringUtil.IsEmpty(GetUrlPrefix()) && !url.StartsWith(GetUrlPrefix())) || (!StringUtil.IsEmpty(GetUrlSuffix()) && !url.EndsWith(GetUrlSuffix())))
                return props;

            if (!StringUtil.IsEmpty(GetUrlPrefix()))
                url = ByteConverter.SubstringFrom(url, GetUrlPrefix().Length);

            if (!StringUtil.IsEmpty(GetUrlSuffix()))
                url = ByteConverter.Substring(url, 0, url.Length - GetUrlSuffix().Length);

            if (!StringUtil.IsEmpty(url))
            {
                try
                {
                    ParseUrlParts(url, GetProperties(null), props, dataSourceType);
                }
                catch (Exception t)
                {
                    // Failures from the parser come back as MIRORELException. An empty remainder
                    // skips parsing, but the expansion step still runs.
                    throw new MIRORELException("ParseURL", StringUtil.GetExceptionMessage(t), t);
                }
            }

            // Uses an empty key prefix, so each expanded setting lands under "other:<name>" next
            // to the "other" entry itself.
            ExpandOtherValues(props, "");

            return props;
        }

        /// <summary>
        /// Writes one output item describing the driver. Only when reload is true and the list is
        /// non-empty does it follow with one item per active property. Without reload the stored
        /// list is used as it is. For a dynamic driver that has not loaded yet, that list is null,
        /// so URLFormat shows the "{CONNECTION PROPERTIES}" placeholder.
        /// </summary>
        public virtual void WriteDriverInfo(MIRORELContext request, string username, bool reload)
        {
            TypedStack<ConnectionSettings4> props = reload ? GetProperties(null) : driverProperties;

            request.SetOutput("DriverName", GetDriverName());
            request.SetOutput("DriverType", DriverTypeName(GetDriverType()));
            request.SetOutput("DriverClass", GetDriverClass());
            request.SetOutput("URLPrefix", GetUrlPrefix());
            request.SetOutput("URLSuffix", GetUrlSuffix());
            request.SetOutput("URLFormat", FormatPropertyList(props));
            request.SetOutput("Capabilities", GetCapabilities());
            request.SetOutput("IsDynamic", StringUtil.BoolToString(isDynamic));
            request.PushItem();

            if (reload && props != null && props.GetCount() > 0)
            {
                WritePropertyItems(request, props);
            }
        }

        public String GetUrlPrefix()
        {
            return metadata.keyName;
        }

        public String GetUrlSuffix()
        {
            return metadata.label;
        }

        public String GetDriverName()
        {
            return driverName;
        }

        public int GetDriverType()
        {
            return driverType;
        }

        public String GetDriverClass()
        {
            return driverClass;
        }

        /// <summary>
        /// The default schema is held in metadata.hint. InitializeDrivers sets it on some JDBC
        /// entries, and CopyConfigFrom carries it to the ADO.NET partners.
        /// </summary>
        public String GetDefaultSchema()
        {
            return metadata.hint;
        }

        public bool IsIdentityEnabled()
        {
            return metadata.isSet;
        }

        /// <summary>
        /// The default user is held in metadata.alias. InitializeDrivers sets it to the UserKey
        /// string "User" on some entries.
        /// </summary>
        public String GetDefaultUser()
        {
            return metadata.alias;
        }

        public String GetValueFormat()
        {
            return valueFormat;
        }

        public char GetParameterPrefix()
        {
            return parameterPrefix;
        }

        public bool RequiresQualifiedNames()
        {
            return metadata.isRequired;
        }

        public bool IsCaseSensitive()
        {
            return caseSensitive;
        }

        public bool UsesCurrentValue()
        {
            return usesCurrentValue;
        }

        public TypedHashtable<string, bool> GetNameFlags()
        {
            return nameFlags;
        }

        public String GetLastInsertQuery()
        {
            return lastInsertQuery;
        }

        /// <summary>
        /// The base returns an empty string. WriteDriverInfo outputs this value, and CopyAllFrom
        /// passes it to OnCapabilitiesSet.
        /// </summary>
        public virtual String GetCapabilities()
        {
            return "";
        }

        public virtual void OnCapabilitiesSet(String strCapabilities)
        {
        }

        public virtual bool TestConnection()
        {
            try
            {
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a readable template. Each required property, and each property whose DataSource
        /// is "Other", appears as prefix&lt;name|default&gt;suffix between the URL prefix and
        /// suffix. For example, Catalog "//" with Normalized Host and default localhost, followed
        /// by Catalog ":" with Port and default 5432, gives
        /// "//&lt;Host|localhost&gt;:&lt;Port|5432&gt;".
        /// </summary>
        protected virtual String FormatPropertyList(TypedStack<ConnectionSettings4> properties)
        {
            TextBuilder buf = new TextBuilder(GetUrlPrefix());

            if (null != properties)
            {
                AppendRequiredProperties(properties, buf);
            }
            else
            {
                buf.Append("{CONNECTION PROPERTIES}");
            }

            buf.Append(GetUrlSuffix());
            return buf.ToString();
        }

        /// <summary>
        /// A property for which BuildPropertyValue returns null is dropped together with its prefix
        /// and suffix. Separators therefore live inside the prefixes (such as ";Port=") and not
        /// between entries, so a missing property leaves no double separator.
        /// </summary>
        protected virtual void AppendProperties(TypedStack<ConnectionSettings4> avaliableProps, TypedHashtable<string, string> hashProps, String strOther, int dataSourceType, TextBuilder buffer)
        {
            foreach (ConnectionSettings4 p in avaliableProps)
            {
                String strValue = BuildPropertyValue(p, hashProps, strOther, dataSourceType);

                if (strValue != null)
                {
                    buffer.Append(p.Catalog).Append(strValue).Append(p.Schema);
                }
            }
        }

        /// <summary>
        /// Two strategies, chosen by IsLoaded. Dynamic drivers read key=value entries. All others
        /// match each property's prefix and suffix by position, in list order.
        /// </summary>
        protected virtual void ParseUrlParts(String url, TypedStack<ConnectionSettings4> properties, TypedHashtable<string, string> props, int dataSourceType)
        {
            if (IsLoaded())
            {
                // Recognised keys are stored under the property's Signature, and secret values are
                // decoded for ODBC. An entry whose key is Other, and every unknown key, is added
                // to one string kept under "other", with each piece ending in ';'. Entries with a
                // null value are ignored.
                ConnectionStringParser parser = new ConnectionStringParser(url);
                TextBuilder buf = new TextBuilder();

                for (ConnectionStringEntry entry; (entry = parser.NextEntry()) != null; )
                {
                    if (entry.Value != null)
                    {
                        if (StringUtil.EqualsIgnoreCase(entry.NormalizedKey, OtherKey))
                        {
                            buf.Append(entry.Value);
                            if (!entry.Value.EndsWith(";", StringComparison.Ordinal))
                                buf.Append(';');
                        }
                        else
                        {
                            // The entry's key goes through ConnectionSettings4.Normalize before
                            // the lookup in propertyMap, which holds entries by Key.
                            ConnectionSettings4 param = propertyMap.Get2(ConnectionSettings4.Normalize(entry.NormalizedKey));
                            if (param != null)
                            {
                                props.Put(param.Signature, param.HasSecret ? DecodeValue(param.DataSource, entry.Value, dataSourceType) : entry.Value);
                            }
                            else
                            {
                                // Unknown keys keep their original spelling (entry.Key, not
                                // NormalizedKey), so they come back out unchanged when the string
                                // is built again.
                                buf.Append(entry.Key).Append('=').Append(entry.Value).Append(';');
                            }
                        }
                    }
                }

                // The "other" entry is always written, as an empty string when nothing was left
                // over. OnUrlParsed then lets a subclass adjust the table.
                props.Put(OtherKeyLower, buf.ToString());
                OnUrlParsed(url, props);
                return;
            }

            // pos is the scan position. pending is a property whose prefix was found but whose
            // suffix is empty, so its value ends where the next matched prefix starts, or at the
            // end of the string.
            int pos = 0;
            ConnectionSettings4 pending = null;
            int index = 0;
            for (; index < properties.GetCount(); index++)
            {
                ConnectionSettings4 p = properties.GetAt(index);

                // An empty prefix matches at pos; otherwise the first occurrence at or after pos
                // counts. The first property must match exactly at pos, while later ones may match
                // anywhere ahead. If neither holds, end stays below start and the property counts
                // as absent.
                int start = StringUtil.IsEmpty(p.Catalog) ? pos : url.IndexOf(p.Catalog, pos, StringComparison.Ordinal);
                int end = start - 1;

                if (start == pos || (index > 0 && start > pos))
                {
                    // An empty suffix gives end == start, meaning the end of the value is not
                    // known yet. A suffix that is not found gives -1, so the property counts as
                    // absent.
                    end = StringUtil.IsEmpty(p.Schema) ? start : url.IndexOf(p.Schema, start + p.Catalog.Length, StringComparison.Ordinal);
                }

                if (end >= start)
                {
                    // Example with prefixes Host "//", Port ":" and Database "/", all with empty
                    // suffixes, on "//h:5432/db". Host matches at 0, pos becomes 2 and Host is
                    // pending. Port's ':' at 3 closes Host as "h", pos becomes 4 and Port is
                    // pending. Database's '/' at 8 closes Port as "5432", pos becomes 9 and
                    // Database is pending. The tail "db" goes to Database after the loop.
                    if (pending != null)
                    {
                        String prefValue = ByteConverter.Substring(url, pos, start);
                        props.Put(pending.Signature, pending.HasSecret ? DecodeValue(pending.DataSource, prefValue, dataSourceType) : prefValue);
                    }

                    // pos moves past the prefix, so the stored value never includes it.
                    pos = start;
                    if (!StringUtil.IsEmpty(p.Catalog))
                        pos += p.Catalog.Length;

                    // A suffix that was found closes the value at once. The text between prefix
                    // and suffix is stored, and scanning resumes right after the suffix.
                    if (end > start)
                    {
                        String value = ByteConverter.Substring(url, pos, end);
                        props.Put(p.Signature, p.HasSecret ? DecodeValue(p.DataSource, value, dataSourceType) : value);
                        pos = end + p.Schema.Length;
                        pending = null;
                    }
                    else
                    {
                        pending = p;
                    }
                }
                else if (p.Primary)
                {
                    // An absent required property stops positional matching. index still points at
                    // it, so the loop below gives it, and every later required property, its
                    // default.
                    break;
                }
            }

            // The last pending value runs to the end of the string.
            if (pending != null)
            {
                String prefValue = ByteConverter.SubstringFrom(url, pos);
                props.Put(pending.Signature, pending.HasSecret ? DecodeValue(pending.DataSource, prefValue, dataSourceType) : prefValue);
            }

            // Only required properties get defaults here, so unmatched optional ones stay out of
            // the table. A default for a secret property also goes through DecodeValue. When the
            // first loop ran to the end, this loop does nothing.
            for (; index < properties.GetCount(); index++)
            {
                ConnectionSettings4 p = properties.GetAt(index);
                if (p.Primary)
                {
                    props.Put(p.Signature, p.HasSecret ? DecodeValue(p.DataSource, p.Category, dataSourceType) : p.Category);
                }
            }
        }

        /// <summary>
        /// Writes one output item per active property and skips inactive ones. Each allowed value
        /// is written under the same name "Choice#", with one SetOutput call per value, before the
        /// remaining fields.
        /// </summary>
        protected virtual void WritePropertyItems(MIRORELContext request, TypedStack<ConnectionSettings4> Parameters)
        {
            foreach (ConnectionSettings4 p in Parameters)
            {
                if (!p.Active)
                    continue;

                request.SetOutput("DisplayName", p.Original);
                request.SetOutput("Name", p.Normalized);
                request.SetOutput("Description", p.Database);
                request.SetOutput("Required", StringUtil.BoolToString(p.Primary));
                request.SetOutput("DefaultValue", p.Category);

                if (p.Values != null && p.Values.Length > 0)
                {
                    foreach (string choice in p.Values)
                    {
                        request.SetOutput("Choice#", choice);
                    }
                }
                request.SetOutput("Prefix", p.Catalog);
                request.SetOutput("Suffix", p.Schema);
                request.SetOutput("Category", p.Kind);
                request.SetOutput("Type", p.Format);
                request.SetOutput("IsPassword", StringUtil.BoolToString(p.HasSecret));

                request.PushItem();
            }
        }

        protected virtual void AppendRequiredProperties(TypedStack<ConnectionSettings4> p, TextBuilder buf)
        {
            foreach (ConnectionSettings4 obj in p)
            {
                // Compares DataSource with "Other" case-sensitively, so the Other entry appears in
                // the template even though it is not required.
                if (obj.Primary || string.Equals(obj.DataSource, OtherKey))
                {
                    buf.Append(obj.Catalog).Append('<').Append(obj.Normalized);

                    if (!StringUtil.IsEmpty(obj.Category))
                    {
                        buf.Append('|').Append(obj.Category);
                    }
                    buf.Append('>').Append(obj.Schema);
                }
            }
        }

        /// <summary>
        /// Sorts with ConnectionComparer, then moves entries whose Signature is in the list below
        /// to the front, in that list's order, marking each one Primary. For example, [a, database,
        /// host, port] becomes [host, database, a, port], then [host, port, a, database], then
        /// [host, port, database, a], with three entries marked.
        /// </summary>
        protected virtual void SortAndMarkProperties(TypedStack<ConnectionSettings4> props)
        {
            props.Sort(new ConnectionComparer());

            string[] requiredProps = {
                "url", "server", "host", "port", "database", "user", "username", "accountid", "password",
                    "securitytoken"
            };

            if (requiredProps != null && requiredProps.Length > 0)
            {
                int position = 0;
                for (int i = 0; i < requiredProps.Length; i++)
                {
                    // The search starts at position, so entries already moved to the front are
                    // never swapped again. A name that is not found leaves position unchanged.
                    for (int j = position; j < props.GetCount(); j++)
                    {
                        // Signatures are compared to lower-case names with exact, case-sensitive
                        // equality, so only an exactly matching Signature is moved and marked.
                        if (string.Equals(props.GetAt(j).Signature, requiredProps[i]))
                        {
                            if (j != position)
                            {
                                ConnectionSettings4 moved = props.GetAt(j);
                                props[j] = props[position];
                                props[position] = moved;
                            }

                            props.GetAt(position).Primary = true;
                            position++;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns isDynamic, not whether loading has happened yet. ParseUrlParts uses it to choose
        /// key=value parsing.
        /// </summary>
        protected virtual bool IsLoaded()
        {
            return isDynamic;
        }

        protected virtual void OnUrlParsed(String url, TypedHashtable<string, string> props)
        {
        }

        /// <summary>
        /// RegisterAlias calls this to make renamed copies. Because the base throws, aliases need a
        /// subclass that overrides it.
        /// </summary>
        protected virtual DriverInfo CloneDriver()
        {
            throw new MIRORELException("cloneInternal", "Unsupported to clone the driver info.");
        }

        /// <summary>
        /// Flags both the plain name and the call form. For example, "LAST_INSERT_ROWID" adds
        /// "LAST_INSERT_ROWID" and "LAST_INSERT_ROWID()".
        /// </summary>
        protected internal void AddFunctionNameFlag(String name)
        {
            AddNameFlag(name);
            AddNameFlag(name + "()");
        }

        protected internal void AddNameFlag(String name)
        {
            // ToUpper without arguments uses the current culture, so lookups through GetNameFlags
            // must upper-case names the same way.
            nameFlags.Put(name.ToUpper(), true);
        }

        /// <summary>
        /// Copies dialect settings from another driver. In InitializeDrivers that is the JDBC
        /// partner of an ADO.NET entry, or the base variant of a composite. Name, type, class, URL
        /// prefix and suffix, and properties are not copied. Name flags are added to the existing
        /// ones and never removed.
        /// </summary>
        protected internal void CopyConfigFrom(DriverInfo src)
        {
            metadata.hint = src.metadata.hint;
            metadata.isSet = src.metadata.isSet;
            metadata.alias = src.metadata.alias;

            // Placeholders are converted when the two types differ. A JDBC source with "`%s`"
            // gives a target of another type "`{0}`". A JDBC target rewrites "{0}" to "%s". Two
            // different types that are both non-JDBC keep the string unchanged.
            if (this.driverType == src.driverType)
            {
                valueFormat = src.valueFormat;
            }
            else if (src.driverType == JdbcType)
            {
                valueFormat = src.valueFormat.Replace("%s", "{0}");
            }
            else if (this.driverType == JdbcType)
            {
                valueFormat = src.valueFormat.Replace("{0}", "%s");
            }
            else
            {
                valueFormat = src.valueFormat;
            }

            parameterPrefix = src.parameterPrefix;
            metadata.isRequired = src.metadata.isRequired;
            caseSensitive = src.caseSensitive;
            usesCurrentValue = src.usesCurrentValue;
            lastInsertQuery = src.lastInsertQuery;

            ArrayListEnumerator keys = StringUtil.Fl(src.nameFlags);
            while (keys.HasNext())
            {
                nameFlags.Put((string)keys.Next(), true);
            }
        }

        /// <summary>
        /// Makes this driver take over another driver's identity and state field by field. It then
        /// calls OnCapabilitiesSet with this instance's own capabilities, copies the dialect
        /// settings, and returns this so the call can follow a constructor. lastError is also taken
        /// over, so a load that failed in src also fails here.
        /// </summary>
        protected internal DriverInfo CopyAllFrom(DriverInfo src)
        {
            driverName = src.driverName;
            driverType = src.driverType;
            driverClass = src.driverClass;
            driverProperties = src.driverProperties;
            propertyMap = src.propertyMap;
            isDynamic = src.isDynamic;
            lastError = src.lastError;

            metadata.keyName = src.metadata.keyName;
            metadata.label = src.metadata.label;
            registered = src.registered;

            OnCapabilitiesSet(GetCapabilities());
            CopyConfigFrom(src);
            return this;
        }

        /// <summary>
        /// The URL prefix that ParseConnectionUrl checks for and BuildConnectionString writes
        /// first.
        /// </summary>
        protected internal void SetUrlPrefix(String prefix)
        {
            metadata.keyName = prefix;
        }

        protected internal void SetUrlSuffix(String suffix)
        {
            metadata.label = suffix;
        }

        protected internal void SetValueFormat(String format)
        {
            valueFormat = format;
        }

        /// <summary>
        /// Drivers that set usesCurrentValue in InitializeDrivers also get a query here that
        /// contains a {0} placeholder.
        /// </summary>
        protected internal void SetLastInsertQuery(string selectLastInsertedID)
        {
            lastInsertQuery = selectLastInsertedID;
        }

        /// <summary>
        /// The result depends on the target string's type. ADO.NET gets the fixed mask, ODBC gets
        /// the encrypted value, and JDBC and any other type get the plain value.
        /// </summary>
        protected internal String MaskOrEncryptValue(string propertyName, String password, int dataSourceType)
        {
            String pass = null;

            if (dataSourceType == AdoNetType)
            {
                pass = MaskedValue;
            }
            else if (dataSourceType == OdbcType)
            {
                // If encryption fails, a warning is logged when a logger exists, and the plain
                // value is used so the string can still be built.
                try
                {
                    pass = EncryptValue(password);
                }
                catch (Exception ex)
                {
                    if (Logger != null)
                    {
                        Logger.Log("warning", "Unable to encrypt the property [" + propertyName + "]: " + StringUtil.GetExceptionMessage(ex));
                    }
                    pass = password;
                }
            }
            else
            {
                pass = password;
            }

            return pass;
        }

        /// <summary>
        /// Undoes MaskOrEncryptValue only for ODBC. For every other type, the input comes back
        /// unchanged. If decryption fails, a warning is logged and the input is kept.
        /// </summary>
        protected internal String DecodeValue(string propertyName, String encodedPassword, int dataSourceType)
        {
            String pass;

            if (dataSourceType == OdbcType)
            {
                try
                {
                    pass = DecryptValue(encodedPassword);
                }
                catch (Exception ex)
                {
                    if (Logger != null)
                    {
                        Logger.Log("warning", "Unable to decrypt the property [" + propertyName + "]: " + StringUtil.GetExceptionMessage(ex));
                    }
                    pass = encodedPassword;
                }
            }
            else
            {
                pass = encodedPassword;
            }

            return pass;
        }

        /// <summary>
        /// EncryptValue and DecryptValue both call DatabaseConnector.ProtectPassword. They differ
        /// only in the first argument, which is true here and false in DecryptValue.
        /// </summary>
        private String EncryptValue(String password)
        {
            return DatabaseConnector.ProtectPassword(true, password, true);
        }

        private String DecryptValue(String encPassword)
        {
            return DatabaseConnector.ProtectPassword(false, encPassword, true);
        }

        /// <summary>
        /// Returns the text to put between a property's prefix and suffix, or null to drop the
        /// property. A stored value is used if there is one; otherwise the default (Category) is
        /// used. Secret values are then transformed by MaskOrEncryptValue.
        /// </summary>
        protected internal String BuildPropertyValue(ConnectionSettings4 param, TypedHashtable<string, string> hashtable, String strOther, int dataSourceType)
        {
            // Values are looked up under the key prefix plus Signature, so one table can hold
            // several property sets side by side.
            object value = hashtable.Get2(strOther + param.Signature);

            // Without a stored string, an inactive property gives null. An inactive property that
            // has an explicit value is still written.
            if (!(value is string || param.Active))
            {
                return null;
            }

            // With default 3306: a stored "" gives "" (the prefix and suffix are still written
            // with nothing between them), and no stored value gives "3306". With default "", a
            // stored "" gives null and the property is dropped.
            if (value != null && ((string)value).Length <= 0 && param.Category.Length > 0)
            {
                value = "";
            }
            else
            {
                value = (value == null) ? param.Category : (String)value;
                if (!StringUtil.IsEmpty((String)value))
                {
                    if (param.HasSecret)
                    {
                        // Only non-empty values are masked or encrypted, so empty values never
                        // reach the cipher.
                        value = MaskOrEncryptValue(param.DataSource, (String)value, dataSourceType);
                    }
                }
                else
                {
                    return null;
                }
            }

            return (String)value;
        }

        private String GetOtherValue(TypedHashtable<string, string> properties, String strOther)
        {
            return properties.Get2(strOther + OtherKeyLower);
        }

        /// <summary>
        /// Overwrites the entry even with null. A build with no extra settings therefore leaves
        /// null under "&lt;strOther&gt;other".
        /// </summary>
        private void SetOtherValue(TypedHashtable<string, string> properties, String strOther, String encodedString)
        {
            properties.Put(strOther + OtherKeyLower, encodedString);
        }

        /// <summary>
        /// Merges the extra settings into one string. The existing combined string is split into
        /// "&lt;strOther&gt;other:&lt;name&gt;" entries, explicit entries of that form are
        /// collected from the table, and the names stripped of that prefix are passed with their
        /// values to CipherWriter. Returns null when neither source has any entry.
        /// </summary>
        private string BuildOtherValue(TypedHashtable<string, string> props, String strOther)
        {
            try
            {
                TypedHashtable<string, string> otherProperties = new TypedHashtable<string, string>();
                // The combined string is split first and the explicit table entries are put
                // afterwards. An explicit entry therefore replaces a setting of the same name from
                // the string.
                ParseOther(otherProperties, strOther, GetOtherValue(props, strOther));

                String otherPrefix = strOther + OtherPrefix;
                ArrayListEnumerator keys = StringUtil.Fl(props);
                while (keys.HasNext())
                {
                    string key = (string)keys.Next();
                    if (key.StartsWith(otherPrefix))
                    {
                        otherProperties.Put(key, props.Get2(key));
                    }
                }

                if (otherProperties.GetCount() > 0)
                {
                    CipherWriter buf = new CipherWriter();

                    ArrayListEnumerator keys2 = StringUtil.Fl(otherProperties);
                    while (keys2.HasNext())
                    {
                        string key = (string)keys2.Next();
                        buf.Append(ByteConverter.SubstringFrom(key, otherPrefix.Length), otherProperties.Get2(key));
                    }

                    return buf.Build();
                }
            }
            catch (Exception ex)
            {
                // Any failure from parsing or building is rethrown as MIRORELException tagged
                // buildOther.
                throw new MIRORELException("buildOther", StringUtil.GetExceptionMessage(ex));
            }

            return null;
        }

        private void ExpandOtherValues(TypedHashtable<string, string> props, String strOther)
        {
            ParseOther(props, strOther, GetOtherValue(props, strOther));
        }

        /// <summary>
        /// Null or empty input adds nothing. Each entry's Key, spelled as given, is appended to
        /// "&lt;strOther&gt;other:". For example, a string the parser reads as entries A=1 and B=2,
        /// with an empty strOther, adds "other:A" = 1 and "other:B" = 2.
        /// </summary>
        private void ParseOther(TypedHashtable<string, string> props, String strOther, String strOtherValue)
        {
            if (!StringUtil.IsEmpty(strOtherValue))
            {
                try
                {
                    ConnectionStringParser parser = new ConnectionStringParser(strOtherValue);
                    String otherString = strOther + OtherPrefix;

                    for (ConnectionStringEntry token; (token = parser.NextEntry()) != null; )
                    {
                        props.Put(otherString + token.Key, token.Value);
                    }
                }
                catch (Exception ex)
                {
                    throw new MIRORELException("parseOther", StringUtil.GetExceptionMessage(ex));
                }
            }
        }

        /// <summary>
        /// Runs once per process, using a flag checked before and inside InitLock. The flag is set
        /// only after every step succeeds, so a failure leaves it false and the next call starts
        /// again from cleared tables. The log service is taken from the context and kept in the
        /// static Logger.
        /// </summary>
        public static void InitializeDrivers(MIRORELContext context)
        {
            if (!driversInitialized)
            {
                lock (InitLock)
                {
                    if (!driversInitialized)
                    {
                        Logger = (MIRORELLogService)context.GetService("log.service");

                        // Clearing first means a retry after a failed run starts from empty
                        // tables. DriverNameRegistry is not cleared, so names recorded by
                        // RegisterDriverNames are replayed as drivers register.
                        JdbcDrivers.Clear();
                        AdoNetDrivers.Clear();
                        OdbcDrivers.Clear();
                        DriversByName.Clear();
                        DriversByClass.Clear();

                        DriverInfo jdbcDriver = null;
                        DriverInfo adoNetDriver = null;
                        TypedStack<ConnectionSettings4> thirdproperties = null;
                        // This single Other entry is appended to most lists below, so the same
                        // instance appears in many drivers' property lists.
                        ConnectionSettings4 a_passwordp = new ConnectionSettings4("Other", "", "text", ";", "", "Other", false);

                        // With discovery on, several lists are left null so the constructor marks
                        // those drivers dynamic. With it off, fixed key=value lists are used.
                        // Lists built without this test are always fixed and parsed by position.
                        if (discoveryEnabled)
                        {
                            thirdproperties = null;
                        }
                        else
                        {
                            thirdproperties = new TypedStack<ConnectionSettings4>();
                            thirdproperties.Add(new ConnectionSettings4("Server", "localhost", "text", "Server=", ""));
                            thirdproperties.Add(new ConnectionSettings4("Port", "3306", "int", ";Port=", ""));
                            thirdproperties.Add(new ConnectionSettings4("Database", "", "text", ";Database=", ""));
                            thirdproperties.Add(new ConnectionSettings4(UserKey, "", "text", ";User=", ""));
                            thirdproperties.Add(new ConnectionSettings4("Password", "", "password", ";Password=", ""));
                            thirdproperties.Add(a_passwordp);
                        }

                        jdbcDriver = new ODataDriverInfo("MySQL", JdbcType, "cdata.jdbc.mysql.MySQLDriver", "jdbc:cdata:mysql:", "", thirdproperties);
                        // Fields are set directly after construction because the constructor only
                        // picks the default quoting. The ADO.NET partner receives them through
                        // CopyConfigFrom, with %s turned into {0}.
                        jdbcDriver.valueFormat = "`%s`";
                        jdbcDriver.lastInsertQuery = "SELECT LAST_INSERT_ID() AS id";
                        RegisterDriver(jdbcDriver);

                        if (discoveryEnabled)
                        {
                            thirdproperties = null;
                        }
                        else
                        {
                            thirdproperties = new TypedStack<ConnectionSettings4>();
                            thirdproperties.Add(new ConnectionSettings4("Server", "localhost", "text", "Server=", ""));
                            thirdproperties.Add(new ConnectionSettings4("Port", "3306", "int", ";Port=", ""));
                            thirdproperties.Add(new ConnectionSettings4("Database", "", "text", ";Database=", ""));
                            thirdproperties.Add(new ConnectionSettings4(UserKey, "", "text", ";User=", ""));
                            thirdproperties.Add(new ConnectionSettings4("Password", "", "password", ";Password=", ""));
                            thirdproperties.Add(a_passwordp);
                        }

                        adoNetDriver = new ODataDriverInfo("MySQL", AdoNetType, CDataMySqlProvider, thirdproperties);
                        adoNetDriver.CopyConfigFrom(jdbcDriver);
                        RegisterDriver(adoNetDriver);

                        if (discoveryEnabled)
                        {
                            thirdproperties = null;
                        }
                        else
                        {
                            thirdproperties = new TypedStack<ConnectionSettings4>();
                            thirdproperties.Add(new ConnectionSettings4("DataSource", "My.accdb", "file", "DataSource=", ";"));
                            thirdproperties.Add(a_passwordp);
                        }

                        jdbcDriver = new ODataDriverInfo("Microsoft Access", JdbcType, "cdata.jdbc.access.AccessDriver", "jdbc:cdata:access:", "", thirdproperties);
                        RegisterDriver(jdbcDriver);
                        adoNetDriver = new ODataDriverInfo("Microsoft Access", AdoNetType, CDataAccessProvider, thirdproperties);
                        adoNetDriver.CopyConfigFrom(jdbcDriver);
                        RegisterDriver(adoNetDriver);

                        // This list is always fixed, whatever the discovery setting. The URL is
                        // parsed by position, so the entry order must follow the URL layout: host,
                        // port, database, then the query-style user and password.
                        thirdproperties = new TypedStack<ConnectionSettings4>();
                        thirdproperties.Add(new ConnectionSettings4("Host", "localhost", "text", "//", ""));
                        thirdproperties.Add(new ConnectionSettings4("Port", "5432", "int", ":", ""));
                        thirdproperties.Add(new ConnectionSettings4("Database", "postgres", "text", "/", ""));
                        thirdproperties.Add(new ConnectionSettings4(UserKey, "", "text", "?user=", ""));
                        thirdproperties.Add(new ConnectionSettings4("Password", "", "password", "&password=", ""));
                        thirdproperties.Add(new ConnectionSettings4("Other", "", "text", "&", "", "Other", false));

                        jdbcDriver = new JdbcDriverInfo("PostgreSQL", "org.postgresql.Driver", "jdbc:postgresql:", "", thirdproperties);
                        jdbcDriver.metadata.hint = "public";
                        jdbcDriver.usesCurrentValue = true;
                        jdbcDriver.lastInsertQuery = "SELECT CURRVAL('{0}') AS id";
                        RegisterDriver(jdbcDriver);

                        if (discoveryEnabled)
                        {
                            thirdproperties = null;
                        }
                        else
                        {
                            thirdproperties = new TypedStack<ConnectionSettings4>();
                            thirdproperties.Add(new ConnectionSettings4("Host", "localhost", "text", "HOST=", ""));
                            thirdproperties.Add(new ConnectionSettings4("Port", "5432", "int", ";PORT=", ""));
                            thirdproperties.Add(new ConnectionSettings4("Database", "postgres", "text", ";DATABASE=", ""));
                            thirdproperties.Add(new ConnectionSettings4(UserKey, "", "text", ";USER ID=", ""));
                            thirdproperties.Add(new ConnectionSettings4("Password", "", "password", ";PASSWORD=", ""));
                            thirdproperties.Add(a_passwordp);
                        }

                        adoNetDriver = new DbProviderConnectionBuilder("PostgreSQL", NpgsqlProvider, thirdproperties);
                        adoNetDriver.CopyConfigFrom(jdbcDriver);
                        RegisterDriver(adoNetDriver);

                        thirdproperties = new TypedStack<ConnectionSettings4>();
                        // An empty prefix makes the single property take the whole URL remainder.
                        thirdproperties.Add(new ConnectionSettings4("Data Source", "mysqlite.db", "file", "", ""));
                        thirdproperties.Add(a_passwordp);

                        jdbcDriver = new JdbcDriverInfo("SQLite", "org.sqlite.JDBC", "jdbc:sqlite:", "", thirdproperties);
                        jdbcDriver.metadata.hint = "main";
                        jdbcDriver.valueFormat = "[%s]";
                        jdbcDriver.AddNameFlag("LAST_INSERT_ID");
                        jdbcDriver.AddFunctionNameFlag("LAST_INSERT_ROWID");
                        jdbcDriver.lastInsertQuery = "SELECT LAST_INSERT_ROWID() AS id";
                        RegisterDriver(jdbcDriver);

                        thirdproperties = new TypedStack<ConnectionSettings4>();
                        thirdproperties.Add(new ConnectionSettings4("Data Source", "mysqlite.db", "file", "Data Source=", ""));
                        thirdproperties.Add(a_passwordp);

                        adoNetDriver = new DbProviderConnectionBuilder("SQLite", SQLiteProvider, thirdproperties);
                        adoNetDriver.CopyConfigFrom(jdbcDriver);
                        RegisterDriver(adoNetDriver);

                        thirdproperties = new TypedStack<ConnectionSettings4>();
                        thirdproperties.Add(new ConnectionSettings4("Server", "localhost", "text", "", ""));
                        thirdproperties.Add(new ConnectionSettings4("Port", "1433", "int", ":", ""));
                        thirdproperties.Add(new ConnectionSettings4("Database", "Northwind", "text", ";DatabaseName=", ""));
                        thirdproperties.Add(new ConnectionSettings4(UserKey, "", "text", ";User=", ""));
                        thirdproperties.Add(new ConnectionSettings4("Password", "", "password", ";Password=", ""));
                        thirdproperties.Add(a_passwordp);

                        jdbcDriver = new JdbcDriverInfo("SQL Server", "com.microsoft.sqlserver.jdbc.SQLServerDriver", "jdbc:sqlserver://", "", thirdproperties);
                        // metadata.isSet is the identity flag that IsIdentityEnabled reports.
                        jdbcDriver.metadata.isSet = true;
                        jdbcDriver.valueFormat = "[%s]";
                        jdbcDriver.AddNameFlag("LAST_INSERT_ID");
                        jdbcDriver.AddNameFlag("IDENTITY");
                        jdbcDriver.lastInsertQuery = "SELECT @@IDENTITY AS id";
                        RegisterDriver(jdbcDriver);

                        if (discoveryEnabled)
                        {
                            thirdproperties = null;
                        }
                        else
                        {
                            thirdproperties = new TypedStack<ConnectionSettings4>();
                            thirdproperties.Add(new ConnectionSettings4("Server", "localhost", "text", "Data Source=", ""));
                            thirdproperties.Add(new ConnectionSettings4("Database", "Northwind", "text", ";Initial Catalog=", ""));
                            thirdproperties.Add(new ConnectionSettings4(UserKey, "", "text", ";User Id=", ""));
                            thirdproperties.Add(new ConnectionSettings4("Password", "", "password", ";Password=", ""));
                            thirdproperties.Add(a_passwordp);
                        }

                        adoNetDriver = new DbProviderConnectionBuilder("SQL Server", SqlClientProvider, thirdproperties);
                        adoNetDriver.CopyConfigFrom(jdbcDriver);
                        RegisterDriver(adoNetDriver);

                        thirdproperties = new TypedStack<ConnectionSettings4>();
                        thirdproperties.Add(new ConnectionSettings4(UserKey, "", "text", "", ""));
                        thirdproperties.Add(new ConnectionSettings4("Password", "", "password", "/", ""));
                        thirdproperties.Add(new ConnectionSettings4("Server", "localhost", "text", "@", ""));
                        thirdproperties.Add(new ConnectionSettings4("Port", "1521", "int", ":", ""));
                        thirdproperties.Add(new ConnectionSettings4("SID", "ORCL", "text", ":", ""));
                        thirdproperties.Add(a_passwordp);

                        // The SID-based and service-based variants are not registered on their
                        // own. Only the CombinedDriverInfo holding them is registered, labelled by
                        // the strings "SID" and "Service Name".
                        DriverInfo oracleDriver = new JdbcDriverInfo("Oracle", "oracle.jdbc.OracleDriver", "jdbc:oracle:thin:", "", thirdproperties);
                        oracleDriver.parameterPrefix = ':';
                        oracleDriver.metadata.isRequired = true;
                        // Sets the default user to the property name UserKey. CopyConfigFrom
                        // passes this setting on to every variant built from oracleDriver.
                        oracleDriver.metadata.alias = UserKey;
                        oracleDriver.usesCurrentValue = true;
                        oracleDriver.lastInsertQuery = "SELECT {0}.CurrVal AS id FROM sys.dual";

                        thirdproperties = new TypedStack<ConnectionSettings4>();
                        thirdproperties.Add(new ConnectionSettings4(UserKey, "", "text", "", ""));
                        thirdproperties.Add(new ConnectionSettings4("Password", "", "password", "/", ""));
                        thirdproperties.Add(new ConnectionSettings4("Server", "localhost", "text", "@//", ""));
                        thirdproperties.Add(new ConnectionSettings4("Port", "1521", "int", ":", ""));
                        thirdproperties.Add(new ConnectionSettings4("Service", "ORCL", "text", "/", ""));
                        thirdproperties.Add(a_passwordp);

                        adoNetDriver = new JdbcDriverInfo("Oracle", "oracle.jdbc.OracleDriver", "jdbc:oracle:thin:", "", thirdproperties);
                        adoNetDriver.CopyConfigFrom(oracleDriver);

                        // The composite copies oracleDriver's dialect so lookups through it see
                        // the same quoting, prefix and last-insert query as its variants.
                        DriverInfo compositeDriver = new CombinedDriverInfo("Oracle", JdbcType, "oracle.jdbc.OracleDriver", new string[] { "SID", "Service Name" }, new DriverInfo[] { oracleDriver, adoNetDriver });
                        compositeDriver.CopyConfigFrom(oracleDriver);
                        RegisterDriver(compositeDriver);

                        thirdproperties = new TypedStack<ConnectionSettings4>();
                        thirdproperties.Add(new ConnectionSettings4(UserKey, "", "text", "User Id=", ""));
                        thirdproperties.Add(new ConnectionSettings4("Password", "", "password", ";Password=", ""));
                        // The prefixes and suffixes carry the parenthesised descriptor text.
                        // Positional parsing therefore finds Host between "(HOST=" and ")", Port
                        // between "(PORT=" and "))", and SID before ")))".
                        thirdproperties.Add(new ConnectionSettings4("Host", "localhost", "text", ";Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=", ")"));
                        thirdproperties.Add(new ConnectionSettings4("Port", "1521", "int", "(PORT=", "))"));
                        thirdproperties.Add(new ConnectionSettings4("SID", "ORCL", "text", "(CONNECT_DATA=(SID=", ")))"));
                        thirdproperties.Add(a_passwordp);

                        // The jdbcDriver variable is reused here for the first ADO.NET variant;
                        // both variants end up only inside the composite built below.
                        jdbcDriver = new DbProviderConnectionBuilder("Oracle", OracleProvider, thirdproperties);
                        jdbcDriver.CopyConfigFrom(oracleDriver);

                        thirdproperties = new TypedStack<ConnectionSettings4>();
                        thirdproperties.Add(new ConnectionSettings4(UserKey, "", "text", "User Id=", ""));
                        thirdproperties.Add(new ConnectionSettings4("Password", "", "password", ";Password=", ""));
                        thirdproperties.Add(new ConnectionSettings4("Host", "localhost", "text", ";Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=", ")"));
                        thirdproperties.Add(new ConnectionSettings4("Port", "1521", "int", "(PORT=", "))"));
                        thirdproperties.Add(new ConnectionSettings4("Service", "ORCL", "text", "(CONNECT_DATA=(SERVICE_NAME=", ")))"));
                        thirdproperties.Add(a_passwordp);

                        adoNetDriver = new DbProviderConnectionBuilder("Oracle", OracleProvider, thirdproperties);
                        adoNetDriver.CopyConfigFrom(oracleDriver);

                        compositeDriver = new CombinedDriverInfo("Oracle", AdoNetType, OracleProvider, new string[] { "SID", "Service Name" }, new DriverInfo[] { jdbcDriver, adoNetDriver });
                        compositeDriver.CopyConfigFrom(oracleDriver);
                        RegisterDriver(compositeDriver);

                        thirdproperties = new TypedStack<ConnectionSettings4>();
                        thirdproperties.Add(new ConnectionSettings4("Server", "localhost", "text", "", ""));
                        thirdproperties.Add(new ConnectionSettings4("Port", "50000", "int", ":", ""));
                        thirdproperties.Add(new ConnectionSettings4("Database", "sample", "text", "/", ""));
                        thirdproperties.Add(new ConnectionSettings4(UserKey, "", "text", ":user=", ""));
                        thirdproperties.Add(new ConnectionSettings4("Password", "", "password", ";password=", ""));
                        thirdproperties.Add(a_passwordp);

                        jdbcDriver = new JdbcDriverInfo("DB2", "com.ibm.db2.jcc.DB2Driver", "jdbc:db2://", ";", thirdproperties);
                        jdbcDriver.metadata.alias = UserKey;
                        RegisterDriver(jdbcDriver);

                        if (discoveryEnabled)
                        {
                            thirdproperties = null;
                        }
                        else
                        {
                            thirdproperties = new TypedStack<ConnectionSettings4>();
                            thirdproperties.Add(new ConnectionSettings4("Server", "localhost", "text", "Server=", ""));
                            thirdproperties.Add(new ConnectionSettings4("Port", "50000", "int", ":", ""));
                            thirdproperties.Add(new ConnectionSettings4("Database", "sample", "text", ";Database=", ""));
                            thirdproperties.Add(new ConnectionSettings4(UserKey, "", "text", ";UID=", ""));
                            thirdproperties.Add(new ConnectionSettings4("Password", "", "password", ";PWD=", ""));
                            thirdproperties.Add(a_passwordp);
                        }

                        adoNetDriver = new DbProviderConnectionBuilder("DB2", Db2Provider, thirdproperties);
                        adoNetDriver.CopyConfigFrom(jdbcDriver);
                        RegisterDriver(adoNetDriver);

                        thirdproperties = new TypedStack<ConnectionSettings4>();
                        thirdproperties.Add(new ConnectionSettings4(UserKey, "", "text", "", ""));
                        thirdproperties.Add(new ConnectionSettings4("Password", "", "password", "/", ""));
                        thirdproperties.Add(new ConnectionSettings4("Server", "localhost", "text", "@", ""));
                        thirdproperties.Add(new ConnectionSettings4("Port", "1521", "int", ":", ""));
                        thirdproperties.Add(new ConnectionSettings4("SID", "ORCL", "text", ":", ""));
                        thirdproperties.Add(a_passwordp);

                        jdbcDriver = new JdbcDriverInfo("Oracle (Old Fashion)", "oracle.jdbc.driver.OracleDriver", "jdbc:oracle:thin:", "", thirdproperties);
                        jdbcDriver.CopyConfigFrom(oracleDriver);

                        thirdproperties = new TypedStack<ConnectionSettings4>();
                        thirdproperties.Add(new ConnectionSettings4(UserKey, "", "text", "", ""));
                        thirdproperties.Add(new ConnectionSettings4("Password", "", "password", "/", ""));
                        thirdproperties.Add(new ConnectionSettings4("Server", "localhost", "text", "@//", ""));
                        thirdproperties.Add(new ConnectionSettings4("Port", "1521", "int", ":", ""));
                        thirdproperties.Add(new ConnectionSettings4("Service", "ORCL", "text", "/", ""));
                        thirdproperties.Add(a_passwordp);

                        adoNetDriver = new JdbcDriverInfo("Oracle (Old Fashion)", "oracle.jdbc.driver.OracleDriver", "jdbc:oracle:thin:", "", thirdproperties);
                        adoNetDriver.CopyConfigFrom(oracleDriver);

                        compositeDriver = new CombinedDriverInfo("Oracle (Old Fashion)", JdbcType, "oracle.jdbc.driver.OracleDriver", new string[] { "SID", "Service Name" }, new DriverInfo[] { jdbcDriver, adoNetDriver });
                        compositeDriver.CopyConfigFrom(oracleDriver);
                        // Only indexed, not registered. Its registered flag stays false and the
                        // type cache lacks it, until FindDriver reaches it through DriversByName
                        // or DriversByClass and registers it.
                        IndexDriver(compositeDriver);

                        thirdproperties = new TypedStack<ConnectionSettings4>();
                        thirdproperties.Add(new ConnectionSettings4(UserKey, "", "text", "User Id=", ""));
                        thirdproperties.Add(new ConnectionSettings4("Password", "", "password", ";Password=", ""));
                        thirdproperties.Add(new ConnectionSettings4("Host", "localhost", "text", ";Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=", ")"));
                        thirdproperties.Add(new ConnectionSettings4("Port", "1521", "int", "(PORT=", "))"));
                        thirdproperties.Add(new ConnectionSettings4("SID", "ORCL", "text", "(CONNECT_DATA=(SID=", ")))"));
                        thirdproperties.Add(a_passwordp);

                        jdbcDriver = new DbProviderConnectionBuilder("Oracle (Old Fashion)", OracleClientProvider, thirdproperties);
                        jdbcDriver.CopyConfigFrom(oracleDriver);

                        thirdproperties = new TypedStack<ConnectionSettings4>();
                        thirdproperties.Add(new ConnectionSettings4(UserKey, "", "text", "User Id=", ""));
                        thirdproperties.Add(new ConnectionSettings4("Password", "", "password", ";Password=", ""));
                        thirdproperties.Add(new ConnectionSettings4("Host", "localhost", "text", ";Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=", ")"));
                        thirdproperties.Add(new ConnectionSettings4("Port", "1521", "int", "(PORT=", "))"));
                        thirdproperties.Add(new ConnectionSettings4("Service", "ORCL", "text", "(CONNECT_DATA=(SERVICE_NAME=", ")))"));
                        thirdproperties.Add(a_passwordp);

                        adoNetDriver = new DbProviderConnectionBuilder("Oracle (Old Fashion)", OracleClientProvider, thirdproperties);
                        adoNetDriver.CopyConfigFrom(oracleDriver);

                        compositeDriver = new CombinedDriverInfo("Oracle (Old Fashion)", AdoNetType, OracleClientProvider, new string[] { "SID", "Service Name" }, new DriverInfo[] { jdbcDriver, adoNetDriver });
                        compositeDriver.CopyConfigFrom(oracleDriver);
                        IndexDriver(compositeDriver);

                        // Discovery adds installed ADO.NET providers and then ODBC data sources. A
                        // failure in either step logs an error when a logger exists and throws,
                        // leaving initialization unfinished.
                        if (discoveryEnabled)
                        {
                            try
                            {
                                DataTable dataSources = DbProviderFactories.GetFactoryClasses();
                                foreach (DataRow row in dataSources.Rows)
                                {
                                    string providerName = (string)row["INVARIANTNAME"];

                                    // Providers already indexed by class, such as those registered
                                    // above, are skipped so discovery does not replace them. For a
                                    // listed SQLiteProvider, a connection is also created and
                                    // closed. If that fails, the catch below logs and aborts.
                                    if (StringUtil.IsEmpty(providerName) || DriversByClass.ContainsKey(BuildKey("*", AdoNetType, providerName)))
                                    {
                                        // a listed SQLite provider must be loadable
                                        if (StringUtil.EqualsIgnoreCase(providerName, SQLiteProvider))
                                        {
                                            DbProviderFactories.GetFactory(providerName).CreateConnection().Close();
                                        }
                                    }
                                    else
                                    {
                                        if (StringUtil.NormalizeLower(providerName).StartsWith("system.data.cdata."))
                                        {
                                            // The display name is ProviderNamePrefix plus the text
                                            // after the last dot. An invariant name ending in
                                            // ".Foo" thus yields that prefix followed by Foo.
                                            DriverInfo providerDriver = ODataDriverInfo.CreateDriverInfo(ProviderNamePrefix + providerName.Substring(providerName.LastIndexOf('.') + 1), AdoNetType, providerName, "", "");
                                            RegisterDriver(providerDriver);
                                        }
                                        else
                                        {
                                            // Other providers get a generic builder. MySqlProvider
                                            // also gets backtick quoting, the LAST_INSERT_ID
                                            // function flags and its last-insert query.
                                            DriverInfo providerDriver = new DbProviderConnectionBuilder(StringUtil.rj((string)row["NAME"], providerName), providerName);

                                            if (StringUtil.EqualsIgnoreCase(providerName, MySqlProvider))
                                            {
                                                providerDriver.valueFormat = "`{0}`";
                                                providerDriver.AddFunctionNameFlag("LAST_INSERT_ID");
                                                providerDriver.lastInsertQuery = "SELECT LAST_INSERT_ID() AS id";
                                            }
                                            RegisterDriver(providerDriver);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                string others = "Initialize providers failed. " + StringUtil.GetExceptionMessage(ex);
                                if (Logger != null)
                                {
                                    Logger.LogError(others);
                                }
                                throw new MIRORELException("InitializeProviders", others, ex);
                            }

                            try
                            {
                                TypedStack<NamedSetting> odbcshrunks = ReadOdbcDataSources();

                                thirdproperties = new TypedStack<ConnectionSettings4>();
                                // The DSN entry closes its value with ';' and the driver entry
                                // with "};", so positional parsing knows where each value ends.
                                ConnectionSettings4 a_DataSourceNamep = new ConnectionSettings4("DataSourceName", "", "text", "Dsn=", ";");
                                ConnectionSettings4 a_DriverNamep = new ConnectionSettings4("Driver", "", "text", "Driver={", "};");
                                a_DataSourceNamep.Original = "Data Source Name (DSN)";

                                // The DSN and driver choice arrays are parallel, with one slot per
                                // data source in the order read. Both defaults are the first slot.
                                // With no data sources, neither entry gets choices.
                                if (odbcshrunks.GetCount() > 0)
                                {
                                    a_DataSourceNamep.Values = new string[odbcshrunks.GetCount()];
                                    a_DriverNamep.Values = new string[odbcshrunks.GetCount()];
                                    for (int i = 0; i < odbcshrunks.GetCount(); i++)
                                    {
                                        a_DataSourceNamep.Values[i] = odbcshrunks.GetAt(i).Key;
                                        a_DriverNamep.Values[i] = odbcshrunks.GetAt(i).Value;
                                    }
                                    a_DataSourceNamep.Category = a_DataSourceNamep.Values[0];
                                    a_DriverNamep.Category = a_DriverNamep.Values[0];
                                }

                                thirdproperties.Add(a_DataSourceNamep);
                                thirdproperties.Add(a_DriverNamep);
                                thirdproperties.Add(new ConnectionSettings4(UserKey, "", "text", "Uid=", ";"));
                                thirdproperties.Add(new ConnectionSettings4("Password", "", "password", "Pwd=", ";"));
                                thirdproperties.Add(a_passwordp);

                                // OdbcDefaultDriver is registered first and is what FindDriver
                                // falls back to for ODBC. Every ODBC driver, this one included,
                                // shares the same property list instance.
                                OdbcDefaultDriver = new OdbcDriverInfo(new NamedSetting("ODBC", null, null), thirdproperties);
                                RegisterDriver(OdbcDefaultDriver);
                                for (int i = 0; i < odbcshrunks.GetCount(); i++)
                                {
                                    DriverInfo odbcDriver = new OdbcDriverInfo(odbcshrunks.GetAt(i), thirdproperties);
                                    RegisterDriver(odbcDriver);
                                }
                            }
                            catch (Exception ex)
                            {
                                string others2 = "Initialize ODBC failed. " + StringUtil.GetExceptionMessage(ex);
                                if (Logger != null)
                                {
                                    Logger.LogError(others2);
                                }
                                throw new MIRORELException("InitializeODBC", others2, ex);
                            }
                        }

                        // Set last, so only a run in which every step succeeded stops later calls
                        // from rebuilding the tables.
                        driversInitialized = true;
                    }
                }
            }
        }

        /// <summary>
        /// Records alternative names for the driver of a given type and provider class, skipping
        /// empty and duplicate names. If a driver is already indexed under that class, an alias is
        /// made for each name. The stored list replaces any earlier one for the same key, and
        /// RegisterDriver replays it when that class is registered later.
        /// </summary>
        public static void RegisterDriverNames(int type, String providerName, string[] usedProperties)
        {
            if (!StringUtil.IsEmpty(providerName) && usedProperties != null && usedProperties.Length > 0)
            {
                lock (RegistryLock)
                {
                    string str = BuildKey("*", type, providerName);
                    TypedStack<string> properties = new TypedStack<string>();
                    foreach (string name_up in usedProperties)
                    {
                        if (!StringUtil.IsEmpty(name_up) && !properties.Contains(name_up))
                        {
                            properties.Add(name_up);
                            RegisterAlias(str, name_up);
                        }
                    }
                    DriverNameRegistry.Put(str, properties);
                }
            }
        }

        /// <summary>
        /// Contains registered drivers and registered aliases. Indexed-only entries appear only
        /// after FindDriver has registered them. An unknown type throws in GetDriverCache.
        /// </summary>
        public static ICollection<DriverInfo> GetDriversByType(int type)
        {
            return GetDriverCache(type).GetValueCollection();
        }

        /// <summary>
        /// The driver name "other" counts as no name. A name plus a class selects the most specific
        /// lookup, and a single part uses the matching index. A hit that is not yet registered is
        /// registered here.
        /// </summary>
        public static DriverInfo FindDriver(String strDriverType, int type, String driverClass)
        {
            String key = null;
            TypedHashtable<string, DriverInfo> cache = null;

            // "CData MySQL" is an older name of the MySQL driver
            if (StringUtil.EqualsIgnoreCase(strDriverType, "other"))
            {
                strDriverType = null;
            }
            else if (StringUtil.EqualsIgnoreCase(strDriverType, "CData MySQL"))
            {
                strDriverType = "MySQL";
            }

            // With both parts, the exact key in the type cache is tried first, then any driver of
            // that type and class from DriversByClass. For example, ("X", 2, "p.q") tries the key
            // built from X|2|p.q in AdoNetDrivers, then the one from *|2|p.q.
            if (!StringUtil.IsEmpty(strDriverType) && !StringUtil.IsEmpty(driverClass))
            {
                key = BuildKey(strDriverType, type, driverClass);
                cache = GetDriverCache(type);
                if (!cache.ContainsKey(key))
                {
                    key = BuildKey("*", type, driverClass);
                    cache = DriversByClass;
                }
            }
            else if (!StringUtil.IsEmpty(strDriverType))
            {
                key = BuildKey(strDriverType, type, "*");
                cache = DriversByName;
            }
            else if (!StringUtil.IsEmpty(driverClass))
            {
                key = BuildKey("*", type, driverClass);
                cache = DriversByClass;
            }
            else
            {
                // Empty name and empty class is a caller error, not a miss.
                throw new MIRORELException("Get", "The driver name and driver class should not be null at the same time.");
            }

            DriverInfo result;
            if (cache.ContainsKey(key))
            {
                DriverInfo driverInfo = cache.Get2(key);
                // Checked again under RegistryLock, so two threads finding the same indexed-only
                // driver register it only once.
                if (!driverInfo.registered)
                {
                    lock (RegistryLock)
                    {
                        if (!driverInfo.registered)
                        {
                            RegisterDriver(driverInfo);
                        }
                    }
                }

                result = driverInfo;
            }
            else if (type == OdbcType)
            {
                // A miss for ODBC returns OdbcDefaultDriver, which stays null unless discovery
                // ran. Other types return null on a miss.
                result = OdbcDefaultDriver;
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Matching ignores case. Any other text maps to AdoNetType, so no input is rejected.
        /// </summary>
        public static int ParseDriverType(String typeString)
        {
            int result;

            if (StringUtil.EqualsIgnoreCase(typeString, "JDBC"))
            {
                result = JdbcType;
            }
            else if (StringUtil.EqualsIgnoreCase(typeString, "ADONET") || StringUtil.EqualsIgnoreCase(typeString, "ADO.NET"))
            {
                result = AdoNetType;
            }
            else if (StringUtil.EqualsIgnoreCase(typeString, "ODBC"))
            {
                result = OdbcType;
            }
            else
            {
                result = AdoNetType;
            }

            return result;
        }

        /// <summary>
        /// Reverse of ParseDriverType. Unknown codes print as ADONET, so passing the name back
        /// through ParseDriverType always gives one of the three codes.
        /// </summary>
        public static string DriverTypeName(int type)
        {
            string result;

            switch (type)
            {
                case 1:
                    result = "JDBC";
                    break;
                case 2:
                    result = "ADONET";
                    break;
                case 4:
                    result = "ODBC";
                    break;
                default:
                    result = "ADONET";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Constructors read this flag to decide isDynamic, InitializeDrivers reads it to choose
        /// lists and run discovery, and GetProperties checks it again before loading. It should
        /// therefore be set before InitializeDrivers runs.
        /// </summary>
        public static void SetDiscoveryEnabled(bool isSystemMode)
        {
            discoveryEnabled = isSystemMode;
        }

        /// <summary>
        /// Marks the driver registered, stores it under name|type|class in its type cache and
        /// indexes it by name and by class, replacing any earlier entry with the same key. It then
        /// replays alias names recorded for its class and returns the cache key.
        /// </summary>
        public static string RegisterDriver(DriverInfo driverInfo)
        {
            lock (RegistryLock)
            {
                driverInfo.registered = true;
                TypedHashtable<string, DriverInfo> cache = GetDriverCache(driverInfo.driverType);
                string key = BuildKey(driverInfo.driverName, driverInfo.driverType, driverInfo.driverClass);
                cache.Put(key, driverInfo);
                IndexDriver(driverInfo);
                string classKey = BuildKey("*", driverInfo.driverType, driverInfo.driverClass);
                if (DriverNameRegistry.ContainsKey(classKey))
                {
                    foreach (string name in DriverNameRegistry.Get2(classKey))
                    {
                        RegisterAlias(classKey, name);
                    }
                }
                return key;
            }
        }

        /// <summary>
        /// Creates an alias only when a driver is indexed under the class key and the name differs
        /// from that driver's name. The clone goes into DriversByName, and into the type cache only
        /// when the source is registered.
        /// </summary>
        private static void RegisterAlias(String typeInfo, String name)
        {
            if (DriversByClass.ContainsKey(typeInfo))
            {
                DriverInfo source = DriversByClass.Get2(typeInfo);
                if (!string.Equals(source.driverName, name))
                {
                    DriverInfo alias = source.CloneDriver();
                    alias.driverName = name;
                    DriversByName.Put(BuildKey(name, source.driverType, "*"), alias);
                    if (source.registered)
                    {
                        GetDriverCache(source.driverType).Put(BuildKey(name, source.driverType, source.driverClass), alias);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a type code to its cache. Any code other than 1, 2 or 4 throws MIRORELException.
        /// </summary>
        private static TypedHashtable<string, DriverInfo> GetDriverCache(int type)
        {
            TypedHashtable<string, DriverInfo> map;
            switch (type)
            {
                case 1:
                    map = JdbcDrivers;
                    break;
                case 2:
                    map = AdoNetDrivers;
                    break;
                case 4:
                    map = OdbcDrivers;
                    break;
                default:
                    throw new MIRORELException("GetDriverCache", "Unknown driver type: " + type + ".");
            }
            return map;
        }

        /// <summary>
        /// Joins the name, type and class as "name|type|class" and passes the result through
        /// StringUtil.NormalizeLower. "*" fills the slot left open by the by-name and by-class
        /// indexes, so "MySQL", 1, "a.B" gives the normalized form of "MySQL|1|a.B".
        /// </summary>
        private static string BuildKey(string name, int type, String driverClass)
        {
            return StringUtil.NormalizeLower(string.Concat(new object[] { name, "|", type, "|", driverClass }));
        }

        /// <summary>
        /// Uses the "*" wildcard for the class slot in the by-name index and for the name slot in
        /// the by-class index, so each index can be searched by one part alone. Later drivers with
        /// the same key replace earlier ones.
        /// </summary>
        private static void IndexDriver(DriverInfo driverInfo)
        {
            DriversByName.Put(BuildKey(driverInfo.driverName, driverInfo.driverType, "*"), driverInfo);
            DriversByClass.Put(BuildKey("*", driverInfo.driverType, driverInfo.driverClass), driverInfo);
        }

        /// <summary>
        /// Lists ODBC data sources from the machine registry and keeps only those whose driver maps
        /// to a known ADO.NET provider. Each result holds the data source name, the driver name and
        /// the provider.
        /// </summary>
        private static TypedStack<NamedSetting> ReadOdbcDataSources()
        {
            TypedStack<NamedSetting> result = new TypedStack<NamedSetting>();
            // Each value under this key names a data source, and its data is the driver name. The
            // driver's entry under ODBCINST.INI supplies the Driver file path.
            RegistryKey sources = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ODBC\\ODBC.INI\\ODBC Data Sources");

            if (sources != null)
            {
                try
                {
                    string[] names = sources.GetValueNames();
                    if (names != null && names.Length > 0)
                    {
                        foreach (string name in names)
                        {
                            string odbcDriverName = Convert.ToString(sources.GetValue(name));
                            RegistryKey driverKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ODBC\\ODBCINST.INI\\" + odbcDriverName);

                            if (driverKey != null)
                            {
                                try
                                {
                                    string driverPath = Convert.ToString(driverKey.GetValue("Driver"));
                                    if (!StringUtil.IsEmpty(driverPath))
                                    {
                                        string provider = null;
                                        // The file name is upper-cased before the prefix tests.
                                        // For example, a driver file psqlodbc.dll becomes
                                        // PSQLODBC.DLL and maps to NpgsqlProvider.
                                        string fileName = StringUtil.GetFileName(driverPath).ToUpper();

                                        if (fileName.StartsWith("MYODBC") || fileName.StartsWith("CDATA.ODBC.MYSQL"))
                                        {
                                            provider = MySqlProvider;
                                        }
                                        else if (fileName.StartsWith("PSQLODBC"))
                                        {
                                            provider = NpgsqlProvider;
                                        }
                                        else if (fileName.StartsWith("SQLSRV") || fileName.StartsWith("SQLNCLI") || fileName.StartsWith("MSODBCSQL"))
                                        {
                                            provider = SqlClientProvider;
                                        }
                                        else if (fileName.StartsWith("SQORA"))
                                        {
                                            provider = OracleProvider;
                                        }
                                        else if (fileName.StartsWith("CDATA.ODBC."))
                                        {
                                            provider = "System.Data.CData.*";
                                        }
                                        else
                                        {
                                            // When the file name matches no known prefix,
                                            // substrings of the upper-cased driver name are tried
                                            // instead.
                                            string upperName = odbcDriverName.ToUpper();
                                            if (upperName.Contains("MYSQL"))
                                            {
                                                provider = MySqlProvider;
                                            }
                                            else if (upperName.Contains("POSTGRESQL"))
                                            {
                                                provider = NpgsqlProvider;
                                            }
                                            else if (upperName.Contains("SQL SERVER"))
                                            {
                                                provider = SqlClientProvider;
                                            }
                                            else if (upperName.Contains("ORACLE"))
                                            {
                                                provider = OracleProvider;
                                            }
                                        }

                                        // Data sources whose driver maps to no provider are left
                                        // out of the result.
                                        if (!StringUtil.IsEmpty(provider))
                                        {
                                            result.Add(new NamedSetting(name, odbcDriverName, provider));
                                        }
                                    }
                                }
                                finally
                                {
                                    // Each registry key opened here is closed in a finally block,
                                    // even if reading its values throws.
                                    driverKey.Close();
                                }
                            }
                        }
                    }
                }
                finally
                {
                    sources.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Set by InitializeDrivers from the context's log service. Every logging call checks it
        /// for null first.
        /// </summary>
        protected internal static MIRORELLogService Logger = null;

        /// <summary>
        /// Per-type caches keyed name|type|class, holding registered drivers and their registered
        /// aliases. GetDriverCache selects among them.
        /// </summary>
        private static TypedHashtable<string, DriverInfo> JdbcDrivers = new TypedHashtable<string, DriverInfo>();

        private static TypedHashtable<string, DriverInfo> AdoNetDrivers = new TypedHashtable<string, DriverInfo>();

        private static TypedHashtable<string, DriverInfo> OdbcDrivers = new TypedHashtable<string, DriverInfo>();

        /// <summary>
        /// DriversByName is keyed name|type|* and DriversByClass is keyed *|type|class. Both hold
        /// registered and indexed-only drivers, and the last writer for a key wins.
        /// </summary>
        private static TypedHashtable<string, DriverInfo> DriversByName = new TypedHashtable<string, DriverInfo>();

        private static TypedHashtable<string, DriverInfo> DriversByClass = new TypedHashtable<string, DriverInfo>();

        /// <summary>
        /// Alias names per *|type|class key, kept across runs of InitializeDrivers and replayed by
        /// RegisterDriver.
        /// </summary>
        private static TypedHashtable<string, TypedStack<string>> DriverNameRegistry = new TypedHashtable<string, TypedStack<string>>();

        private static OdbcDriverInfo OdbcDefaultDriver = null;
        private static bool driversInitialized = false;
        /// <summary>
        /// InitLock guards only initialization. RegistryLock guards registration and alias
        /// creation. FindDriver's lookups run before it takes a lock.
        /// </summary>
        private static Object InitLock = new object();
        private static Object RegistryLock = new object();
        private static bool discoveryEnabled = false;
    }
}
