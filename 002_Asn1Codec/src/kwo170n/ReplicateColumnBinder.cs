/*
 * Binds values from a source row to the columns of one target table and turns them into a list of
 * typed parameters. The constructor reads the table's column layout once, through a schema-only
 * query. SetValues then fills each column from an IResultCursor or an IDataReader and rebuilds the
 * parameter list that GetParameters returns. It also writes a readable log of the bound values. On
 * the first bind, source fields are matched to table columns by name, and later binds and
 * GetValues reuse that mapping. String values longer than their column size may be cut, with at
 * most one warning per column.
 */
using System;
using System.Data;
using System.Data.Common;

namespace kwo170n
{
	partial class ReplicateColumnBinder
	{
		private StatementTable tableName;
		private EF parameterLog;
		/// <summary>
		/// Names of columns that already raised a size warning, each with the length it reported,
		/// so a column warns only once per binder.
		/// </summary>
		private nn<string, int> reportedColumns = null;
		/// <summary>
		/// Shared state: the connection in j, the parameter list in M, and the field-to-column
		/// index map in x, which stays null until the first bind.
		/// </summary>
		private RXT.o context = new RXT.o();

		/// <summary>
		/// The columns are loaded at once, so the connection must be usable while the binder is
		/// built.
		/// </summary>
		public ReplicateColumnBinder(nuT connection, StatementTable table)
		{
			this.context.t = connection.N().j;
			this.context.P = connection.N().dmi || ProcessOptions.A.i(OptionKey.Qx);
			this.context.j = connection;
			tableName = table;
			reportedColumns = new nn<string, int>();
			LoadColumns();
		}

		private void LoadColumns()
		{
			j = new ng<Column>();
			bool b = false;

			this.context.M = new ng<nud>();

			// With no table given, the table is taken from the connection's H(); if that is null
			// too, the binder keeps no columns.
			if (tableName == null)
			{
				tableName = context.j.H();
			}

			if (context.j == null || tableName == null)
			{
				return;
			}
			IDataReader reader = null;
			try
			{
				// b records whether S().P() held, so that the matching un() in the finally block
				// runs only when r() was called here.
				b = context.j.S().P();
				if (b)
				{
					context.j.S().r();
				}

				// The WHERE 0=1 condition matches no rows; together with
				// CommandBehavior.SchemaOnly, only column metadata comes back.
				IConvertible l = "SELECT * FROM " + context.j.S().Du(tableName) + " WHERE 0=1";
				reader = context.j.w((string)l, CommandBehavior.SchemaOnly, (StatementParameterList)null, 4);

				int fieldCount = reader.FieldCount;
				DataTable schemaTable = reader.GetSchemaTable();

				// Each schema row becomes one Column, in schema order. Its int data type is the
				// numeric value of the DbType that nLj.v maps from the CLR type, and its value
				// starts as null.
				for (int i = 0; i < fieldCount; i++)
				{
					IConvertible columnName = schemaTable.Rows[i]["ColumnName"] as string;
					Type columnType = (Type)schemaTable.Rows[i]["DataType"];
					DbType dataType = nLj.v(columnType);
					string sourceType = columnType.Name;
					int columnSize = (int)schemaTable.Rows[i]["ColumnSize"];
					int type = (int)dataType;
					object o = new Column(columnName as string, type, columnSize, null);
					((Column)o).SetSourceType(sourceType);
					((Column)o).SetDbType(dataType);
					j.Add((Column)o);
				}
			}
			finally
			{
				if (reader != null)
				{
					((IDataReader)reader).Close();
				}
				// Any failure from un() is dropped, so the reader is still closed and the original
				// outcome of the load stands.
				if (b)
				{
					try
					{
						context.j.S().un();
					}
					catch (Exception)
					{
						//ignore if using a non transactioning connection
					}
				}
			}
		}

		public ng<nud> GetParameters()
		{
			return context.M;
		}

		public Column GetColumn(int index)
		{
			return j.Get(index) as Column;
		}

