/*
 * Keeps three things for one IResultCursor on the connection in state.L: the current row number
 * (state.X), a cache of re-read rows (state.f) and a pending row of edits (state.d). a(column,
 * value) records edits into the pending row. Q writes those edits with an UPDATE whose WHERE uses
 * the table columns for which af() is true. When rows were affected, m re-reads that row with a
 * SELECT and caches it under state.X, or drops the cached entry if the SELECT finds nothing. Reads
 * of the current row come from the cache when it holds state.X, and otherwise from the cursor.
 */
namespace kwo170n
{
	using System;

	internal class nBM
	{
		private Ha.aaj state;

		public nBM(nvL connection, IResultCursor resultSet)
		{
			state = new Ha.aaj();
			state.r = new nin();
			state.L = connection;
			state.q = resultSet;
			// -1 means there is no current row. r goes back to this state and also drops the cache
			// and the pending edits.
			state.X = -1;
		}

		public void r()
		{
			state.X = -1;
			state.f = null;
			state.d = null;
		}

		public void C()
		{
			state.X = state.X + 1;
		}

		public void a()
		{
			state.X = state.X - 1;
		}

		public void C(int row)
		{
			state.X = row;
		}

		public int L()
		{
			return state.X;
		}

		public bool J()
		{
			return state.f != null && state.f.g(state.X);
		}

		public void H()
		{
			state.d = null;
		}

		/// <summary>
		/// The first edit creates a pending row sized to the cursor's metadata. If GetMetadata
		/// throws or returns null, that row has zero columns and nBi.P ignores every index. Later
		/// edits go into the same row until H clears it.
		/// </summary>
		public void a(int column, object value)
		{
			if (state.d == null)
			{
				ColumnDescription[] metadata = null;
				try
				{
					metadata = state.q.GetMetadata();
				}
				catch (Exception)
				{
				}
				int count = metadata != null ? metadata.Length : 0;
				state.d = new nBi(null, new object[count]);
			}
			state.d.P(column, value);
		}

