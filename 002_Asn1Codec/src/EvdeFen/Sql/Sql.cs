/*
 * Holds SQL metadata and query inputs as plain objects. ColumnInfo's constructors all chain to one
 * full constructor. That constructor and IndexInfo's constructor copy a string-keyed extra-info
 * table into a fresh table, passing each key through NormalizeName, and the accessors and Clone
 * read those copies. DbOptionBuilder gathers values in a table keyed by DbOptions. Build hands the
 * builder to DbOption, which reads each typed value once, so options must be configured before
 * Build. QueryParameter carries a name, type code, direction and value, and turns the value into
 * text using a culture and an optional preferred date format.
 */
namespace EvdeFen.Sql
{
    //
    // ColumnInfo Class
    // Provides information about columns
    //
    public sealed class ColumnInfo
    {

        /// <summary>
        /// Marker for a column with no declared type; GetDefaultDataTypeName has no case for it and
        /// yields an empty name.
        /// </summary>
        public const int DATA_TYPE_NOT_SPECIFIED = -99;

        /// <summary>
        /// Type codes that the constructors store in _options.Offset and GetDataType returns.
        /// BINARY and BLOB share the value 1, so both report 1 and GetDefaultDataTypeName names
        /// both 'binary'. UUID (9) has no default name and yields an empty string.
        /// </summary>
        public const int DATA_TYPE_BINARY = 1;
        public const int DATA_TYPE_BLOB = 1;
        public const int DATA_TYPE_BOOLEAN = 3;
        public const int DATA_TYPE_DATE = 5;
        public const int DATA_TYPE_TIMESTAMP = 6;
        public const int DATA_TYPE_DECIMAL = 7;
        public const int DATA_TYPE_DOUBLE = 8;
        public const int DATA_TYPE_TINYINT = 2;
        public const int DATA_TYPE_SMALLINT = 10;
        public const int DATA_TYPE_INTEGER = 11;
        public const int DATA_TYPE_BIGINT = 12;
        public const int DATA_TYPE_FLOAT = 15;
        public const int DATA_TYPE_VARCHAR = 16;
        public const int DATA_TYPE_TIME = 17;
        public const int DATA_TYPE_OBJECT = 13; // object type
        public const int DATA_TYPE_UUID = 9;
        
        /// <summary>
        /// GetDefaultDataTypeName has no case for these codes either, so a column built with one of
        /// them through a short constructor gets an empty type name.
        /// </summary>
        public const int NET_CUSTOM_TYPE_BASE = 1000;
        public const int NET_DATA_TYPE_SYSTEM_TYPE = 1001;

        /// <summary>
        /// Values for the binaryDataType constructor argument, kept in _options.Limit and returned
        /// by GetBinaryDataType; 0 means no format was given.
        /// </summary>
        public const int BINARY_DATA_FORMAT_UNKNOW = 0;
        public const int BINARY_DATA_FORMAT_BASE64 = 1;
        public const int BINARY_DATA_FORMAT_RAW = 2;
        public const int BINARY_DATA_FORMAT_STREAM = 3;


        /// <summary>
        /// Holds most of a column's settings under field names that differ from what they store.
        /// Code is the table alias, Text the column name, Name the column alias, Offset the data
        /// type and Limit the binary data format. Start is the column size, End the scale and
        /// Description the data type name. IsEnabled is owned-by-DB, IsHidden nullable, IsReadOnly
        /// read-only, IsRequired auto-increment and Title the reference.
        /// </summary>
        internal sealed class Options
        {
            internal string Code;

            internal string Text;

            internal string Name;

            internal int Offset;

            internal int Limit;

            internal int Start;

            internal int End;

            internal string Description;

            internal bool IsEnabled;

            internal bool IsHidden;

            internal bool IsReadOnly;

            internal bool IsRequired;

            internal string Title;

            internal Options()
            {
            }
        }

        /// <summary>
        /// Written only by the full constructor, while the accessors and every copying constructor
        /// read through it. A new setting must therefore be set there and passed along in each
        /// constructor chain and in Clone.
        /// </summary>
        private Options _options = new Options();

        private readonly int _ordinal;
        private readonly string _id;
        private readonly string _catalogName;
        private readonly string _schemaName;
        private readonly string _tableName;
        private readonly int _precision;
        private readonly bool _isDbGenerated;
        private readonly bool _isHidden;
        private readonly bool _isKey;
        private readonly string _description;
        /// <summary>
        /// Always a table the constructor creates itself, never the caller's, so it is non-null
        /// after construction; its keys are the NormalizeName forms of the caller's keys.
        /// </summary>
        private readonly Asn1Codec.ObjectHashtable _extraInfo;

