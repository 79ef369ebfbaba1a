/*
 * Buffers a query result in a DataTable so rows can be read by column name after the source reader
 * is closed. A cursor starts before the first row and Next advances it. Getters read the current
 * row and convert the value through RealDbDataAccess helpers, returning a default when the column
 * cannot be found. Column names match exactly first and then case-insensitively.
 */
namespace dbops {
    using Asn1Codec;
    using System;
    using System.Data;
    using System.Data.Common;

    public class SafeResultSet {
        private DataTable resultSet = null;
        private TypedList<string> colNamesMap = null;
        private int currentRow = -1;

        /// <summary>
        /// Loads every row before closing and disposing the reader, so the reader is finished when
        /// the constructor returns.
        /// </summary>
        public SafeResultSet(DbDataReader reader) {
            this.resultSet = new DataTable();
            this.resultSet.Load((IDataReader) reader);
            this.LoadCols();
            reader.Close();
            reader.Dispose();
        }

        /// <summary>
        /// Wraps the given table as it is, without loading or closing anything.
        /// </summary>
        public SafeResultSet(DataTable rs) {
            this.resultSet = rs;
            this.LoadCols();
        }

        private void LoadCols() {
            this.colNamesMap = new TypedList<string>();
            foreach (DataColumn column in this.resultSet.Columns) {
                this.colNamesMap.Add(column.ColumnName);
            }
        }

        public bool Next() {
            // Calls past the end keep returning false. Getters need a preceding Next that returned
            // true, because row -1 or row Count is out of range.
            this.currentRow++;
            return this.currentRow < this.resultSet.Rows.Count;
        }

        /// <summary>
        /// Nothing to release: a reader, if one was given, was closed in the constructor.
        /// </summary>
        public void Close() {
        }

        public string GetString(string columnName) {
            return this.GetString(columnName, null);
        }

        public string GetString(string columnName, string defValue) {
            columnName = this.FindColumnName(columnName);
            if (StringUtil.IsNullOrEmpty(columnName)) {
                return defValue;
            }

            return RealDbDataAccess.Obj2Str(this.resultSet.Rows[this.currentRow][columnName], defValue);
        }

        public bool GetBool(string columnName) {
            return this.GetBool(columnName, false);
        }

        public bool GetBool(string columnName, bool defValue) {
            columnName = this.FindColumnName(columnName);
            if (StringUtil.IsNullOrEmpty(columnName)) {
                return defValue;
            }

            return RealDbDataAccess.Obj2Bool(this.resultSet.Rows[this.currentRow][columnName], defValue);
        }

        public int GetInt(string columnName) {
            return this.GetInt(columnName, -1);
        }

        public int GetInt(string columnName, int defValue) {
            columnName = this.FindColumnName(columnName);
            if (StringUtil.IsNullOrEmpty(columnName)) {
                return defValue;
            }

            return RealDbDataAccess.Obj2Int(this.resultSet.Rows[this.currentRow][columnName], defValue);
        }

        public object GetObject(string columnName) {
            columnName = this.FindColumnName(columnName);
            if (StringUtil.IsNullOrEmpty(columnName)) {
                return null;
            }

            // DBNull is mapped to null.
            if (this.resultSet.Rows[this.currentRow][columnName] == DBNull.Value) {
                return null;
            }

            return this.resultSet.Rows[this.currentRow][columnName];
        }

        /// <summary>
        /// Tries an exact match first, then a case-insensitive scan that returns the stored
        /// spelling; with Name and NAME both present, asking for name gets whichever comes first in
        /// column order. Null or empty input, or no match, gives null, which makes the getters
        /// return their default.
        /// </summary>
        private string FindColumnName(string colName) {
            if (this.colNamesMap == null || StringUtil.IsNullOrEmpty(colName)) {
                return null;
            }

            if (this.colNamesMap.Contains(colName)) {
                return colName;
            }

            for (int index = 0; index < this.colNamesMap.GetCount(); index++) {
                if (StringUtil.EqualsIgnoreCase(this.colNamesMap.Get(index), colName))
                    return this.colNamesMap.Get(index);
            }

            return null;
        }
    }
}
