/*
 * Builds an in-memory column schema from an IDataReader. The constructor calls readSchema, which
 * reads the reader's schema table, one row per result column. Optional attributes use a default
 * when their schema column is absent or the value is null or DBNull. The .NET DataType is mapped
 * to a DbType and a native type name, and for EjO readers the provider's own type name can
 * override both. The resulting ColumnDescription list is wrapped in an npw, stored in dep and
 * returned by y. Any failure while reading is rethrown as a ua with the "CacheSchemaMgr" key.
 */
namespace kwo170n
{
    /// <summary>
    /// Processes the schema for the cache.
    /// </summary>
    internal sealed class nHO : nHB
    {
        private const int
                        Tables = 0,
                        Columns = 1,
                        Indexes = 2;

        // Build the schema cache.
        public nHO(nvL c, System.Data.IDataReader r, string tableName)
            : base(c, tableName, null, null)
        {
            // Y is assigned before reading starts, so it keeps the reader even when readSchema
            // throws.
            Y = r;
            object schemaValue = null;
            try
            {
                schemaValue = readSchema(r);
            }
            catch (System.Exception e)
            {
                throw new ua("CacheSchemaMgr", vk.L(e));
            }
            // The cast cannot fail because readSchema always returns an ng<ColumnDescription>; an empty result
            // set schema yields an empty list.
            dep = new npw(((ng<ColumnDescription>)schemaValue).p(typeof(ColumnDescription)));
        }

        public override void kt(ERE e)
        {
        }

        /// <summary>
        /// Converts from an arbitrary object to an int (if possible) using the specified default value if
        /// the object is null or DBNull.
        /// </summary>
        private int numberToInt(object number, int nullDefault)
        {
            // Both null and DBNull.Value give nullDefault; any other value is passed to FHH.W for
            // conversion.
            int i = (number != null && number != System.DBNull.Value) ? (FHH.W<object>(number, 368, 'Ġ')) : (nullDefault);
            return i;
        }

        /// <summary>
        /// Converts from Boolean or Boolean-like object to a Boolean value (if possible) using the
        /// specified default value if the object is null or DBNull.
        /// </summary>
        private bool toBoolean(object value, bool nullDefault)
        {
            // Null and DBNull.Value give nullDefault; any other value is converted by nXa.K.
            bool b = (value != null && value != System.DBNull.Value) ? (nXa.K<object>(value, '\u001B', 'k')) : (nullDefault);
            return b;
        }

