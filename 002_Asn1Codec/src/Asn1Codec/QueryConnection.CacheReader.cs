using System.Data;

namespace Asn1Codec
{
    /// <summary>
    /// The reader and naming members of the cache database connection that the cache classes
    /// call (006's DbSession has them as ReadRow, GetColumnValue, QuoteName, GetColumnTypeName,
    /// GetNativeType, GetTableNames, AddParameter).
    /// </summary>
    public partial class QueryConnection
    {
        /// <summary>The cache database is the embedded one, whose names have a length limit (006's twin is DbSession.IsJavaDbProvider).</summary>
        public bool IsEmbeddedDialect()
        {
            return GetDialect() is OracleSqlDialect;
        }

        public bool ReadRow()
        {
            EnsureReader();
            return reader.Read();
        }

        public object GetValue(int index)
        {
            EnsureReader();
            return reader.GetValue(index);
        }

        public int GetFieldCount()
        {
            EnsureReader();
            return reader.FieldCount;
        }

        /// <summary>
        /// The name of the reader's column at index.
        /// </summary>
        public string GetString(int index)
        {
            EnsureReader();
            return reader.GetName(index);
        }

        public void ResetReader()
        {
            CloseReader();
        }

        public string MR(string name)
        {
            return QuoteIdentifier2(name);
        }

        public string FormatValue(string typeName, int length)
        {
            return FormatValueOf(false, typeName, length);
        }

        public string a(bool keepLength, int valueType, int length, int precision, int scale)
        {
            return GetTypeSpecifier(keepLength, valueType, length, precision, scale);
        }

        public string[] GetTableNames(string schema)
        {
            return CacheDatabaseHelper.ReadTableNames(connection, schema);
        }

        public void AddParameter(DbType type, object value)
        {
            parameters.Add(new QueryParameter2(type, value));
        }
    }
}
