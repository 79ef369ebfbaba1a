/*
 * Wraps a DbCommand that may yield several results, running it as soon as the object is built. The
 * current result is a RealDbSingleResultSet over the shared DbDataReader; navigation, metadata and
 * value calls are forwarded to it, and NextResult advances the reader and replaces it. When the
 * first result has no columns, no current result is made and the reader's records-affected count
 * is kept instead. Close releases the current result, the reader and then the data access
 * connection.
 */
namespace dbops
{
    using System;
    using System.Data;
    using System.Data.Common;

    using EvdeFen.Sql;
    using MelmeTro;
    using Asn1Codec;

	public class RealDbMultipleResultSet : IResultSet, IMultipleResultSet
	{
		protected internal DbCommand _statement;
		internal SpParameterInfo[] parameters;
        private RealDbDataAccess _dataAccess;

		private DbDataReader _reader = null;
		private RealDbSingleResultSet _currentResultSet = null;
		/// <summary>
		/// Stays -1 unless the first result had no columns; NextResult never updates it.
		/// </summary>
		private int _rowsAffected = -1;

		private bool _isMetaDataReliable = true;
		
		public RealDbMultipleResultSet(DbCommand statement, RealDbDataAccess dataAccess) {
			this._reader = null;
			this._currentResultSet = null;
			this._rowsAffected = -1;
			this._isMetaDataReliable = true;
			this._statement = null;
			this._statement = statement;
			this._dataAccess = dataAccess;

            bool bHasResultSet = true;
            int nRowsAffected = -1;

            // The command runs here; a reader with zero fields is treated as a statement without
            // rows, such as an update, and its RecordsAffected becomes the count.
            IDataRecord objRecord = (IDataRecord)this._statement.ExecuteReader();

            if (objRecord.FieldCount <= 0) {
                bHasResultSet = false;
                nRowsAffected = (objRecord as DbDataReader).RecordsAffected;
            }

            this._reader = objRecord as DbDataReader;
            if (bHasResultSet) {
                this._currentResultSet = new RealDbSingleResultSet((IDataReader)(objRecord as DbDataReader), -1, this._dataAccess);
                this._currentResultSet.SetMetaDataIsReliable(this._isMetaDataReliable);
            } else {
                this._rowsAffected = nRowsAffected;
            }
		}

		/// <summary>
		/// Needs a current result: with none, as after a column-less first result or after
		/// NextResult returns false, this throws NullReferenceException. The flag is also kept for
		/// results created later by NextResult.
		/// </summary>
		public void SetMetaDataIsReliable(bool reliability){
			this._isMetaDataReliable = reliability;
			this._currentResultSet.SetMetaDataIsReliable(this._isMetaDataReliable);
		}

        public bool Previous()
        {
            try {
                return this._currentResultSet != null ? this._currentResultSet.Previous() : false;
            } catch (Exception e) {
                throw new MIRORELException("RealMultipleResultSet", MimeCodecException.GetExceptionText(e));
            }
        }

        public bool Next() {
            try {
                return this._currentResultSet != null ? this._currentResultSet.Next() : false;
            } catch (Exception e) {
                throw new MIRORELException("RealMultipleResultSet", MimeCodecException.GetExceptionText(e));
            }
        }

        public bool Absolute(int row)
        {
            try {
                return this._currentResultSet != null ? this._currentResultSet.Absolute(row) : false;
            } catch (Exception e) {
                throw new MIRORELException("RealMultipleResultSet", MimeCodecException.GetExceptionText(e));
            }
        }

        /// <summary>
        /// Only a failing Disconnect is wrapped in MIRORELException; errors from closing the result
        /// or the reader propagate as thrown.
        /// </summary>
        public void Close() {
            if (this._currentResultSet != null) {
                this._currentResultSet.Close();
            }

            this._reader.Close();
            try {
                this._dataAccess.Disconnect();
            } catch (Exception e) {
                throw new MIRORELException("CacheResultSet", MimeCodecException.GetExceptionText(e));
            }
        }

        public ColumnInfo[] GetMetadata() {
            try {
                return this._currentResultSet != null ? this._currentResultSet.GetMetadata() : null;
            } catch (Exception e) {
                throw new MIRORELException("RealMultipleResultSet", MimeCodecException.GetExceptionText(e));
            }
        }

        public object GetValue(int colIndex) {
            // No null check here, so calling this without a current result throws
            // NullReferenceException.
            object value = this._currentResultSet.GetValue(colIndex);
            return value;
        }

        public object GetValue(int colIndex, int dataType) {
            object value = this._currentResultSet.GetValue(colIndex, dataType);
            return value;
        }

        public int GetColumnCount() {
            return this._currentResultSet != null ? this._currentResultSet.GetColumnCount() : 0;
        }

        /// <summary>
        /// After NextResult returns false this falls back to the stored count, which is -1 when the
        /// first result had columns.
        /// </summary>
        public int GetRowsAffected() {
            return this._currentResultSet != null ? this._currentResultSet.GetRowsAffected() : this._rowsAffected;
        }

        public void AddNextPageWatcher(INextPageWatcher watcher) {
        }

        /// <summary>
        /// Each new result gets a fresh wrapper over the same reader with the stored metadata flag;
        /// once the reader has no more results the current result is cleared and later Next calls
        /// return false.
        /// </summary>
        public bool NextResult() {
            if (this._reader != null && this._reader.NextResult()) {
                this._currentResultSet = new RealDbSingleResultSet((IDataReader)this._reader, -1, this._dataAccess);
                this._currentResultSet.SetMetaDataIsReliable(this._isMetaDataReliable);
            } else {
                this._currentResultSet = null;
            }

            return this._currentResultSet != null ? true : false;
        }
    }
}