        // Produce the in-memory schema.
        /// <exception cref="System.Exception"></exception>
        private ng<ColumnDescription> readSchema(System.Data.IDataReader schemaReader)
        {
            // A provider may omit optional schema columns, so each optional attribute below is
            // first checked with Columns.IndexOf before its row value is read.
            System.Data.DataTable schemaTable = schemaReader.GetSchemaTable();
            //
            // Transform to schema.
            //

            var schemaList = new ng<ColumnDescription>();

            //
            // Process the columns.
            //
            for (int k = 0; k < schemaTable.Rows.Count; ++k)
            {
                System.Data.DataRow row = schemaTable.Rows[k];
                System.Type columnType = (System.Type)row["DataType"];
                bool isKey, isNullable, isReadOnly, isAutoInc;
                isKey = (schemaTable.Columns.IndexOf("IsKey") > -1) ? (toBoolean(row["IsKey"], false)) : (false);
                // The nullability default follows the key flag: if IsNullable is missing or null,
                // a key column counts as non-nullable and any other column as nullable. For
                // example, IsKey true with no IsNullable column gives isNullable false.
                isNullable = (schemaTable.Columns.IndexOf("IsNullable") > -1) ? (toBoolean(row["IsNullable"], !isKey)) : (!isKey);
                isReadOnly = (schemaTable.Columns.IndexOf("IsReadOnly") > -1) ? (toBoolean(row["IsReadOnly"], false)) : (false);
                isAutoInc = (schemaTable.Columns.IndexOf("IsAutoIncrement") > -1) ? (toBoolean(row["IsAutoIncrement"], false)) : (false);

                int precision = schemaTable.Columns.IndexOf("NumericPrecision") > -1 ? numberToInt(row["NumericPrecision"], 0) : 0;
                int scale = schemaTable.Columns.IndexOf("NumericScale") > -1 ? numberToInt(row["NumericScale"], 0) : 0;
                int size = schemaTable.Columns.IndexOf("ColumnSize") > -1 ? numberToInt(row["ColumnSize"], 0) : 0;
                // Ordinal falls back to the row index k, so the third schema row gets ordinal 2
                // when the Ordinal column is missing or null.
                int ordinal = schemaTable.Columns.IndexOf("Ordinal") > -1 ? numberToInt(row["Ordinal"], k) : k;

                // dbType comes from the DataType through nLj.v, and nativeTypes from that DbType
                // through nLj.g; the EjO branch below may replace both.
                int dbType = (int)nLj.v(columnType);
                string nativeTypes = nLj.g((System.Data.DbType)dbType);
                string catalogName;
                // Reading a column that does not exist through the DataRow indexer throws, so a
                // missing BaseCatalogName becomes an empty string; BaseSchemaName is read without
                // such a guard.
                try
                {
                    catalogName = row["BaseCatalogName"] as string;
                }
                catch
                {
                    catalogName = "";
                }

                string schemaName = row["BaseSchemaName"] as string;

                // TableName is tried first, and BaseTableName is used when TableName is missing,
                // throws or yields null.
                string tableName = null;
                try
                {
                    tableName = tableName == null ? row["TableName"] as string : tableName;
                }
                catch
                {
                }
                try
                {
                    tableName = tableName == null ? row["BaseTableName"] as string : tableName;
                }
                catch
                {
                }
                string columnName = row["ColumnName"] as string;

                // For EjO readers, the provider type name of column k is compared with Fb against
                // tinyint, integer, bigint, double and decimal. A match replaces both the native
                // name and the DbType; any other name keeps the mapping derived from DataType.
                if (schemaReader is EjO)
                {
                    var pdbi = (EjO)schemaReader;
                    string dbTypeName = nXE.t<System.Data.Common.DbDataReader>(pdbi, k, 27, '8') as string;
                    if (StringTools.Fb("tinyint", dbTypeName))
                    {
                        nativeTypes = dbTypeName;
                        dbType = (int)System.Data.DbType.Byte;
                    }
                    else if (StringTools.Fb("integer", dbTypeName))
                    {
                        nativeTypes = dbTypeName;
                        dbType = (int)System.Data.DbType.Int32;
                    }
                    else if (StringTools.Fb("bigint", dbTypeName))
                    {
                        nativeTypes = dbTypeName;
                        dbType = (int)System.Data.DbType.Int64;
                    }
                    else if (StringTools.Fb("double", dbTypeName))
                    {
                        nativeTypes = dbTypeName;
                        dbType = (int)System.Data.DbType.Double;
                    }
                    else if (StringTools.Fb("decimal", dbTypeName))
                    {
                        nativeTypes = dbTypeName;
                        dbType = (int)System.Data.DbType.Decimal;
                    }
                }

                // The second argument is built from "[{0}][{1}]", so table Orders and column Id
                // give [Orders][Id]. Table and column names are each passed twice, and the three
                // flags before isNullable are always false.
                schemaList.Add
                (
                        new ColumnDescription
                        (
                                ordinal,
                                StringTools.RO("[{0}][{1}]", new string[] { tableName, columnName }),
                                catalogName,
                                schemaName,
                                tableName,
                                tableName,
                                columnName,
                                columnName,
                                dbType,
                                size,
                                precision,
                                scale,
                                nativeTypes,
                                false,
                                false,
                                false,
                                isNullable,
                                isReadOnly,
                                isKey,
                                isAutoInc,
                                null,
                                null,
                                null
                        )
                );
            } // for

            //
            // Return the schema
            //

            return schemaList;
        } // readSchema

        /// <summary>
        /// dep is returned through an as-cast, so the result is null if dep holds anything other
        /// than an npw.
        /// </summary>
        public npw y()
        {
            object o = dep;
            return o as npw;
        }

        internal sealed class acc
        {

        }
    } // nHO
}
