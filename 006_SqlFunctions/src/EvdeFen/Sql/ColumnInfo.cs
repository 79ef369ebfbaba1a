/*
 * Describes one column of a result or table as an immutable value: names and aliases, an ordinal
 * and id, a numeric type code with size, precision, scale and type name, behavior flags, text
 * fields and a map of extra named values. Every constructor reaches the full constructor, either
 * directly or through the overload that takes no binary format. The full constructor fills null
 * aliases from the names, settles the binary format field and copies the extra values into a map
 * of its own with upper-cased keys. The getters only read fields, while the extra-info accessors
 * upper-case names so that lookups ignore case.
 */
using System;

using SqlFunctions;

namespace EvdeFen.Sql
{

    public sealed class ColumnInfo
    {
        
        /// <summary>
        /// Numeric type codes stored in _dataType and mapped to names by GetDataTypeName;
        /// DATA_TYPE_BINARY and DATA_TYPE_BLOB share the value 1, so the two cannot be told apart
        /// once stored.
        /// </summary>
        public const int DATA_TYPE_NOT_SPECIFIED = -99;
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
        public const int DATA_TYPE_OBJECT = 13;
        public const int DATA_TYPE_UUID = 9;
        public const int NET_CUSTOM_TYPE_BASE = 1000;
        /// <summary>
        /// Derived from the base: 1000 + 1 = 1001.
        /// </summary>
        public const int NET_DATA_TYPE_SYSTEM_TYPE = NET_CUSTOM_TYPE_BASE + 1;
        /// <summary>
        /// Formats kept in _binaryDataType; the full constructor compares against
        /// BINARY_DATA_FORMAT_UNKNOW (0) to decide what to store.
        /// </summary>
        public const int BINARY_DATA_FORMAT_UNKNOW = 0;
        public const int BINARY_DATA_FORMAT_BASE64 = 1;
        public const int BINARY_DATA_FORMAT_RAW = 2;
        public const int BINARY_DATA_FORMAT_STREAM = 3;

        private readonly int _ordinal;
        private readonly string _id;
        private readonly string _catalogName;
        private readonly string _schemaName;
        private readonly string _tableName;
        private readonly string _tableAlias;
        private readonly string _columnName;
        private readonly string _columnAlias;
        private readonly int _dataType;
        private readonly int _binaryDataType;
        private readonly int _columnSize;
        private readonly int _precision;
        private readonly int _scale;
        private readonly string _dataTypeName;
        private readonly bool _isDbGenerated;
        private readonly bool _isOwnedByDB;
        private readonly bool _isHidden;
        private readonly bool _isNullable;
        private readonly bool _isReadonly;
        private readonly bool _isKey;
        private readonly bool _isAutoIncrement;
        private readonly string _description;
        private readonly string _reference;
        /// <summary>
        /// Always a map created in the constructor rather than the caller's map object, with every
        /// key stored upper-cased.
        /// </summary>
        private readonly ExtraInfoMap _extraInfo;

        // simple
        public ColumnInfo(string columnName, string columnAlias) :
            this(-1, "", "", "", "", "", columnName, columnAlias, DATA_TYPE_VARCHAR, 2000, 0, 0, GetDataTypeName(DATA_TYPE_VARCHAR), false, false, false, true, true, false, false, null, null, null) { }

        // simple with data type
        public ColumnInfo(string columnName, int dataType, int columnSize) :
            this(-1, "", "", "", "", "", columnName, null, dataType, columnSize, 0, 0, GetDataTypeName(dataType), false, false, false, true, true, false, false, null, null, null) { }
        /// <summary>
        /// Passes 23 arguments, so it resolves to the overload without a binary format, which
        /// supplies 0. Ordinal becomes -1; id, catalog and schema are empty; precision and scale
        /// are 0. Nullable and read-only are true and the other flags false. The type name comes
        /// from GetDataTypeName, so DATA_TYPE_DECIMAL gives "decimal".
        /// </summary>
        public ColumnInfo(string columnName, string columnAlias, int dataType, int columnSize) :
            this(-1, "", "", "", "", "", columnName, columnAlias, dataType, columnSize, 0, 0, GetDataTypeName(dataType), false, false, false, true, true, false, false, null, null, null) { }
        /// <summary>
        /// Same defaults as the four-argument form, but the table is set as well; a null tableAlias
        /// later falls back to tableName.
        /// </summary>
        public ColumnInfo(string tableName, string tableAlias, string columnName, string columnAlias, int dataType, int columnSize) :
            this(-1, "", "", "", tableName, tableAlias, columnName, columnAlias, dataType, columnSize, 0, 0, GetDataTypeName(dataType), false, false, false, true, true, false, false, null, null, null) { }

