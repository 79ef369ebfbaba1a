/*
 * Carries a parsed query and its columns as readonly fields, plus public writable fields for one
 * row and for transformed columns and rows. TransformRow wraps one row's values.
 */
using System;

namespace EvdeFen.Sql
{
	/// <summary>
	/// Contains Transform Event Arguments
	/// </summary>
	public sealed class TransformEventArgs : EventArgs
	{
		public readonly SqlParser Query;
		public readonly ColumnInfo[] Columns;

		public TransformRow Row;
		public ColumnInfo[] TransformedColumns;
		public TransformRow[] TransformedRows;

		public TransformEventArgs(SqlParser query, ColumnInfo[] columns)
		{
			Query = query;
			Columns = columns;
		}
	}

	public sealed class TransformRow
	{
		public object[] Values;

		public TransformRow(object[] values)
		{
			Values = values;
		}
	}
}