		/// <summary>
		/// Without pending edits or a table, nothing is sent. The SET part lists only the modified
		/// cursor columns. BuildUpdateParameters fills the ? placeholders in the same order: the
		/// SET values first, then the key values.
		/// </summary>
		public void Q(StatementTable table)
		{
			nBi pendingRow = this.GetPendingRow();
			if (pendingRow == null || table == null)
			{
				return;
			}
			ColumnDescription[] columns = state.L.GetColumns(table.y(), table.v(), table.f()) as ColumnDescription[];
			string sql = BuildUpdateSql(table.f(), columns, state.q.GetMetadata(), pendingRow);
			nLX statement = (nLX)new nLT().lV(state.L, 1, sql);
			StatementParameterList parameters = BuildUpdateParameters(pendingRow, columns, state.q.GetMetadata());
			IResultCursor result = statement.tA(parameters) as IResultCursor;
			// Only a positive affected-row count leads to the re-read and clears the pending
			// edits. Otherwise the edits are kept.
			if (result != null && result.GetRowsAffected() > 0)
			{
				m(table, pendingRow);
				H();
			}
			// Failures in Close and tW are swallowed, so cleanup cannot throw out of Q.
			try
			{
				if (result != null)
				{
					result.Close();
				}
			}
			catch (Exception)
			{
			}
			try
			{
				if (statement != null)
				{
					statement.tW();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Key values are taken from row where that column was modified, and otherwise from the
		/// current value. So after an update that changed a key column, the SELECT searches by the
		/// new key.
		/// </summary>
		public void m(StatementTable table, nBi row)
		{
			if (null == table)
			{
				return;
			}
			ColumnDescription[] columns = state.L.GetColumns(table.y(), table.v(), table.f()) as ColumnDescription[];
			ColumnDescription[] metadata = state.q.GetMetadata();
			string sql = BuildSelectSql(table.f(), columns, metadata);
			nLX statement = (nLX)new nLT().lV(state.L, 1, sql);
			StatementParameterList parameters = BuildKeyParameters(row, columns, metadata);
			IResultCursor result = statement.tA(parameters) as IResultCursor;
			try
			{
				// Values are copied by metadata position, so the cached row has the same column
				// layout as the cursor.
				if (result.Next())
				{
					int count = metadata != null ? metadata.Length : 0;
					object[] values = new object[count];
					for (int index = 0; index < count; index++)
					{
						values[index] = result.GetValue(index);
					}
					CacheRow(values);
				}
				else
				{
					// When the SELECT finds no row, the cache entry for the current row is
					// removed, and reads fall back to the cursor.
					RemoveCachedRow();
				}
			}
			finally
			{
				try
				{
					if (result != null)
					{
						result.Close();
					}
				}
				catch (Exception)
				{
				}
				try
				{
					if (statement != null)
					{
						statement.tW();
					}
				}
				catch (Exception)
				{
				}
			}
		}

		public nBi u()
		{
			if (this.J())
			{
				return this.state.f.T(this.state.X);
			}
			return null;
		}

		/// <summary>
		/// Failures from either source are swallowed, and the method then returns null.
		/// </summary>
		private object GetValue(int column, int type)
		{
			object value = null;
			if (this.J())
			{
				nBi cachedRow = this.u();
				try
				{
					value = cachedRow.y(column, type);
				}
				catch (Exception)
				{
				}
			}
			else
			{
				try
				{
					value = this.state.q.GetValue(column, type);
				}
				catch (Exception)
				{
				}
			}
			return value;
		}

		private void CacheRow(object[] values)
		{
			if (state.f == null)
			{
				state.f = new nBC();
			}
			// The row is stored under the current row number, replacing any earlier entry for it.
			state.f.m(state.X, values);
		}

		private void RemoveCachedRow()
		{
			if (state.f != null)
			{
				state.f.m(state.X);
			}
		}

		private nBi GetPendingRow()
		{
			return state.d;
		}

		private StatementParameterList BuildUpdateParameters(nBi row, ColumnDescription[] columns, ColumnDescription[] metadata)
		{
			StatementParameterList parameters = new StatementParameterList();
			int parameterIndex = 1;
			// This loop matches BuildUpdateSql's assignment loop: it runs in metadata order and
			// takes only modified columns. So the SET values line up with their ? placeholders.
			for (int index = 0; index < metadata.Length; index++)
			{
				if (row.y(index))
				{
					object value = row.y(index, -99);
					parameters.Add(new StatementParameter(ConcatProxy.K<object, object>("@", parameterIndex++, '§', 'Ø'), metadata[index].m(), value));
				}
			}
			// This loop matches the WHERE loop. Its values come from GetValue, which reads the
			// cache or the cursor, never the pending edits. So the WHERE uses the key values from
			// before the edits.
			for (int index = 0; index < columns.Length; index++)
			{
				ColumnDescription column = columns[index];
				if (column.af())
				{
					int position = FindColumn(metadata, column.P());
					// A key column that the cursor does not return cannot be matched, so the
					// update is refused.
					if (position == -1)
					{
						throw ProviderMessages.T("", ProviderMessages.f("The Result Set is not updatable. The result must be created with ResultSet.CONCUR_UPDATABLE. The primary keys are required and the query must contains only one table without functions and must select all primary keys from that table.", new object[0]), new object[0]);
					}
					parameters.Add(new StatementParameter(ConcatProxy.K<object, object>("@", parameterIndex++, 'θ', 'χ'), column.m(), this.GetValue(position, -99)));
				}
			}
			return parameters;
		}

		private StatementParameterList BuildKeyParameters(nBi row, ColumnDescription[] columns, ColumnDescription[] metadata)
		{
			StatementParameterList parameters = new StatementParameterList();
			int parameterIndex = 1;
			for (int index = 0; index < columns.Length; index++)
			{
				ColumnDescription column = columns[index];
				if (column.af())
				{
					int position = FindColumn(metadata, column.P());
					if (position == -1)
					{
						throw ProviderMessages.T("", ProviderMessages.f("The Result Set is not updatable. The result must be created with ResultSet.CONCUR_UPDATABLE. The primary keys are required and the query must contains only one table without functions and must select all primary keys from that table.", new object[0]), new object[0]);
					}
					object value;
					if (row != null && row.y(position))
					{
						value = row.y(position, -99);
					}
					else
					{
						value = this.GetValue(position, -99);
					}
					parameters.Add(new StatementParameter(ConcatProxy.K<object, object>("@", parameterIndex++, '͜', '̣'), column.m(), value));
				}
			}
			return parameters;
		}

		/// <summary>
		/// For example, with modified columns B and C and one af() column ID, this builds UPDATE t
		/// SET B = ?, C = ? WHERE (ID = ?), with each name passed through dialect.P.
		/// </summary>
		private static string BuildUpdateSql(string tableName, ColumnDescription[] columns, ColumnDescription[] metadata, nBi row)
		{
			EEi dialect = CreateDialect();
			EF assignments = new EF();
			for (int index = 0; index < metadata.Length; index++)
			{
				if (row.y(index))
				{
					if (assignments.x > 0)
					{
						assignments.l(", ");
					}
					assignments.l(dialect.P(metadata[index].P())).l(" = ").l("?");
				}
			}
			EF conditions = new EF();
			// WHERE keys are taken from the table columns, as the parameters are, so both give the
			// same keys in the same order.
			for (int index = 0; index < columns.Length; index++)
			{
				ColumnDescription column = columns[index];
				if (column.af())
				{
					if (conditions.x > 0)
					{
						conditions.l(" AND ");
					}
					conditions.l("(").l(dialect.P(column.P())).l(" = ").l("?").l(")");
				}
			}
			EF sql = new EF();
			sql.l("UPDATE ");
			sql.l(dialect.P(tableName));
			sql.l(" SET ");
			sql.l(assignments);
			sql.l(" WHERE ");
			sql.l(conditions);
			return (string)nXk.Y<object>(sql, 972, '\u0381');
		}

		private static string BuildSelectSql(string tableName, ColumnDescription[] columns, ColumnDescription[] metadata)
		{
			EEi dialect = CreateDialect();
			EF selectList = new EF();
			EF conditions = new EF();
			// Every cursor column is selected in metadata order, so that m can copy the values by
			// position.
			for (int index = 0; index < metadata.Length; index++)
			{
				if (selectList.x > 0)
				{
					selectList.l(", ");
				}
				selectList.l(dialect.P(metadata[index].P()));
			}
			for (int index = 0; index < columns.Length; index++)
			{
				ColumnDescription column = columns[index];
				if (column.af())
				{
					if (conditions.x > 0)
					{
						conditions.l(" AND ");
					}
					conditions.l("(").l(dialect.P(column.P())).l(" = ").l("?").l(")");
				}
			}
			EF sql = new EF();
			sql.l("SELECT ");
			sql.l(selectList);
			sql.l(" FROM ");
			sql.l(dialect.P(tableName));
			sql.l(" WHERE ");
			sql.l(conditions);
			return (string)nXk.Y<object>(sql, 306, 'ſ');
		}

		/// <summary>
		/// Returns the first index whose P() is a string that Ek.p matches against name. It returns
		/// -1 when there is no match or when either argument is null.
		/// </summary>
		private static int FindColumn(ColumnDescription[] columns, string name)
		{
			if (columns != null && name != null)
			{
				for (int index = 0; index < columns.Length; index++)
				{
					object columnName = columns[index].P();
					if (columnName is string && Ek.p(name, columnName as string))
					{
						return index;
					}
				}
			}
			return -1;
		}

		private static EEi CreateDialect()
		{
			// When options FM and FN are both set, the dialect is built from them. Otherwise the
			// driver named by option FQ supplies it. Any failure in that lookup leaves EEi.dou in
			// place.
			object dialect = EEi.dou;
			string quotePrefix = ProcessOptions.A.L(OptionKey.FM, (string)null) as string;
			string quoteSuffix = ProcessOptions.A.L(OptionKey.FN, (string)null) as string;
			if (quotePrefix != null && quoteSuffix != null)
			{
				dialect = new EEi(RvB.J<string, string, string>(quotePrefix, "%s", quoteSuffix, '̆', 816), "@", true, false, true, false, false);
			}
			else
			{
				try
				{
					string driverName = ProcessOptions.A.Q(OptionKey.FQ) as string;
					nTw driver = (nTw)nTw.K(driverName);
					dialect = driver.u();
				}
				catch (Exception)
				{
				}
			}
			return dialect as EEi;
		}
	}
}