        // clone with ordinal
        public ColumnInfo(int ordinal, ColumnInfo info) :
            this(ordinal, info._id, info._catalogName, info._schemaName, info._tableName, info._tableAlias, info._columnName, info._columnAlias, info._dataType, info._binaryDataType, info._columnSize, info._precision, info._scale, info._dataTypeName, info._isDbGenerated, info._isOwnedByDB, info._isHidden, info._isNullable, info._isReadonly, info._isKey, info._isAutoIncrement, info._description, info._reference, info._extraInfo) { }
        /// <summary>
        /// Keeps every field of info except ordinal, id, table name and table alias. Passing info's
        /// binary format selects the full constructor directly, so the stored format is kept rather
        /// than reset to 0.
        /// </summary>
        public ColumnInfo(int ordinal, string id, string tableName, string tableAlias, ColumnInfo info) :
            this(ordinal, id, info._catalogName, info._schemaName, tableName, tableAlias, info._columnName, info._columnAlias, info._dataType, info._binaryDataType, info._columnSize, info._precision, info._scale, info._dataTypeName, info._isDbGenerated, info._isOwnedByDB, info._isHidden, info._isNullable, info._isReadonly, info._isKey, info._isAutoIncrement, info._description, info._reference, info._extraInfo) { }
        /// <summary>
        /// Keeps info's id and type details but replaces the ordinal, the table and column names
        /// and their aliases; null aliases again fall back to the given names.
        /// </summary>
        public ColumnInfo(int ordinal, string tableName, string tableAlias, string columnName, string columnAlias, ColumnInfo info) :
            this(ordinal, info._id, info._catalogName, info._schemaName, tableName, tableAlias, columnName, columnAlias, info._dataType, info._binaryDataType, info._columnSize, info._precision, info._scale, info._dataTypeName, info._isDbGenerated, info._isOwnedByDB, info._isHidden, info._isNullable, info._isReadonly, info._isKey, info._isAutoIncrement, info._description, info._reference, info._extraInfo) { }

        // clone to alias names
        public ColumnInfo(int ordinal, string id, string catalogName, string schemaName, string tableAlias, string columnName, int dataType, int columnSize, int precision, int scale, string dataTypeName, bool isDbGenerated, bool isOwnedByDB, bool isHidden, bool isNullable, bool isReadonly, bool isKey, bool isAutoIncrement, string description, string reference, ExtraInfoMap extraInfo) :
            this(ordinal, id, catalogName, schemaName, tableAlias, tableAlias, columnName, columnName, dataType, columnSize, precision, scale, dataTypeName, isDbGenerated, isOwnedByDB, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, extraInfo) { }

        // rejoin
        public ColumnInfo(ColumnInfo info, ExtraInfoMap extraInfo) :
            this(info._ordinal, info._id, info._catalogName, info._schemaName, info._tableName, info._tableAlias, info._columnName, info._columnAlias, info._dataType, info._binaryDataType, info._columnSize, info._precision, info._scale, info._dataTypeName, info._isDbGenerated, info._isOwnedByDB, info._isHidden, info._isNullable, info._isReadonly, info._isKey, info._isAutoIncrement, info._description, info._reference, extraInfo) { }