        /// <summary>
        /// Maps a type code to the default type name that the short constructors pass along. For
        /// example, 6 gives 'datetime' and 16 gives 'string', while codes with no case, such as 9,
        /// -99 or 1001, give an empty string.
        /// </summary>
        private static string GetDefaultDataTypeName(int dataType) {
            string name;
            switch (dataType) {
                    case 1:
                {
                    name = "binary";
                    break;
                }
                    case 3:
                {
                    name = "boolean";
                    break;
                }
                    case 5:
                {
                    name = "date";
                    break;
                }
                    case 6:
                {
                    name = "datetime";
                    break;
                }
                    case 7:
                {
                    name = "decimal";
                    break;
                }
                    case 8:
                {
                    name = "double";
                    break;
                }
                    case 2:
                {
                    name = "tinyint";
                    break;
                }
                    case 10:
                {
                    name = "smallint";
                    break;
                }
                    case 11:
                {
                    name = "integer";
                    break;
                }
                    case 12:
                {
                    name = "bigint";
                    break;
                }
                    case 15:
                {
                    name = "float";
                    break;
                }
                    case 16:
                {
                    name = "string";
                    break;
                }
                    case 17:
                {
                    name = "time";
                    break;
                }
                    case 13:
                {
                    name = "object";
                    break;
                }
                default:
                {
                    name = "";
                    break;
                }
            }
            return name;
        }

        //
        // Constructors
        //

        public ColumnInfo(string columnName, string columnAlias)
            : this(-1, "", "", "", "", "", columnName, columnAlias, 16, 2000, 0, 0, GetDefaultDataTypeName(16), false, false, false, true, true, false, false, null, null, null)
        {
        }

        /// <summary>
        /// Leaves the table name and alias as empty strings and the column alias null, so the full
        /// constructor falls back to columnName for the alias. Precision and scale are 0, the
        /// column is nullable and read-only, and the type name comes from GetDefaultDataTypeName.
        /// </summary>
        public ColumnInfo(string columnName, int dataType, int columnSize)
            : this(-1, "", "", "", "", "", columnName, null, dataType, columnSize, 0, 0, GetDefaultDataTypeName(dataType), false, false, false, true, true, false, false, null, null, null)
        {
        }

        /// <summary>
        /// Same defaults as the three-argument form but keeps the given alias; a null alias still
        /// falls back to columnName.
        /// </summary>
        public ColumnInfo(string columnName, string columnAlias, int dataType, int columnSize)
            : this(-1, "", "", "", "", "", columnName, columnAlias, dataType, columnSize, 0, 0, GetDefaultDataTypeName(dataType), false, false, false, true, true, false, false, null, null, null)
        {
        }

        /// <summary>
        /// Adds the table name and alias. A null tableAlias makes GetTableAlias return tableName,
        /// while an empty string is kept as it is because only null triggers the fallback.
        /// </summary>
        public ColumnInfo(string tableName, string tableAlias, string columnName, string columnAlias, int dataType, int columnSize)
            : this(-1, "", "", "", tableName, tableAlias, columnName, columnAlias, dataType, columnSize, 0, 0, GetDefaultDataTypeName(dataType), false, false, false, true, true, false, false, null, null, null)
        {
        }

        /// <summary>
        /// Copies every setting from info, reading the renamed _options fields back in constructor
        /// order, and replaces only the ordinal; the full constructor copies the extra-info table
        /// again.
        /// </summary>
        public ColumnInfo(int ordinal, ColumnInfo info)
                : this(ordinal, info._id, info._catalogName, info._schemaName, info._tableName, info._options.Code, info._options.Text, info._options.Name, info._options.Offset, info._options.Limit, info._options.Start, info._precision, info._options.End, info._options.Description, info._isDbGenerated, info._options.IsEnabled, info._isHidden, info._options.IsHidden, info._options.IsReadOnly, info._isKey, info._options.IsRequired, info._description, info._options.Title, info._extraInfo)
        {
        }

        /// <summary>
        /// Copies info but replaces the ordinal, id, table name and table alias; the column name
        /// and alias come from _options.Text and _options.Name.
        /// </summary>
        public ColumnInfo(int ordinal, string id, string tableName, string tableAlias, ColumnInfo info)
            : this(ordinal, id, info._catalogName, info._schemaName, tableName, tableAlias, info._options.Text, info._options.Name, info._options.Offset, info._options.Limit, info._options.Start, info._precision, info._options.End, info._options.Description, info._isDbGenerated, info._options.IsEnabled, info._isHidden, info._options.IsHidden, info._options.IsReadOnly, info._isKey, info._options.IsRequired, info._description, info._options.Title, info._extraInfo)
        {
        }

        /// <summary>
        /// Copies info but replaces the ordinal and the table and column names and aliases; null
        /// aliases fall back to the matching names.
        /// </summary>
        public ColumnInfo(int ordinal, string tableName, string tableAlias, string columnName, string columnAlias, ColumnInfo info)
                : this(ordinal, info._id, info._catalogName, info._schemaName, tableName, tableAlias, columnName, columnAlias, info._options.Offset, info._options.Limit, info._options.Start, info._precision, info._options.End, info._options.Description, info._isDbGenerated, info._options.IsEnabled, info._isHidden, info._options.IsHidden, info._options.IsReadOnly, info._isKey, info._options.IsRequired, info._description, info._options.Title, info._extraInfo)
        {
        }

