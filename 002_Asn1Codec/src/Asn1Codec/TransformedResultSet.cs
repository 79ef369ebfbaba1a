/*
 * Presents an inner result set as forward-only rows after a transform has run on each of them.
 * Next reads an inner row into a reused buffer and hands it to the transform. The transform may
 * pass the row through, drop it by returning no rows, or expand it into several rows, which are
 * buffered and returned one per call. Column metadata is transformed once, lazily, and then
 * cached.
 */
using System;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec {
internal sealed partial class TransformedResultSet : IResultSet {
	private IResultSet inner;
	private TransformEventArgs args;
	/// <summary>
	/// One buffer sized from the inner metadata is reused for every row, so reading the next inner
	/// row overwrites the previous row's values.
	/// </summary>
	private Object[] values;
	private Int32 rowIndex;
	private TransformRow current;
	private InflaterInputStream.QueryState state;
	public TransformedResultSet(ConnectionSettings2 transform, SqlParser parser, IResultSet results) {
		this.state.Parser = parser;
		this.state.Source = transform;
		this.inner = results;
		this.args = new TransformEventArgs(this.state.Parser, this.inner.GetMetadata());
		this.values = new Object[this.inner.GetMetadata().Length];
	}
	public Boolean Previous() {
		return false;
	}
	public Boolean Next() {
		current = null;
		if (this.state.Rows != null) {
			// For example, a row expanded into three is returned at index 0, then 1, then 2; the
			// next call reaches 3, clears the buffer and reads the inner set.
			if ((++rowIndex) < this.state.Rows.Length) {
				current = this.state.Rows[rowIndex];
				return true;
			}
			this.state.Rows = null;
			rowIndex = -1;
		}
		while (this.inner.Next()) {
			if (this.args.Row == null) {
				this.args.Row = new TransformRow(ReadValues());
			} else {
				this.args.Row.Values = ReadValues();
			}
			this.state.Source.TransformRow(this.args);
			// With no row list, the transform kept the current row, possibly after changing its
			// values.
			if (this.args.TransformedRows == null) {
				current = this.args.Row;
				return true;
			}
			// An empty row list drops the inner row, and the loop reads the next one.
			if (this.args.TransformedRows.Length == 0) {
				continue;
			}
			this.state.Rows = this.args.TransformedRows;
			rowIndex = 0;
			current = this.state.Rows[0];
			return true;
		}
		return false;
	}
	public Boolean Absolute(Int32 row) {
		return false;
	}
	public void Close() {
		this.inner.Close();
	}
	public ColumnInfo[] GetMetadata() {
		if (this.state.Columns == null) {
			this.state.Source.TransformColumns(this.args);
			// Falls back to the inner metadata when the transform produces no columns; later calls
			// return the cached array.
			this.state.Columns = (this.args.TransformedColumns == null ? this.inner.GetMetadata() : this.args.TransformedColumns);
		}
		return this.state.Columns;
	}
	public Object GetValue(Int32 index) {
		// Values come from the transformed row, whose count may differ from the inner column
		// count.
		return current.Values[index];
	}
	public Object GetValue(Int32 index, Int32 type) {
		throw new Exception("Not support in transform.");
	}
	public Int32 GetColumnCount() {
		try {
			return GetMetadata().Length;
		} catch (Exception) {
			return 0;
		}
	}
	public Int32 GetRowsAffected() {
		return this.inner.GetRowsAffected();
	}
	public void AddNextPageWatcher(INextPageWatcher watcher) {
	}
	private Object[] ReadValues() {
		Int32 count = this.values.Length;
		Int32 index = 0;
		while (index < count) {
			this.values[index] = this.inner.GetValue(index);
			index++;
		}
		return this.values;
	}
}
}
