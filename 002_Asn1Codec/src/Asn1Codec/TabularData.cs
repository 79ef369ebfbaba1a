/*
 * Holds string rows and a list of column names, and reads one cell at a time from a current row.
 * The row cursor and the header flag share one MaxState. The constructor sets both, SetRowIndex
 * moves the cursor, and GetColumnValue reads from the row it points at. GetColumnIndex turns a
 * column name into the index that GetColumnValue and GetColumnName take.
 */
using System;
using MelmeTro;
using static MelmeTro.Formatters.json_max;

namespace Asn1Codec
{
	public partial class TabularData
	{
		private TypedStack<TypedStack<string>> rows;
		private TypedStack<string> columns;
		private MelmeTro.Formatters.json_max.MaxState state;
		public TabularData(TypedStack<TypedStack<string>> rows, TypedStack<string> columns, bool hasHeader)
		{
			this.state = new MelmeTro.Formatters.json_max.MaxState();
			this.state.IsComplete = true;
			this.state.Position = 0;
			this.rows = rows;
			this.columns = columns;
			// This overwrites the IsComplete set above, and the cursor assignment below reads it.
			this.state.IsComplete = hasHeader;
			// With hasHeader true the cursor starts at row 1, so row 0 is skipped. With false it
			// starts at row 0.
			this.state.Position = GetHeaderFlagValue();
		}

		public TypedStack<string> GetHeaders()
		{
			return columns;
		}

		public int GetRowCount()
		{
			return rows != null ? rows.GetCount() : 0;
		}

		public int GetColumnCount()
		{
			return columns != null ? columns.GetCount() : 0;
		}

		public bool HasHeader()
		{
			return this.state.IsComplete;
		}

		public int GetHeaderFlagValue()
		{
			return this.state.IsComplete ? 1 : 0;
		}

		public void SetRowIndex(int index)
		{
			this.state.Position = index;
		}

		public int GetColumnIndex(string name)
		{
			if (name != null)
			{
				// The name is trimmed before lookup, so " City " matches "City". A result of -1 is
				// treated as absent and throws.
				name = name.Trim();
			} 
			int j = columns.IndexOf(name);
			if (j != -1)
			{
				return j;
			}
			else
			{
				throw new MIRORELException("getColumnIndex","The column name " + name + " could not be found in the data. ");
			}
		}

		public string GetColumnValue(int index)
		{
			// Only the column index is checked against the column count; the row comes from the
			// cursor.
			if (index >= 0 && index < columns.GetCount())
			{
				return this.rows.GetAt(this.state.Position).GetAt(index);
			}
			else
			{
				throw new MIRORELException("getColumnValue","Invalid column index (" + index + ") value.");
			}
		}

		public string GetColumnName(int index)
		{
			if (index >= 0 && index < columns.GetCount())
			{
				return columns.GetAt(index);
			}
			else
			{
				throw new MIRORELException("getColumnName","Invalid column index (" + index + ") value.");
			}
		}
	}
}