        /// <summary>
        /// Takes a single tableAlias and columnName and passes each twice, so the table name equals
        /// the alias and the column alias equals the column name. With tableAlias 't1' and
        /// columnName 'id', GetTableName and GetTableAlias both return 't1', and GetColumnAlias
        /// returns 'id'.
        /// </summary>
        public ColumnInfo(int ordinal, string id, string catalogName, string schemaName, string tableAlias, string columnName, int dataType, int columnSize, int precision, int scale, string dataTypeName, bool isDbGenerated, bool isOwnedByDB, bool isHidden, bool isNullable, bool isReadonly, bool isKey, bool isAutoIncrement, string description, string reference, Asn1Codec.ObjectHashtable extraInfo)
            : this(ordinal, id, catalogName, schemaName, tableAlias, tableAlias, columnName, columnName, dataType, columnSize, precision, scale, dataTypeName, isDbGenerated, isOwnedByDB, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, extraInfo)
        {
        }

        /// <summary>
        /// Copies info entirely, including its ordinal, but takes extraInfo from the argument; a
        /// null extraInfo leaves the new column with an empty table.
        /// </summary>
        public ColumnInfo(ColumnInfo info, Asn1Codec.ObjectHashtable extraInfo)
            : this(info._ordinal, info._id, info._catalogName, info._schemaName, info._tableName, info._options.Code, info._options.Text, info._options.Name, info._options.Offset, info._options.Limit, info._options.Start, info._precision, info._options.End, info._options.Description, info._isDbGenerated, info._options.IsEnabled, info._isHidden, info._options.IsHidden, info._options.IsReadOnly, info._isKey, info._options.IsRequired, info._description, info._options.Title, extraInfo)
        {
        }

        /// <summary>
        /// Passes 0 as the binary data format, so the full constructor applies its binary default
        /// whenever dataType is 1.
        /// </summary>
        public ColumnInfo(int ordinal, string id, string catalogName, string schemaName, string tableName, string tableAlias, string columnName, string columnAlias, int dataType, int columnSize, int precision, int scale, string dataTypeName, bool isDbGenerated, bool isOwnedByDB, bool isHidden, bool isNullable, bool isReadonly, bool isKey, bool isAutoIncrement, string description, string reference, Asn1Codec.ObjectHashtable extraInfo)
            : this(ordinal, id, catalogName, schemaName, tableName, tableAlias, columnName, columnAlias, dataType, 0, columnSize, precision, scale, dataTypeName, isDbGenerated, isOwnedByDB, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, extraInfo)
        {
        }

        /// <summary>
        /// The one constructor that writes fields; every other constructor and Clone end here.
        /// </summary>
        public ColumnInfo(int ordinal, string id, string catalogName, string schemaName, string tableName, string tableAlias, string columnName, string columnAlias, int dataType, int binaryDataType, int columnSize, int precision, int scale, string dataTypeName, bool isDbGenerated, bool isOwnedByDB, bool isHidden, bool isNullable, bool isReadonly, bool isKey, bool isAutoIncrement, string description, string reference, Asn1Codec.ObjectHashtable extraInfo)
        {
            _ordinal = ordinal;
            _id = id;
            _catalogName = catalogName;
            _schemaName = schemaName;
            _tableName = tableName;

            // Apply defaults for the core object
            _options.Code = tableAlias ?? tableName;

            _options.Text = columnName;
            _options.Name = columnAlias ?? columnName;
            _options.Offset = dataType;
            // A binary column (code 1) built with no format stores DATA_TYPE_BINARY, whose value 1
            // equals BINARY_DATA_FORMAT_BASE64. For dataType 1 and binaryDataType 0,
            // GetBinaryDataType returns 1; for dataType 16 and binaryDataType 0 it returns 0.
            if (_options.Offset == 1 && binaryDataType == 0) {
                _options.Limit = DATA_TYPE_BINARY;
            }
            else _options.Limit = binaryDataType;
            _options.Start = columnSize;
            _precision = precision;
            _options.End = scale;
            _options.Description = dataTypeName;
            _isDbGenerated = isDbGenerated;
            _options.IsEnabled = isOwnedByDB;
            _isHidden = isHidden;
            _options.IsHidden = isNullable;
            _options.IsReadOnly = isReadonly;
            _isKey = isKey;
            _options.IsRequired = isAutoIncrement;
            _description = description;
            _options.Title = reference;
            // Builds its own table, so later additions or removals in the caller's extraInfo do
            // not change this column's keys.
            _extraInfo = new Asn1Codec.ObjectHashtable();
            if (extraInfo != null) {
                Asn1Codec.ArrayListEnumerator keys = extraInfo.GetKeyList();
                while (keys.HasNext()) {
                    // Keys must be strings; the cast throws InvalidCastException for any other key
                    // type.
                    string key = (string)keys.Next();
                    // Each key is stored in its NormalizeName form, which is why
                    // GetExtraInfo(string) normalizes the name it is given before looking it up.
                    _extraInfo.Put(MelmeTro.unauth_rst.NormalizeName<string>(key, 757, 675), extraInfo.Get(key));
                }
            }
        }

        //
        // ColumnInfo Property Accessors
        //

        public int GetOrdinal()
        {
            return _ordinal;
        }

        public string GetId()
        {
            return _id;
        }

        public string GetCatalogName()
        {
            return _catalogName;
        }

        public string GetSchemaName()
        {
            return _schemaName;
        }

        public string GetTableName()
        {
            return _tableName;
        }

        public string GetTableAlias()
        {
            // Returns the alias, which the constructor set to tableName when the alias argument
            // was null.
            return _options.Code;
        }

        public string GetColumnName()
        {
            return _options.Text;
        }