		/// <summary>
		/// Linear scan that returns the first column whose name matches through
		/// StringEqualsProxy.Q, or null when none matches.
		/// </summary>
		public Column FindColumn(string name)
		{
			Column o = null;

			if (j != null)
			{
				using (nS<Column> i = j.x())
				{
					Column column;
					while (i.MoveNext())
					{
						column = i.i;
						if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(name, 824, '̟'), Http2ConnectionState.T<string>(column.GetName(), 1, '&'), 796, 806))
						{
							o = column;
							break;
						}
					}
				}
			}

			return o;
		}

		public int GetColumnCount()
		{
			return j.h();
		}

		public void SetValues(IResultCursor record)
		{
			BindValues(record, null);
		}

		public void SetValues(IDataReader reader)
		{
			BindValues(null, reader);
		}

		/// <summary>
		/// Exactly one source is non-null: record when called with a cursor, reader when called
		/// with a data reader.
		/// </summary>
		private void BindValues(IResultCursor record, IDataReader reader)
		{
			parameterLog = new EF();

			// When there is no record and the reader is null or closed, only the log is reset; the
			// parameters from the previous bind stay in place.
			if (!(record == null && (reader == null || reader.IsClosed)))
			{
				context.M.Clear();
				int numFields = (record != null) ? nuw.T(record) : GetFieldCount(reader);

				DbType dataType = DbType.String;

				// The map is built only on the first bind. It is indexed by source field position
				// and holds column positions. For example, columns [ID, NAME] with fields [NAME,
				// ID] give x = [1, 0].
				if (context.x == null)
				{
					context.x = new int[numFields];
					int p = 0;

					using (nS<Column> i = j.x())
					{
						while (i.MoveNext())
						{
							Column column = i.i;
							for (int k = 0; k < numFields; k++)
							{
								string columnName = (record == null) ? GetFieldName(reader, k + 1) : (string)record.GetMetadata()[k].r();
								if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(column.GetName(), 345, 'ž'), Http2ConnectionState.T<string>(columnName, 274, 'ĵ'), 85, 111))
								{
									context.x[k] = p;
									break;
								}
							}
							p++;
						}
					}
				}

				nij converter = context.j.S().uk() as nij;

				// Walks the source fields in order, so parameters follow field order, not table
				// column order.
				for (int i = 0; i < context.x.Length; i++)
				{
					Column column = j.Get(context.x[i]) as Column;
					dataType = column.GetDbType();

					// A later source with fewer fields than the cached map stops here.
					if (i >= numFields)
					{
						break;
					}

					// This is only the starting value for the cursor path; the reader path reads
					// its field directly further down.
					object value = "";

					if (record != null)
					{
						try
						{
							value = record.GetValue(i);
							if (value is EHa)
							{
								value = ((EHa)value).yI();
							}

							// Convert the object data type to .NET specific data type, based on the database data type
							value = converter.cl(value, dataType);
						}
						catch (Exception)
						{
							// A value that cannot be converted is logged and then bound as DBNull
							// instead of stopping the bind.
							context.j.i(StringTools.RO("The value [{0}] for column [{1}] is not suitable for type: [{2}].", new string[] { (string)record.GetValue(i, 16), column.GetName(), record.GetMetadata()[i].ab() }), 1);
							value = DBNull.Value;
						}
					}

					// The index is passed as i + 1 because GetFieldValue expects a 1-based index.
					object parameterValue = (record != null) ? value : GetFieldValue(reader, i + 1);
					parameterValue = TruncateValue(column, parameterValue);
					column.SetValue(parameterValue);

					context.M.Add(new nud(dataType, parameterValue));

					// Entries after the first are separated by a comma.
					if (parameterLog.x > 0)
					{
						parameterLog.l(", ");
					}

					parameterLog.l(ProviderLogMessages.E("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[] { column.GetName(), column.GetDataType(), parameterValue }));
				}
			}
		}

		public string GetParameterLog()
		{
			return parameterLog.ToString();
		}

		/// <summary>
		/// Applies only to string DbTypes, non-null values, and when uk().pM() holds. For example,
		/// with size 10 and a 14-character value, context.t true gives the first 10 characters;
		/// otherwise the value is kept whole.
		/// </summary>
		private object TruncateValue(Column column, object v)
		{
			if ((this.IsStringType(column.GetDbType())) && v != null
				&& context.j.S().uk().pM() && (v.ToString().Length > column.GetSize()))
			{
				v = (context.t) ? (v.ToString()).Substring(0, column.GetSize()) : v;

				// The warning text says "is" or "may be" depending on context.t, matching whether
				// the value was actually cut.
				if (!reportedColumns.ContainsKey(column.GetName()))
				{
					context.j.i("Warning: The size of data for the column '" + column.GetName() + "' with size '" + v.ToString().Length + "' is too large for this column and " + ((context.t) ? "is" : "may be") + " truncated.'", 3);
					reportedColumns.t(column.GetName(), v.ToString().Length);
				}
			}

			return v;
		}

		private bool IsStringType(DbType D)
		{
			return (D == DbType.String || D == DbType.StringFixedLength || D == DbType.AnsiString || D == DbType.AnsiStringFixedLength);
		}

		public static DbDataReader ExecuteReader(DbConnection connection, string sql)
		{
			DbCommand command = connection.CreateCommand();
			command.CommandText = sql;
			DbDataReader reader = command.ExecuteReader();

			return reader;
		}

		public static bool Read(DbDataReader reader)
		{
			return reader.Read();
		}

		public object[] GetValues()
		{
			return GetValues(-1);
		}

		/// <summary>
		/// A count of -1 means all values. With a count larger than the number available, the
		/// trailing slots stay null.
		/// </summary>
		public object[] GetValues(int count)
		{
			if (j == null)
				return null;

			object[] p = new object[(count == -1) ? j.h() : count];
			int X = 0;

			// After a bind, values come in source field order through the map; before any bind,
			// they come in column order.
			if (context.x != null)
			{
				p = new object[(count == -1) ? context.x.Length : count];

				foreach (int t in context.x)
				{
					p[X++] = (j.Get(t)).GetValue();

					if (count != -1 && X >= count)
					{
						break;
					}
				}
			}
			else
			{
				using (nS<Column> i = j.x())
				{
					while (i.MoveNext())
					{
						p[X++] = i.i.GetValue();

						if (count != -1 && X >= count)
						{
							break;
						}
					}
				}
			}

			return p;
		}

		/// <summary>
		/// Takes a 1-based index and turns it into the reader's 0-based ordinal; the GetField
		/// helpers below do the same.
		/// </summary>
		public static object GetFieldValue(IDataReader reader, int index)
		{
			index--;
			object a = reader[index];

			return a;
		}

		public static string GetFieldName(IDataReader reader, int index)
		{
			index--;
			string name = reader.GetName(index);

			return name;
		}

		public static int GetFieldCount(IDataReader reader)
		{
			int fieldCount = reader.FieldCount;

			return fieldCount;
		}

		public static DbType GetFieldType(IDataReader reader, int index)
		{
			index--;
			DbType dataType = nLj.v(reader[index].GetType());

			return dataType;
		}

		public static int GetFieldMaxLength(IDataReader reader, int index)
		{
			index--;
			DataRow column = (reader.GetSchemaTable()).Rows[index];
			var i = (int)column["ColumnSize"];

			return i;
		}

		public sealed class Column
		{
			private string sourceType;

			public string GetSourceType() { return sourceType; }
			public void SetSourceType(string o) { this.sourceType = o; }

			public DbType GetDbType()
			{
				return data.dls;
			}
			public void SetDbType(DbType D)
			{
				data.dls = D;
			}

			public string GetName()
			{
				return data.R;
			}
			public void SetName(string R)
			{
				data.R = R;
			}

			public int GetDataType()
			{
				return data.S;
			}
			public void SetDataType(int S)
			{
				data.S = S;
			}

			public int GetSize()
			{
				return data.D;
			}
			public void SetSize(int D)
			{
				data.D = D;
			}

			public object GetValue()
			{
				return data.A;
			}
			public void SetValue(object A)
			{
				data.A = A;
			}

			private nig.k data = new nig.k();

			/// <summary>
			/// The int argument is the numeric DbType code that GetDataType returns; obj is the
			/// initial value.
			/// </summary>
			public Column(string str, int DbType, int size, object obj)
			{
				data.R = str as string;
				data.S = DbType;
				data.D = size;
				data.A = obj;
			}

			internal sealed class NameSet
			{
				internal string First;
				internal string Second;
				internal string Third;
			}

			internal sealed class TimerState
			{
				internal System.Threading.Timer Timer;
			}
		}
	}
}
