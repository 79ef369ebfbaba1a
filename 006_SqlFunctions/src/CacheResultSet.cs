/*
 * Wraps an executed DbCommand so its one or more results can be read in turn. The constructor runs
 * the command at once, and each result that has columns is exposed through a DataReaderResultSet
 * built over the shared reader. Navigation and metadata calls delegate to the current
 * DataReaderResultSet and rewrap its failures as NamedException; when no result with columns is
 * current they return false, null or 0 instead. NextResult moves the shared reader on and replaces
 * the current wrapper. Close releases the wrapper, then the reader, then the source connection, so
 * that connection lives as long as this object.
 */
using System;

using System.Data.Common;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class CacheResultSet : IResultSet, IMultipleResultSet
	{

		private DataAccessBase3 srcConnection;
		private DbDataReader dataReader = null;
		private DataReaderResultSet recordSet = null;
		private int rowsAffected = -1;
        /// <summary>
        /// Passed to every DataReaderResultSet this class creates, in the constructor and in
        /// NextResult; nothing here changes it, so it stays true.
        /// </summary>
        private bool convertValues = true;
		protected internal DbCommand command = null;


		/// <summary>
		/// Executes the command immediately. A first result with no columns (FieldCount of 0) is
		/// treated as a row count: RecordsAffected is kept, no record set is built, Next returns
		/// false and GetRowsAffected reports that count. The reader is stored in either case so
		/// that Close and NextResult can use it.
		/// </summary>
		public CacheResultSet(DbCommand cmd, DataAccessBase3 srcConnection)
		{
			this.command = cmd;
			this.srcConnection = srcConnection;

			bool hasResults = true;
			int rowsAffected = -1;

			System.Data.Common.DbDataReader rs = null;

			rs = command.ExecuteReader();

			if (rs.FieldCount <= 0)
			{
				hasResults = false;
				rowsAffected = rs.RecordsAffected;
			}

			this.dataReader = rs;

			if (hasResults)
			{
				this.recordSet = new DataReaderResultSet(rs, -1, srcConnection);
                this.recordSet.SetConvertValues(this.convertValues);
			}
			else
			{
				this.rowsAffected = rowsAffected;
			}
		}

        public bool Previous()
		{
            bool val;
            // Errors from the underlying set are rethrown named RealMultipleResultSet with an
            // ErrorFormatter message; Next, Absolute and GetMetadata wrap them the same way.
            try
            {
                bool previous = recordSet != null;
                if (previous)
                {
                    val = recordSet.Previous();
                }
                else
                {
                    val = false;
                }
            }
            catch (Exception t)
            {
                throw new NamedException("RealMultipleResultSet", ErrorFormatter.Format(t));
            }
			return val;
		}

        public bool Next()
		{
            bool val;
            try
            {
                bool next = recordSet != null;
                if (next)
                {
                    val = recordSet.Next();
                }
                else
                {
                    val = false;
                }
            }
            catch (Exception t)
            {
                throw new NamedException("RealMultipleResultSet", ErrorFormatter.Format(t));
            }
			return val;
		}

        public bool Absolute(int row)
		{
            bool val;
            try
            {
                bool absolute = recordSet != null;
                if (absolute)
                {
                    val = recordSet.Absolute(row);
                }
                else
                {
                    val = false;
                }
            }
            catch (Exception t)
            {
                throw new NamedException("RealMultipleResultSet", ErrorFormatter.Format(t));
            }
			return val;
		}

        public void Close()
		{
			bool close = this.recordSet != null;
			if (close)
			{
				this.recordSet.Close();
			}

			// The reader is closed even when no record set exists, and only then is the source
			// connection disconnected. Only the disconnect failure is wrapped, so an error closing
			// the record set or reader propagates as is and the disconnect is not reached.
			this.dataReader.Close();

			try
			{
				this.srcConnection.Disconnect();
			}
			catch (Exception e)
			{
				throw new NamedException("CacheResultSet", ErrorFormatter.Format(e));
			}
		}

        public ColumnInfo[] GetMetadata()
		{
            ColumnInfo[] val;
            try
            {
                bool getMetadata = recordSet != null;
                if (getMetadata)
                {
                    val = recordSet.GetMetadata();
                }
                else
                {
                    val = null;
                }
            }
            catch (Exception t)
            {
                throw new NamedException("RealMultipleResultSet", ErrorFormatter.Format(t));
            }
			return val;
		}

        public Object GetValue(int cellID)
		{
            // Unlike the navigation methods there is no recordSet check here, so a result with
            // columns must be current before a cell is read.
            Object val = recordSet.GetValue(cellID);

			return val;
		}

        public Object GetValue(int cellID, int maxCharacters)
		{
            Object val = recordSet.GetValue(cellID, maxCharacters);
			return val;
		}

        public int GetColumnCount()
		{
            int val;
			bool getColumnCount = recordSet != null;
			if (getColumnCount)
			{
				val = recordSet.GetColumnCount();
			}
			else
			{
				val = 0;
			}

			return val;
		}

        public int GetRowsAffected()
		{
            int val;
			bool getRowsAffected = this.recordSet != null;
			if (getRowsAffected)
			{
				val = recordSet.GetRowsAffected();
			}
			else
			{
				// Without a current record set this is the count saved by the constructor. It
				// stays -1 when the first result had columns, and NextResult does not update it.
				val = this.rowsAffected;
			}

			return val;
		}

        public void AddNextPageWatcher(INextPageWatcher nextPageWatcher)
		{
		}

        public bool NextResult()
        {
            if (this.dataReader != null && this.dataReader.NextResult())
            {
                // Each further result with columns gets a fresh wrapper over the same reader with
                // the same conversion setting. When the reader has no more results, recordSet
                // becomes null, and from then on navigation returns false.
                this.recordSet = new DataReaderResultSet(this.dataReader, -1, srcConnection);
                this.recordSet.SetConvertValues(this.convertValues);
            }
            else
            {
                this.recordSet = null;
            }

            bool hasResult = this.recordSet != null;
            return hasResult;
        }
	}
}