        public string GetColumnAlias()
        {
            return _options.Name;
        }

        public int GetDataType()
        {
            // Reads _options.Offset, where the constructor keeps the type code.
            return _options.Offset;
        }

        public int GetBinaryDataType()
        {
            // Reads _options.Limit, which holds the format argument, or 1 when a binary column was
            // built with format 0.
            return _options.Limit;
        }

        public int GetColumnSize()
        {
            return _options.Start;
        }

        public int GetPrecision()
        {
            return _precision;
        }

        public int GetScale()
        {
            return _options.End;
        }

        public string GetDataTypeName()
        {
            return _options.Description;
        }

        public bool GetIsDbGenerated()
        {
            return _isDbGenerated;
        }

        public bool GetIsOwnedByDB()
        {
            // Reads _options.IsEnabled, which holds the isOwnedByDB argument.
            return _options.IsEnabled;
        }

        public bool GetIsHidden()
        {
            return _isHidden;
        }

        public bool GetIsNullable()
        {
            // Nullability is kept in _options.IsHidden, not in _isHidden, which GetIsHidden reads;
            // the two must not be swapped when editing.
            return _options.IsHidden;
        }

        public bool GetIsReadonly()
        {
            return _options.IsReadOnly;
        }

        public bool GetIsKey()
        {
            return _isKey;
        }

        public bool GetIsAutoIncrement()
        {
            // Reads _options.IsRequired, which holds the isAutoIncrement argument.
            return _options.IsRequired;
        }

        public string GetDescription()
        {
            return _description;
        }

        public string GetReference()
        {
            // Reads _options.Title, which holds the reference argument.
            return _options.Title;
        }

        public Asn1Codec.ObjectHashtable GetExtraInfo()
        {
            // Returns a new table on each call, so callers can add or remove keys without touching
            // this column; the stored keys pass through NormalizeName once more on the way out.
            Asn1Codec.ObjectHashtable hashtable = new Asn1Codec.ObjectHashtable();
            Asn1Codec.ArrayListEnumerator keys = _extraInfo.GetKeyList();
            while (keys.HasNext())
            {
                string key = (string)keys.Next();
                hashtable.Put(MelmeTro.unauth_rst.NormalizeName<string>(key, 907, 989), _extraInfo.Get(key));
            }
            return hashtable;
        }

        /// <summary>
        /// Returns null when infoName is null or when HasKey reports no entry for its normalized
        /// form. Otherwise it returns the stored value cast to string, and that cast throws
        /// InvalidCastException if the value has another type.
        /// </summary>
        public string GetExtraInfo(string infoName)
        {
            string value;
            if (_extraInfo != null && infoName != null) // don't need to lock anything - if hashtable changes result could be semi-unknown but no exception would be thrown
            {
                // Looks up the NormalizeName form of infoName, because the constructor stored
                // every key in NormalizeName form.
                string normalizedName = MelmeTro.unauth_rst.NormalizeName<string>(infoName, 634, 556);
                if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(_extraInfo, normalizedName, 154, 165))
                {
                    value = (string)_extraInfo.Get(normalizedName);
                }
                else value = null;
            
            } else value = null;
            return value;
        }

        /// <summary>
        /// Returns the stored keys in their normalized form, or an empty array when there are none;
        /// the array is new on each call.
        /// </summary>
        public string[] ListExtraInfoNames()
        {
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            if (_extraInfo != null) // don't need to lock anything - if hashtable changes result could be semi-unknown but no exception would be thrown
            {
                Asn1Codec.ArrayListEnumerator keys = _extraInfo.GetKeyList();
                while (keys.HasNext())
                {
                    names.Add((string)keys.Next());
                }
            }
            return names.ToArray();
        }

        //
        // ColumnInfo Functions
        //

