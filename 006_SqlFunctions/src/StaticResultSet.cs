/*
 * A result set with no server behind it: an update count, metadata taken from the key entries of a
 * column collection, and at most one row whose value is resultValue.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class StaticResultSet : IResultSet
	{
		private int rowsAffected;
		private EvdeFen.Sql.ColumnInfo[] metadata;
		private string value;
		private int position;

		public StaticResultSet(int updateCount) : this(updateCount, null, null)
		{
		}

		public StaticResultSet(int updateCount, global::Asn1Codec.ColumnInfoCollection columns, string resultValue)
		{
			rowsAffected = updateCount;
			ExpressionList<EvdeFen.Sql.ColumnInfo> list = new ExpressionList<EvdeFen.Sql.ColumnInfo>();
			int i;
			if (columns != null) {
				i = 0;
				while (i < columns.Count()) {
					// Only positions where IsKeyAt is true contribute metadata.
					if (columns.IsKeyAt(i)) {
						list.Add(((global::Asn1Codec.LookupCollection<EvdeFen.Sql.ColumnInfo>)columns).GetAt(i));
					}
					i++;
				}
			}
			metadata = list.ToTypedArray(typeof(ColumnInfo));
			value = resultValue;
			this.position = -1;
		}

		public bool Previous()
		{
			return false;
		}

		/// <summary>
		/// position starts at -1, so the first call moves it to 0 and returns true, and every later
		/// call returns false. With a null value there is no row at all.
		/// </summary>
		public bool Next()
		{
			bool result;
			if (value != null) {
				int num;
				this.position = (num = this.position) + 1;
				result = (num < 0);
			} else {
				result = false;
			}
			return result;
		}

		public bool Absolute(int p)
		{
			return false;
		}

		public void Close()
		{
		}

		public EvdeFen.Sql.ColumnInfo[] GetMetadata()
		{
			return metadata;
		}

		/// <summary>
		/// Ignores index and, for any column, parses value with Utilities.ParseInt, passing 0.
		/// </summary>
		public object GetValue(int index)
		{
			object result;
			if (value != null) {
				result = Utilities.ParseInt(value, 0);
			} else {
				result = null;
			}
			return result;
		}

		public object GetValue(int index, int fieldType)
		{
			return GetValue(index);
		}

		public int GetColumnCount()
		{
			return metadata.Length;
		}

		public int GetRowsAffected()
		{
			return rowsAffected;
		}

		public void AddNextPageWatcher(INextPageWatcher nextPageWatcher)
		{
		}
	}
}