        // complete
        public ColumnInfo(int ordinal, string id, string catalogName, string schemaName, string tableName, string tableAlias, string columnName, string columnAlias, int dataType, int columnSize, int precision, int scale, string dataTypeName, bool isDbGenerated, bool isOwnedByDB, bool isHidden, bool isNullable, bool isReadonly, bool isKey, bool isAutoIncrement, string description, string reference, ExtraInfoMap extraInfo)
            : this(ordinal, id, catalogName, schemaName, tableName, tableAlias, columnName, columnAlias, dataType, 0, columnSize, precision, scale, dataTypeName, isDbGenerated, isOwnedByDB, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, extraInfo) { }

        // complete with an internal binaryDataType
        public ColumnInfo(int ordinal, string id, string catalogName, string schemaName, string tableName, string tableAlias, string columnName, string columnAlias, int dataType, int binaryDataType, int columnSize, int precision, int scale, string dataTypeName, bool isDbGenerated, bool isOwnedByDB, bool isHidden, bool isNullable, bool isReadonly, bool isKey, bool isAutoIncrement, string description, string reference, ExtraInfoMap extraInfo)
        {
            // The only constructor that assigns fields; every other constructor ends up here.
            _ordinal = ordinal;
            _id = id;
            _catalogName = catalogName;
            _schemaName = schemaName;
            _tableName = tableName;
            // Only null triggers the fallback, so an empty alias stays empty. For example, new
            // ColumnInfo("price", DATA_TYPE_DECIMAL, 10) passes a null alias, and GetColumnAlias
            // then returns "price".
            _tableAlias = (tableAlias == null) ? tableName : tableAlias;
            _columnName = columnName;
            _columnAlias = (columnAlias == null) ? columnName : columnAlias;
            _dataType = dataType;
            // A binary column with format 0 stores DATA_TYPE_BINARY in the format field; any other
            // pair is stored as given, so a DATA_TYPE_VARCHAR column from the short constructors
            // keeps 0.
            if (_dataType == DATA_TYPE_BINARY && binaryDataType == BINARY_DATA_FORMAT_UNKNOW) {
                _binaryDataType = DATA_TYPE_BINARY;
            } else {
                _binaryDataType = binaryDataType;
            }
            _columnSize = columnSize;
            _precision = precision;
            _scale = scale;
            _dataTypeName = dataTypeName;
            _isDbGenerated = isDbGenerated;
            _isOwnedByDB = isOwnedByDB;
            _isHidden = isHidden;
            _isNullable = isNullable;
            _isReadonly = isReadonly;
            _isKey = isKey;
            _isAutoIncrement = isAutoIncrement;
            _description = description;
            _reference = reference; 

            // A new map is filled entry by entry with keys upper-cased by ToUpper, which follows
            // the current culture. For example, "Label" is stored as "LABEL", which is the form
            // GetExtraInfo(string) looks up. A null extraInfo leaves the map empty.
            _extraInfo = new ExtraInfoMap();
            if (extraInfo != null)
            {
				ListEnumerator name=extraInfo.GetKeyList(); 
                while (name.HasMore())
                {
                    string key = (string)name.NextItem();
                    _extraInfo.Add(key.ToUpper(), extraInfo.Get(key));
                }
            }

        }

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
            return _tableAlias;
        }

        public string GetColumnName()
        {
            return _columnName;
        }
        
        public string GetColumnAlias()
        {
            return _columnAlias;
        }

        public int GetDataType()
        {
            return _dataType;
        }

        public int GetBinaryDataType()
        {
            return _binaryDataType;
        }

        public int GetColumnSize()
        {
            return _columnSize;
        }

        public int GetPrecision()
        {
            return _precision;
        }

        public int GetScale()
        {
            return _scale;
        }

        /// <summary>
        /// From the short constructors this holds the GetDataTypeName result, which is empty for
        /// codes without a name such as DATA_TYPE_UUID.
        /// </summary>
        public string GetDataTypeName()
        {
            return _dataTypeName;
        }

        public bool GetIsDbGenerated()
        {
            return _isDbGenerated;
        }

        public bool GetIsOwnedByDB()
        {
            return _isOwnedByDB;
        }

        public bool GetIsHidden()
        {
            return _isHidden;
        }

        public bool GetIsNullable()
        {
            return _isNullable;
        }

        public bool GetIsReadonly()
        {
            return _isReadonly;
        }

        public bool GetIsKey()
        {
            return _isKey;
        }