        public ColumnInfo Clone()
        {
            // Passes _extraInfo to the full constructor, which copies it into a new table, so the
            // clone and this column do not share one table.
            ColumnInfo clone = new ColumnInfo(_ordinal, _id, _catalogName, _schemaName, _tableName,
            _options.Code, _options.Text, _options.Name, _options.Offset, _options.Limit, _options.Start, _precision, _options.End, _options.Description, _isDbGenerated, _options.IsEnabled, _isHidden, _options.IsHidden, _options.IsReadOnly, _isKey, _options.IsRequired, _description, _options.Title, _extraInfo
            );
            return clone;
        }
    }

    //
    // CommandBehaviors Class
    // Determines the behaviors of a SqlCommand as it is executed
    //
    public class CommandBehaviors
    {
        public const int DEFAULT = 0;
        public const int SCHEMA_ONLY = 2;
        public const int SINGLE_ROW = 8;

        public CommandBehaviors()
        {
            
        }

        /// <summary>
        /// Returns the SignatureAlgorithm OID of the given X509Certificate2; a null certificate
        /// throws NullReferenceException when the property is read.
        /// </summary>
        internal static System.Security.Cryptography.Oid GetSignatureAlgorithmOid<T>(T certificate, int tag1, int tag2) where T : System.Security.Cryptography.X509Certificates.X509Certificate2
        {
            return certificate.SignatureAlgorithm;
        }
    }

    //
    // CommandTypes Class
    // Identifies the type of Command to execute
    //
    public class CommandTypes
    {
        public const int TEXT = 1;
        public const int TABLE = 512;
        public const int PROCEDURE = 4;
    }

    //
    // DataAccessOptions Class
    // Additional data access options 
    //
    public class DataAccessOptions
    {
        public const int  OPTION_TYPE_DEFAULT      = 0;
        public const int  OPTION_TYPE_ENHANCED_QUERY      = 1;
        public const int  OPTION_TYPE_CACHE_QUERY        = 2;
        /// <summary>
        /// Both fields are fixed at construction, and the three shared instances below all leave
        /// DataContextClass null.
        /// </summary>
        public readonly int OptionType;
        public readonly System.Type DataContextClass;
        
        public DataAccessOptions(int optionType, System.Type dataContextClass) { 
            OptionType = optionType;
            DataContextClass = dataContextClass;
        }

        public static DataAccessOptions Default = new DataAccessOptions(OPTION_TYPE_DEFAULT, null);
        public static DataAccessOptions EnhancedQuery = new DataAccessOptions(OPTION_TYPE_ENHANCED_QUERY, null);
        public static DataAccessOptions CacheQuery = new DataAccessOptions(OPTION_TYPE_CACHE_QUERY, null);
    }


    //
    // DbOption Class
    // AdoNet compatible Connection Option class
    //
    public sealed partial class DbOption
    {
        //
        // Options Properties
        //

        // Specifies whether aliases are resolved within the underlying data source. 
        public bool SourceResolvesAliases;

        // Specifies whether the underlying data source supports multiple-ID SELECT queries.
        public bool SupportsAccessMultipleIdSelect;

        // Specifies the supported date formats that can be used for connection time and query time properties
        public string[] PreferredDateFormats;

        // Specifies the list of SQL functions that can be executed on the server.
        public string[] ServerSideFunctions;

        // Specifies whether join operations are supported.
        public bool IsJoinSupport;

        // Specifies whether the underlying data source has dynamic properties.
        public bool HasDynamicProperty;

        // Specifies what schema objects are in the catalog and what user the schema shows entries for.
        public string ResultsIncludeSchema;
        
        // Specifies whether the underlying data source resolves the constant value columns.
        public bool SourceResolvesConstantColumns;


        //
        // Option Functions
        //
        
        // Specifies whether connection can be opened multiple times with this connection string.
        public bool AllowMultipleConnections;

        // Specifies whether the underlying data source supports DDL operations(current supported by ApiDataContext)
        public string DDLCapabilities;

        // Specifies whether the underlying data source supports DML operations(current supported by ApiDataContext).
        public string DMLCapabilities;
        
        /// <summary>
        /// Reads each option once from the builder. An absent option, or one stored with the wrong
        /// type, falls back to a default: false for flags, an empty array for the two string-array
        /// options and an empty string for ResultsIncludeSchema. Config calls made on the builder
        /// afterwards do not change this instance.
        /// </summary>
        public DbOption(DbOptionBuilder builder)
        {
            SourceResolvesAliases = builder.GetConfigAsBoolean(Sql.DbOptions.SourceResolvesAliases, false);
            SupportsAccessMultipleIdSelect = builder.GetConfigAsBoolean(Sql.DbOptions.SupportsAccessMultipleIdSelect, false);
            PreferredDateFormats = builder.GetConfigAsStringArray(Sql.DbOptions.PreferredDateFormats, new string[0]);
            ServerSideFunctions = builder.GetConfigAsStringArray(Sql.DbOptions.ServerSideFunctions);
            IsJoinSupport = builder.GetConfigAsBoolean(Sql.DbOptions.IsJoinSupport, false);
            HasDynamicProperty = builder.GetConfigAsBoolean(Sql.DbOptions.HasDynamicProperty, false);
            ResultsIncludeSchema = builder.GetConfigAsString(Sql.DbOptions.ResultsIncludeSchema);
            SourceResolvesConstantColumns = builder.GetConfigAsBoolean(Sql.DbOptions.SourceResolvesConstantColumns, false);
            // These three are set to fixed values whatever the builder holds: multiple connections
            // allowed, an empty DDL string and a null DML string.
            AllowMultipleConnections = true;
            DDLCapabilities = "";
            DMLCapabilities = null;
        }

        public bool GetSourceResolvesAliases()
        {
            return SourceResolvesAliases;
        }

        public bool GetSupportsAccessMultipleIdSelect()
        {
            return SupportsAccessMultipleIdSelect;
        }

        public string[] GetPreferredDateFormats()
        {
            // The field is public and can be set to null after construction, in which case this
            // returns null.
            return this.PreferredDateFormats ?? null;
        }

        public string[] GetServerSideFunctions()
        {
            return ServerSideFunctions;
        }

        public bool GetIsJoinSupport()
        {
            return IsJoinSupport;
        }

        public bool GetHasDynamicProperty()
        {
            return HasDynamicProperty;
        }

        public string GetResultsIncludeSchema()
        {
            return ResultsIncludeSchema;
        }

        public bool GetSourceResolvesConstantColumns()
        {
            return SourceResolvesConstantColumns;
        }

        /// <summary>
        /// Mutable holder whose Statement field starts null until whoever holds it assigns one.
        /// </summary>
        internal sealed class StatementHolder
        {
            internal SqlQueryStatement Statement;

            internal StatementHolder()
            {
            }
        }
    }
    
    
    //
    // DbOptionBuilder Class
    // ADO.NET compatible Connection Option Class.
    //
    public class DbOptionBuilder
    {
        public DbOptionBuilder()
        {
            
        }

        /// <summary>
        /// Maps each DbOptions key to an untyped value; the typed getters check the runtime type
        /// rather than converting.
        /// </summary>
        private Asn1Codec.TypedHashtable<DbOptions, object> _config = new Asn1Codec.TypedHashtable<DbOptions, object>();

        //
        // Builder Functions
        //

        public DbOptionBuilder Config(DbOptions option, object val)
        {
            // Returns the same builder so calls can be chained before Build; see SetConfig for
            // what happens when an option is already present.
            this.SetConfig(option, val);
            return this;
        }
        
        public string GetConfigAsString(DbOptions configName)
        {
            return GetConfigAsString(configName, "");
        }

        public string GetConfigAsString(DbOptions configName, string nullValue)
        {
            object v = GetConfig(configName);

            // Only an actual string is returned; a stored null or a non-string such as a boxed int
            // yields nullValue rather than a conversion.
            return v is string
                ? (string) v
                : nullValue;
        }

        public string[] GetConfigAsStringArray(DbOptions configName)
        {
            return GetConfigAsStringArray(configName, new string[0]);
        }

        public string[] GetConfigAsStringArray(DbOptions configName, string[] nullValue)
        {
            object v = GetConfig(configName);

            // A string[] is returned as the same array instance, so changing its elements changes
            // the stored option.
            return v is string[]
                ? (string[])v
                : nullValue;
        }

        public bool GetConfigAsBoolean(DbOptions configName)
        {
            return GetConfigAsBoolean(configName, false);
        }

        public bool GetConfigAsBoolean(DbOptions configName, bool nullValue)
        {
            object v = GetConfig(configName);

            // No parsing takes place: a stored string 'true' is not a bool, so the result is
            // nullValue.
            return v is bool
                ? (bool)v
                : nullValue;
        }

        public int GetConfigAsInteger(DbOptions configName)
        {
            // -1 is the fallback for an absent option or a value that is not an int.
            return GetConfigAsInteger(configName, -1);
        }

        public int GetConfigAsInteger(DbOptions configName, int nullValue)
        {
            object v = GetConfig(configName);

            // Only a boxed int matches; a stored long 5 or short 5 fails the check and yields
            // nullValue.
            return v is int
                ? (int)v
                : nullValue;
        }

        public object GetConfigAsObject(DbOptions configName)
        {
            return GetConfig(configName);
        }

        public DbOption Build()
        {
            // Each call makes a new DbOption from the settings as they are at that moment.
            return new DbOption(this);
        }

        public void Clear()
        {
            // Acts on this builder's table only; DbOption objects already built keep the values
            // they read.
            Asn1Codec.ConnectionObserver.ResetTable<System.Collections.Hashtable>(this._config, 96, 60);
        }

        public void Copy(DbOptionBuilder obj)
        {
            // Reads the other builder's table directly; a null obj throws NullReferenceException
            // here.
            Asn1Codec.ArrayListEnumerator keys = obj._config.GetKeyList();
            while (keys.HasNext())
            {
                DbOptions key = (DbOptions)keys.Next();
                // Calls _config.Put directly rather than SetConfig, so copied entries skip the
                // HasKey check that SetConfig applies.
                _config.Put(key, obj._config.Get2(key));
            }
        }

        private void SetConfig(DbOptions option, object value)
        {
            // Put runs only when HasKey returns false for the option. When HasKey reports the
            // option as present, the earlier value is kept and the new one is dropped.
            if (!MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(_config, option, 627, 588))
            {
                _config.Put(option, value);
            }
        }

        private object GetConfig(DbOptions option)
        {
            object v;
            // An option that HasKey does not report reads as null, which the typed getters then
            // replace with their fallback.
            if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(_config, option, 635, 580))
            {
                v = _config.Get2(option);
            }
            else v = null;
            return v;
        }

        internal static void AddTemplateDefinition<TGroup, TDefinition>(TGroup group, TDefinition definition, char tag1, char tag2) where TGroup : System.Web.UI.Design.TemplateGroup where TDefinition : System.Web.UI.Design.TemplateDefinition
        {
            // Adds definition to group through TemplateGroup.AddTemplateDefinition; a null group
            // throws NullReferenceException.
            group.AddTemplateDefinition(definition);
        }
    }
    
    
    //
    // IndexInfo Class
    // Provides IndexInfo Class Information
    //

    public sealed class IndexInfo
    {
        /// <summary>
        /// Index kind codes stored in _Type and returned by GetType; the constructor accepts any
        /// int without checking it.
        /// </summary>
        public const int  INDEX_TYPE_STATISTIC      = 0;
        public const int INDEX_TYPE_CLUSTERED      = 1;
        public const int INDEX_TYPE_HASHED        = 2;
        public const int INDEX_TYPE_OTHER        = 3;
        public readonly string _catalogName;
        public readonly string _schemaName;
        public readonly string _tableName;
        public readonly string _indexName;
        public readonly string _columnName;
        public readonly string _sortOrder;
        public readonly bool _isUnique;
        public readonly bool _isPrimary;
        public readonly int _Type;
        public readonly int _ordinal;
        /// <summary>
        /// Created fresh by the constructor, so it is non-null after construction, and its keys are
        /// in NormalizeName form.
        /// </summary>
        public readonly Asn1Codec.ObjectHashtable _extraInfo;

        public IndexInfo(string catalogName, string schemaName, string tableName, string indexName, string columnName, bool isUnique, bool isPrimary, int type, string sortOrder, int ordinal, Asn1Codec.ObjectHashtable extraInfo)
        {
            _catalogName = catalogName;
            _schemaName = schemaName;
            _tableName = tableName;
            _indexName = indexName;
            _columnName = columnName;
            _isUnique = isUnique;
            _isPrimary = isPrimary;
            _Type = type;
            _sortOrder = sortOrder;
            _ordinal = ordinal;
            // Copies the caller's entries into a new table, so later key changes in that table do
            // not reach this index.
            _extraInfo = new Asn1Codec.ObjectHashtable();
            if (extraInfo != null)
            {
                Asn1Codec.ArrayListEnumerator keys = extraInfo.GetKeyList();
                while (keys.HasNext())
                {
                    string key = (string)keys.Next();
                    // Keys must be strings and are stored in their NormalizeName form.
                    _extraInfo.Put(MelmeTro.unauth_rst.NormalizeName<string>(key, 208, 134), extraInfo.Get(key));
                }
            }
        }

        public string GetCatalogName()
        {
            return _catalogName;
        }

        public string GetSchemaName()
        {
            return this._schemaName;
        }

        public string GetTableName()
        {
            return this._tableName;
        }

        public string GetIndexName()
        {
            return _indexName;
        }

        public string GetColumnName()
        {
            return _columnName;
        }

        /// <summary>
        /// Shares the parameterless signature of object.GetType. A call through an IndexInfo
        /// reference returns this int code, while a call through an object reference still returns
        /// the runtime System.Type.
        /// </summary>
        public int GetType()
        {
            return _Type;
        }

        public string GetSortOrder()
        {
            return this._sortOrder;
        }

        public bool GetIsUnique()
        {
            return _isUnique;
        }

        public bool GetIsprimary()
        {
            return _isPrimary;
        }
        
        public int GetOrdinal()
        {
            return _ordinal;
        }
        
        public Asn1Codec.ObjectHashtable GetExtraInfo()
        {
            // Builds a new table on each call, with keys passed through NormalizeName again, so
            // callers may change it freely.
            Asn1Codec.ObjectHashtable hashtable = new Asn1Codec.ObjectHashtable();
            Asn1Codec.ArrayListEnumerator keys = this._extraInfo.GetKeyList();
            while (keys.HasNext())
            {
                string key = (string)keys.Next();
                hashtable.Put(MelmeTro.unauth_rst.NormalizeName<string>(key, 152, 206), this._extraInfo.Get(key));
            }
            return hashtable;
        }

        /// <summary>
        /// Returns null for a null name or for a key that HasKey does not report. A stored
        /// non-string value throws InvalidCastException at the cast, before the final as-conversion
        /// is reached.
        /// </summary>
        public string GetExtraInfo(string infoName)
        {
            object value;
            if (this._extraInfo != null && infoName != null) // don't need to lock anything - if hashtable changes result could be semi-unknown but no exception would be thrown
            {
                string normalizedName = MelmeTro.unauth_rst.NormalizeName<string>(infoName, 774, 848);
                if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(this._extraInfo, normalizedName, 893, 834))
                {
                    value = (string)this._extraInfo.Get(normalizedName);
                } else value = null;
                }
            else value = null;
            return value as string;
        }

        /// <summary>
        /// Returns the normalized key names in a new array, or an empty array when there are none.
        /// </summary>
        public string[] ListExtraInfoNames()
        {
            var names = new System.Collections.Generic.List<string>();
            if (this._extraInfo != null) // don't need to lock anything - if hashtable changes result could be semi-unknown but no exception would be thrown
            {
                Asn1Codec.ArrayListEnumerator keys = this._extraInfo.GetKeyList();
                while (keys.HasNext())
                {
                    names.Add((string)keys.Next());
                }
            }
            return names.ToArray();
        }

        public IndexInfo Clone()
        {
            // Passes _extraInfo to the constructor, which copies it, so the clone gets its own
            // table.
            return new IndexInfo (_catalogName, _schemaName, _tableName, _indexName, _columnName, _isUnique, _isPrimary, _Type, _sortOrder, _ordinal, _extraInfo);
        }
    }

    //
    // QueryParameter Class
    // Creates a Parameter to be used in a SqlCommand
    //
    public class QueryParameter
    {
        /// <summary>
        /// Direction codes kept in _direction; SetDirection and the constructor accept any int
        /// without checking the range 0 to 2.
        /// </summary>
        public const int  DIR_IN      = 0;     // input parameter
        public const int  DIR_OUT      = 1;     // output parameter
        public const int  DIR_INOUT      = 2;   // an input/output parameter (stored procedures only)

        /// <summary>
        /// GetValueAsString uses this pattern for DateTime and FlexDate values when no preferred
        /// date format has been set.
        /// </summary>
        private const string DEFAULT_FORMAT_DATETIME = "yyyy-MM-dd HH:mm:ss";
        
        private string _name;
        private int _direction;
        private object _value;

        /// <summary>
        /// Index holds the parameter's data type code and Names the preferred date formats;
        /// formatting only ever reads Names[0].
        /// </summary>
        internal sealed class ColumnTypeState
        {

            internal int Index;

            internal string[] Names;

        }

        private ColumnTypeState _state = new ColumnTypeState();
        
        /// <summary>
        /// Defaults the type to 16 and the direction to DIR_IN.
        /// </summary>
        public QueryParameter(string name, object value)
            : this(name, 16 /* DataType.VARCHAR */, DIR_IN, value)
        {
        }

        public QueryParameter(string name, int dataType, object value)
            : this(name, dataType, DIR_IN, value)
        {
        }

        public QueryParameter(string name, int dataType, int direction, object value)
        {
            // Starts with no preferred formats, so formatting falls back to
            // DEFAULT_FORMAT_DATETIME until SetPreferredDateFormats supplies some.
            _state.Names = null;
            _name = name;
            _state.Index = dataType;
            _direction = direction;
            _value = value;
        }

        public string GetName()
        {
            return _name;
        }

        public void SetName(string val)
        {
            this._name = val;
        }

        public int GetDataType()
        {
            return _state.Index;
        }

        public void SetDataType(int val)
        {
            this._state.Index = val;
        }

        public int GetDirection()
        {
            return _direction;
        }

        public object GetOriginalValue()
        {
            return _value;
        }

        public void SetValue(object value)
        {
            this._value = value;
        }

        public void SetDirection(int direction)
        {
            _direction = direction;
        }

        /// <summary>
        /// Stores the array reference; only the first element is used, and a null or empty array
        /// brings back the default format.
        /// </summary>
        public void SetPreferredDateFormats(string[] val)
        {
            _state.Names = val;
        }

        public string GetValueAsString()
        {
            // Delegates to the culture overload with the CultureInfo returned by
            // RsaEncryptedKey.s, so number and date text follow that culture.
            return GetValueAsString(Asn1Codec.RsaEncryptedKey.s(203, 'ý'));
        }

        public string GetValueAsString(System.Globalization.CultureInfo culture)
        {
            // A null value gives null and a string is returned untouched; anything else goes to
            // FormatValue with Names[0] or the default pattern. For example, 12.5m with a culture
            // whose decimal separator is a comma comes out as '12,5'.
            return this._value == null
                      ? (string)null
                      : (this._value is string ? (string)this._value : FormatValue(this._value, culture, _state.Names != null && _state.Names.Length > 0 ? _state.Names[0] : DEFAULT_FORMAT_DATETIME));
        }

        public object Clone()
        {
            // The clone does not carry the preferred date formats, so its text for DateTime and
            // FlexDate values uses DEFAULT_FORMAT_DATETIME until SetPreferredDateFormats is called
            // on it.
            return new QueryParameter(this._name, this._state.Index, _direction, this._value);
        }
        

        //conversion helper functions

        private static string FormatValue(object value, System.Globalization.CultureInfo culture, string defaultDateTimeFormat)
        {
            // Checks types in a fixed order: FlexDate, then DateTime, then IFormattable, then
            // byte[], then a general conversion. DateTime must be tested before IFormattable,
            // because DateTime implements it and would otherwise be written in its general format
            // instead of defaultDateTimeFormat.
            return value == null
            ? ""
            : value is Asn1Codec.FlexDate
                ? ((Asn1Codec.FlexDate)value).FormatWith(defaultDateTimeFormat)
                :
                      // this will be largely inaccurate with binary real numbers, but this is a last result function
                      // for most cases, GetValueAsString should be used
               value is System.DateTime
                       ? ((System.DateTime)value).ToString(defaultDateTimeFormat, culture)
                       : (value is System.IFormattable
                              ? ((System.IFormattable)value).ToString(null, culture)   // ToString(null, culture) should be adequate
                              : (value is byte[]
                                     ? GetHex((byte[])value)
                                     : Asn1Codec.ValueHelper2.ConvertToString<object>(value, 'ʛ', 696)));
        }

        /// <summary>
        /// Lower-case digits, indexed by a nibble value from 0 to 15.
        /// </summary>
        private static char[] HexChars = new char[]
                                     {
                                         '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'
                                     };
        
        /// <summary>
        /// Writes two lower-case hex digits per byte, high nibble first; a null array gives an
        /// empty string.
        /// </summary>
        private static string GetHex(byte[] b)
        {
            if (b == null)
            {
                return "";
            }

            Asn1Codec.TextBuilder v = new Asn1Codec.TextBuilder();

            for (int i = 0; i < b.Length; i++)
            {
                // For byte 0xA5, (0xA5 & 0xF0) >> 4 is 10, giving 'a', and 0xA5 & 0x0F is 5,
                // giving '5', so the pair is 'a5'. Likewise, the bytes 0x0A and 0xFF give '0aff'.
                v.Append(HexChars[((b[i] & 0xF0) >> 4)]);
                v.Append(HexChars[(b[i] & 0x0F)]);
            }
            return Asn1Codec.ValueHelper2.ConvertToString<object>(v, 'ų', 336);
        }
    }
}
