/*
 * Serves as the base cursor for query results and describes each column of the query ERE by
 * position in a ColumnDescription. The constructor also reads copies of dek and v and the
 * ignoretypeerrors type codes from the connection. GetValue and en pick a column type and, for
 * types 7, 8 and 15, a scale from those descriptions, then call xl, whose base version returns
 * null for subclasses to replace. Q tells whether a type code is listed in ignoretypeerrors, and
 * tW copies this state into another cursor.
 */
using System;

namespace kwo170n
{
	public abstract class nHj : IResultCursor
	{
		internal sealed class d
		{
			internal int[] A;

			internal d()
			{
			}
		}

		protected internal nvL cursorConnection;

		protected internal nLX R;

		protected internal ERE t;

		protected internal ColumnDescription[] columnDescriptions;

		protected internal DatabaseOptions e;

		protected internal npZ dek;

		protected internal npZ v;

		/// <summary>
		/// Type codes from ignoretypeerrors are kept here: null when the property is empty, and an
		/// empty array when it lists "*", which makes Q match every type.
		/// </summary>
		protected internal int[] i;

		internal int x;

		internal int k;

		internal bool P;

		internal int del;

		public abstract bool Previous();

		public abstract bool Next();

		public abstract bool Absolute(int row);

		public abstract int tz();

		public abstract nHj Ul();

		public abstract void AddNextPageWatcher(IPageWatcher watcher);

		protected internal nHj(ERE query, nvL connection, nLX owner)
		{
			this.t = query;
			this.cursorConnection = connection;
			this.R = owner;
			this.i = null;
			if (this.cursorConnection != null)
			{
				this.dek = this.cursorConnection.mk();
				this.v = this.cursorConnection.mD();
				object ignoredTypes = this.cursorConnection.GetConnectionProperty("ignoretypeerrors");
				if (!StringTools.jd(ignoredTypes as string))
				{
					// Example: "4,*" fills i[0] from nwZ.g("4"), then the "*" replaces i with an
					// empty array and ends the loop.
					string[] parts = (string[])StringTools.RN(ignoredTypes as string, ',');
					this.i = new int[parts.Length];
					for (int index = 0; index < parts.Length; index++)
					{
						string part = parts[index];
						if (StringEqualsProxy.Q<string, string>(part, "*", 793, 803))
						{
							this.i = new int[0];
							break;
						}
						this.i[index] = nwZ.g(part);
					}
				}
				this.e = this.cursorConnection.mS();
			}
			else
			{
				// Without a connection both fall back to npZ.x, and e and i stay unset.
				this.dek = npZ.x;
				this.v = npZ.x;
			}
			CloneableList<ERj> columns = (this.t == null) ? new CloneableList<ERj>() : this.t.nt();
			this.columnDescriptions = new ColumnDescription[columns.v()];
			for (int index = 0; index < columns.v(); index++)
			{
				ERj column = (ERj)(object)columns.u(index);
				ColumnDescription source = (ColumnDescription)(object)column.a().y();
				StatementTable table = (StatementTable)(object)column.no();
				string tableName = (table == null) ? null : table.N();
				string name = source.v();
				// Each description takes its position as its index and its label from nwZ.y,
				// combining the column name, the table's N() and the source's P() and r().
				this.columnDescriptions[index] = new ColumnDescription(index, nwZ.y(name, tableName, source.P(), source.r()), name, tableName, source);
			}
		}

		protected internal nHj()
		{
		}

		public ColumnDescription[] GetMetadata()
		{
			return this.columnDescriptions;
		}

		public virtual void Close()
		{
			this.t = null;
		}

		public object f(int column)
		{
			try
			{
				return this.GetValue(column);
			}
			catch (Exception ex)
			{
				// Any exception while reading is rethrown as a ua tagged QueryResultSet, carrying
				// the text from vk.L.
				throw new ua("QueryResultSet", vk.L(ex));
			}
		}

		public object GetValue(int column, int type)
		{
			return this.en(column, type);
		}

		public object GetValue(int column)
		{
			return this.tU(column);
		}

		public virtual object en(int column, int type)
		{
			int scale = 0;
			if (column > -1 && this.columnDescriptions != null)
			{
				// Only these three type codes carry a scale; for every other type 0 is passed to
				// xl.
				if (type == 7 || type == 8 || type == 15)
				{
					ColumnDescription metadata = this.columnDescriptions[column];
					scale = metadata.X();
				}
			}
			return this.xl(column, type, scale);
		}

		public virtual object tU(int column)
		{
			// With a negative column or no descriptions, type 16 and scale 0 go to xl.
			int type = 16;
			int scale = 0;
			if (column > -1 && this.columnDescriptions != null)
			{
				ColumnDescription metadata = this.columnDescriptions[column];
				type = metadata.m();
				if (type == 7 || type == 8 || type == 15)
				{
					scale = metadata.X();
				}
			}
			return this.xl(column, type, scale);
		}

		public virtual int GetRowsAffected()
		{
			return -1;
		}

		public virtual int GetColumnCount()
		{
			return this.columnDescriptions.Length;
		}

		public ERE K()
		{
			return this.t;
		}

		protected internal bool Q(int type)
		{
			if (this.i == null)
			{
				return false;
			}
			if (this.i.Length == 0)
			{
				return true;
			}
			int index = 0;
			while (index < this.i.Length)
			{
				if (this.i[index] == type)
				{
					return true;
				}
				index++;
			}
			return false;
		}

		protected internal virtual object xl(int column, int type, int scale)
		{
			return null;
		}

		public virtual int UA()
		{
			return 0;
		}

		protected internal virtual void tW(nHj target)
		{
			target.cursorConnection = this.cursorConnection;
			target.R = this.R;
			target.t = this.t;
			target.columnDescriptions = this.columnDescriptions;
			target.e = this.e;
			// The query, descriptions and e are shared with target, while dek and v are replaced
			// by the results of S().
			if (this.dek != null)
			{
				target.dek = this.dek.S();
			}
			if (this.v != null)
			{
				target.v = this.v.S();
			}
		}

		internal static string r(int codePoint, int key, short check)
		{
			// char.ConvertFromUtf32 throws ArgumentOutOfRangeException for surrogate code points
			// and for values above 0x10FFFF.
			return char.ConvertFromUtf32(codePoint);
		}
	}
}
