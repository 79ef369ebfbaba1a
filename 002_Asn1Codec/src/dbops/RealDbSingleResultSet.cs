namespace dbops
{
    using System;
    using System.Data;
    using EvdeFen.Sql;
    using Asn1Codec;

    /// <summary>
    /// One set of rows read forward from an open data reader. The column metadata is built from
    /// the reader's schema on first use; without a data access the columns report the object type.
    /// </summary>
    public class RealDbSingleResultSet : IResultSet
    {
        protected internal IDataReader _reader;
        protected internal SqlStatement _statement;
        protected internal RealDbDataAccess _dataAccess;
        private int _rowsAffected;
        private int _currentRow = -1;
        private bool _isMetaDataReliable = true;
        private ColumnInfo[] _metadata = null;

        public RealDbSingleResultSet(IDataReader reader, int rowsAffected, RealDbDataAccess dataAccess)
            : this(reader, null, rowsAffected, dataAccess)
        {
        }

        public RealDbSingleResultSet(IDataReader reader, SqlStatement statement, int rowsAffected, RealDbDataAccess dataAccess)
        {
            this._reader = reader;
            this._statement = statement;
            this._rowsAffected = rowsAffected;
            this._dataAccess = dataAccess;
        }

        /// <summary>
        /// When the reader's schema is not reliable, only the names and field types the reader
        /// reports for each column are used.
        /// </summary>
        public void SetMetaDataIsReliable(bool reliability)
        {
            this._isMetaDataReliable = reliability;
            this._metadata = null;
        }

        public virtual bool Next()
        {
            if (this._reader.IsClosed || !this._reader.Read())
            {
                return false;
            }
            this._currentRow++;
            return true;
        }

        /// <summary>
        /// The reader moves forward only, so there is no going back.
        /// </summary>
        public bool Previous()
        {
            return false;
        }

        /// <summary>
        /// Reads forward up to the 0-based row; false when the rows end first or the row was
        /// already passed.
        /// </summary>
        public bool Absolute(int row)
        {
            while (this._currentRow < row)
            {
                if (!Next())
                {
                    return false;
                }
            }
            return this._currentRow == row;
        }

        public virtual void Close()
        {
            if (!this._reader.IsClosed)
            {
                this._reader.Close();
            }
        }

        public ColumnInfo[] GetMetadata()
        {
            if (this._metadata == null)
            {
                this._metadata = BuildMetadata();
            }
            return this._metadata;
        }

        public int GetColumnCount()
        {
            return this._reader.FieldCount;
        }

        /// <summary>
        /// Columns count from 0; a database NULL is returned as null.
        /// </summary>
        public object GetValue(int column)
        {
            object value = this._reader.GetValue(column);
            return value is DBNull ? null : value;
        }

        public object GetValue(int column, int field)
        {
            if (this._reader.IsDBNull(column))
            {
                return null;
            }
            return this._dataAccess != null ? this._dataAccess.GetValueWithType(this._reader, column, field) : this._reader.GetValue(column);
        }

        /// <summary>
        /// The count given at construction, or the reader's own count when that is -1.
        /// </summary>
        public int GetRowsAffected()
        {
            return this._rowsAffected != -1 ? this._rowsAffected : this._reader.RecordsAffected;
        }

        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
        }

        private ColumnInfo[] BuildMetadata()
        {
            int count = this._reader.FieldCount;
            ColumnInfo[] columns = new ColumnInfo[count];
            DataTable schema = null;
            if (this._isMetaDataReliable)
            {
                try
                {
                    schema = this._reader.GetSchemaTable();
                }
                catch (Exception)
                {
                    // Providers without a schema table are described from the reader alone.
                    schema = null;
                }
            }
            for (int i = 0; i < count; i++)
            {
                string columnName = this._reader.GetName(i);
                Type fieldType = this._reader.GetFieldType(i);
                int dataType = this._dataAccess != null && fieldType != null ? this._dataAccess.GetTypeCode(fieldType) : ColumnInfo.DATA_TYPE_OBJECT;
                string catalogName = null;
                string schemaName = null;
                string tableName = null;
                string baseColumnName = columnName;
                int columnSize = -1;
                int precision = -1;
                int scale = -1;
                bool isNullable = true;
                bool isReadonly = false;
                bool isKey = false;
                bool isAutoIncrement = false;
                DataRow row = schema != null && i < schema.Rows.Count ? schema.Rows[i] : null;
                if (row != null)
                {
                    catalogName = GetString(row, "BaseCatalogName");
                    schemaName = GetString(row, "BaseSchemaName");
                    tableName = GetString(row, "BaseTableName");
                    baseColumnName = GetString(row, "BaseColumnName") ?? columnName;
                    columnSize = GetInt(row, "ColumnSize", -1);
                    precision = GetInt(row, "NumericPrecision", -1);
                    scale = GetInt(row, "NumericScale", -1);
                    isNullable = GetBool(row, "AllowDBNull", true);
                    isReadonly = GetBool(row, "IsReadOnly", false);
                    isKey = GetBool(row, "IsKey", false);
                    isAutoIncrement = GetBool(row, "IsAutoIncrement", false);
                }
                string typeName = this._dataAccess != null ? RealDbDataAccess.GetDataTypeName(dataType) : this._reader.GetDataTypeName(i);
                columns[i] = new ColumnInfo(i, columnName, catalogName, schemaName, tableName, null, baseColumnName, columnName, dataType, columnSize, precision, scale, typeName,
                    false, true, false, isNullable, isReadonly, isKey, isAutoIncrement, null, null, null);
            }
            return columns;
        }

        /// <summary>
        /// The reader's columns by the lower-case name of the table each comes from (the table
        /// named where the provider's schema gives none), as the cache access expands a query's
        /// asterisk and resolves its columns against them.
        /// </summary>
        public static Asn1Codec.TypedHashtable<string, Asn1Codec.ColumnInfoCollection> GetSchemas(IDataReader reader, SqlStatement statement, string tableName)
        {
            Asn1Codec.TypedHashtable<string, Asn1Codec.ColumnInfoCollection> schemas = new Asn1Codec.TypedHashtable<string, Asn1Codec.ColumnInfoCollection>();
            foreach (ColumnInfo column in new RealDbSingleResultSet(reader, statement, -1, null).GetMetadata())
            {
                string table = column.GetTableName() ?? tableName;
                if (table == null)
                {
                    continue;
                }
                string key = table.ToLowerInvariant();
                if (!schemas.ContainsKey(key))
                {
                    schemas.Put(key, new Asn1Codec.ColumnInfoCollection());
                }
                schemas.Get2(key).Add2(column);
            }
            return schemas;
        }

        private static string GetString(DataRow row, string name)
        {
            if (!row.Table.Columns.Contains(name) || row[name] is DBNull)
            {
                return null;
            }
            string value = Convert.ToString(row[name]);
            return value.Length > 0 ? value : null;
        }

        private static int GetInt(DataRow row, string name, int defaultValue)
        {
            if (!row.Table.Columns.Contains(name) || row[name] is DBNull)
            {
                return defaultValue;
            }
            return Convert.ToInt32(row[name]);
        }

        private static bool GetBool(DataRow row, string name, bool defaultValue)
        {
            if (!row.Table.Columns.Contains(name) || row[name] is DBNull)
            {
                return defaultValue;
            }
            return Convert.ToBoolean(row[name]);
        }
    }
}
