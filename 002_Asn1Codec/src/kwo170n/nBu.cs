namespace kwo170n
{
	internal partial class nBu : IResultCursor
	{
		private int rowIndex;

		/// <summary>
		/// A cursor over rows added with P, using the column descriptions given here. rowIndex
		/// starts at -1 and moves only within the rows gathered so far. GetValue(column, type)
		/// returns the stored value when it is null or when type equals the column's m(). Otherwise
		/// it converts the value, passing the column's X() as the scale. Close drops the rows and
		/// resets the position.
		/// </summary>
		public nBu(ColumnDescription[] metadata)
		{
			this.i.T = new ng<p>();
			this.rowIndex = -1;
			this.i.B = metadata;
			this.i.x = (npZ)npZ.x;
		}

		public void P(p row)
		{
			this.i.T.Add(row);
		}

		public bool Previous()
		{
			if (this.rowIndex == 0)
			{
				return false;
			}
			this.rowIndex--;
			return true;
		}

		public bool Next()
		{
			// When T.h() is 0, the starting rowIndex of -1 equals h() - 1, so Next returns false.
			if (this.rowIndex == this.i.T.h() - 1)
			{
				return false;
			}
			this.rowIndex++;
			return true;
		}

		public bool Absolute(int row)
		{
			// Moves to row when it is one of the gathered rows.
			if (row < 0 || row >= this.i.T.h())
			{
				return false;
			}
			this.rowIndex = row;
			return true;
		}

		public void Close()
		{
			this.rowIndex = -1;
			this.i.T = new ng<p>();
		}

		public ColumnDescription[] GetMetadata()
		{
			return this.i.B;
		}

		public object GetValue(int column)
		{
			return this.i.T.Get(this.rowIndex).c(column);
		}

		public object GetValue(int column, int type)
		{
			object value = this.i.T.Get(this.rowIndex).c(column);
			if (value == null)
			{
				return value;
			}
			if (type == this.i.B[column].m())
			{
				return value;
			}
			int scale = this.i.B[column].X();
			return this.i.x.y(Fpp.c<object>(value, 581, 'Ȯ'), type, scale);
		}

		public int GetColumnCount()
		{
			return this.i.T.Get(this.rowIndex).R();
		}

		public int GetRowsAffected()
		{
			// This cursor never reports an affected-row count.
			return -1;
		}

		public void AddNextPageWatcher(IPageWatcher watcher)
		{
		}
	}
}
