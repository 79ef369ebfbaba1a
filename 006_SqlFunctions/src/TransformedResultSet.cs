using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// Represents the transformed read-through result set built from a read-to-write transform
	/// implementation, the original result set, and original query.
	/// 
	/// @exclude
	/// </summary>
	internal sealed class TransformedResultSet : EvdeFen.Sql.IResultSet {
		private EvdeFen.Sql.SqlParser query;
		private ITransformListener transform;
		private EvdeFen.Sql.IResultSet source;
		private EvdeFen.Sql.ColumnInfo[] columns;
		private EvdeFen.Sql.TransformRow[] transformedRows;
		private EvdeFen.Sql.TransformEventArgs eventArgs;
		private object[] values;
		private int rowIndex;
		private EvdeFen.Sql.TransformRow currentRow;
		/// <summary>
		/// Create a new TransformedResultSet using the provided read-to-write transform implementation,
		/// the original query and the original result set.
		/// </summary>
		/// <param name="output"> the read-to-write transform implementation </param>
		/// <param name="originalQuery"> the original query </param>
		/// <param name="rs"> the original result set </param>
		public TransformedResultSet(ITransformListener output, EvdeFen.Sql.SqlParser originalQuery, EvdeFen.Sql.IResultSet rs) {
			this.query = originalQuery;
			this.transform = output;
			this.source = rs;
			eventArgs = new EvdeFen.Sql.TransformEventArgs(this.query, source.GetMetadata());
			values = new object[source.GetMetadata().Length];
		}

		public bool Previous() {
			return false;
		}

		public bool Next() {
			currentRow = null;
			if (transformedRows != null) {
				if ((rowIndex = rowIndex + 1) < transformedRows.Length) {
					currentRow = transformedRows[rowIndex];
					return true;
				} else {
					transformedRows = null;
					rowIndex = -1;
				}
			}
			
			while (source.Next()) {
				if (eventArgs.Row == null) {
					eventArgs.Row = new EvdeFen.Sql.TransformRow(ReadValues());
				} else {
					eventArgs.Row.Values = ReadValues();
				}
				transform.OnTransformed(eventArgs);
				if (eventArgs.TransformedRows == null) {
					currentRow = eventArgs.Row;
					return true;
				}

				if (eventArgs.TransformedRows.Length == 0) {
					continue;
				}
				
				transformedRows = eventArgs.TransformedRows;
				rowIndex = 0;
				currentRow = transformedRows[0];
				return true;
			}
			
			return false;
		}

		public bool Absolute(int Pos) {
			return false;
		}

		public void Close() {
			source.Close();
		}

		public EvdeFen.Sql.ColumnInfo[] GetMetadata() {
			if (columns == null) {
				transform.OnTransforming(eventArgs);
				columns = eventArgs.TransformedColumns == null ? source.GetMetadata() : eventArgs.TransformedColumns;
			}
			return columns;
		}

		public object GetValue(int Ordinal) {
			return currentRow.Values[Ordinal];
		}

		public object GetValue(int Col, int Idx) {
			throw new System.Exception("Not support in transform.");
		}

		public int GetColumnCount() {
			try {
				return GetMetadata().Length;
			} catch (System.Exception) {
				return 0;
			}
		}

		public int GetRowsAffected() {
			return source.GetRowsAffected();
		}

		public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher) {
		}
		
		private object[] ReadValues() {
			int cnt = values.Length;
			for (int i = 0; i < cnt; i++) {
				values[i] = source.GetValue(i);
			}
			return values;
		}
	}
}