        public bool GetIsAutoIncrement()
        {
            return _isAutoIncrement;
        }

        public string GetDescription()
        {
            return _description;
        }

        public string GetReference()
        {
            return _reference;
        }

        /// <summary>
        /// Builds and returns a new map filled from the stored one, so adding to or removing from
        /// the result leaves this column unchanged.
        /// </summary>
        public ExtraInfoMap GetExtraInfo()
        {
            ExtraInfoMap result = new ExtraInfoMap();

			ListEnumerator name=_extraInfo.GetKeyList();
            while (name.HasMore())
            {
                string key = ((string)name.NextItem());
				result.Add(key.ToUpper(), _extraInfo.Get(key));
			}
            return result;
        }
        /// <summary>
        /// A null name returns null. Otherwise the name is upper-cased, so "label" and "LABEL" find
        /// the same entry, and an unknown name returns null.
        /// </summary>
        public string GetExtraInfo(string infoName)
        {
            string result = null;
            if (_extraInfo != null && infoName != null) 
            {
                infoName = infoName.ToUpper();
                if (_extraInfo.ContainsKey(infoName)) 
                {
                    result = (string) _extraInfo.Get(infoName);
                }
            }
            return result;
        }

        /// <summary>
        /// The names come from the stored map's key list and are therefore already upper-case.
        /// </summary>
        public string[] ListExtraInfoNames()
        {
            ExpressionList<string> list = new ExpressionList<string>();
            if (_extraInfo != null)
            {
				ListEnumerator name=_extraInfo.GetKeyList();
                while (name.HasMore())
                {
                    list.Add(((string)name.NextItem()));
                }
            }
            return (string[])list.ToTypedArray(typeof(string));
        }

        /// <summary>
        /// Passes every field, including the binary format, so the full constructor runs again: the
        /// aliases are already resolved, and the extra values are copied into a new map that
        /// belongs to the clone.
        /// </summary>
        public ColumnInfo Clone()
        {
            ColumnInfo c = new ColumnInfo(
                _ordinal,
                _id,
                _catalogName,
                _schemaName,
                _tableName,
                _tableAlias,
                _columnName,
                _columnAlias,
                _dataType,
                _binaryDataType,
                _columnSize,
                _precision,
                _scale,
                _dataTypeName,
                _isDbGenerated,
                _isOwnedByDB,
                _isHidden,
                _isNullable,
                _isReadonly,
                _isKey,
                _isAutoIncrement,
                _description,
                _reference,
                _extraInfo);
            return c;
        }

        /// <summary>
        /// Maps a type code to the name used by the short constructors; for example,
        /// DATA_TYPE_TIMESTAMP (6) gives "datetime" and DATA_TYPE_VARCHAR (16) gives "string".
        /// </summary>
        private static string GetDataTypeName(int dataType) 
        {
            switch(dataType) {
                case DATA_TYPE_BINARY:
                    // DATA_TYPE_BINARY == DATA_TYPE_BLOB
                    return "binary";
                case DATA_TYPE_BOOLEAN:
                    return "boolean";
                case DATA_TYPE_DATE:
                    return "date";
                case DATA_TYPE_TIMESTAMP:
                    return "datetime";
                case DATA_TYPE_DECIMAL:
                    return "decimal";
                case DATA_TYPE_DOUBLE:
                    return "double";
                case DATA_TYPE_TINYINT:
                    return "tinyint";
                case DATA_TYPE_SMALLINT:
                    return "smallint";
                case DATA_TYPE_INTEGER:
                    return "integer";
                case DATA_TYPE_BIGINT:
                    return "bigint";
                case DATA_TYPE_FLOAT:
                    return "float";
                case DATA_TYPE_VARCHAR:
                    return "string";
                case DATA_TYPE_TIME:
                    return "time";
                case DATA_TYPE_OBJECT:
                    return "object";
            }
            // Codes with no case, such as DATA_TYPE_UUID, DATA_TYPE_NOT_SPECIFIED or
            // NET_DATA_TYPE_SYSTEM_TYPE, end here with an empty name.
            return "";
        }
    }
}
