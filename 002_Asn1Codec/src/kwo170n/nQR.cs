/*
 * Runs UPDATE-style statements whose filter may use non-key columns by first selecting the
 * matching key values and then acting on each key. Preparation (tn) loads key metadata into ddb,
 * binds columns and, through D, either validates the statement or stores a key-select query in K.
 * Execution (td) uses K when it is set: the keys are read once, then applied either row by row
 * with a parameterized WHERE, or, with option FK, loaded into a temp table and handled by one set
 * statement. Subclasses change the generated SQL by overriding eV, WA and Wl.
 */
using WelviVel;
using System;
using System.Collections;

namespace kwo170n;

internal class nQR : nQE
{
	/// <summary>
	/// Returns the pending key-select query held in K cast to EFX, or null when none is pending.
	/// </summary>
	public EFX y()
	{
		ICopyable k = K;
		return (EFX)k;
	}

	/// <summary>
	/// In the shown code only D sets K, and ExecuteForSelectedKeys always clears it, so a later
	/// call made without preparing again takes the base path.
	/// </summary>
	protected internal override IResultCursor td()
	{
		IResultCursor result = ((K != null) ? ExecuteForSelectedKeys() : base.td());
		return result;
	}

	protected internal override void tn()
	{
		E();
		if (tG())
		{
			x = g();
		}
		// Runs even when A.w() makes the next step skip D, so the statement's columns receive key
		// metadata from ddb in both cases.
		BindColumns(A, R.FF(), ddb);
		if (!A.w())
		{
			D();
		}
	}

	public override bool tG()
	{
		// Key metadata is fetched once per instance and reused by later calls.
		if (null == ddb)
		{
			ddb = A.C(R.Q());
		}
		return base.tG();
	}

	/// <summary>
	/// True when the statement R.FF() already has a K() part; D then does not build a key-select
	/// query.
	/// </summary>
	protected internal override bool WM()
	{
		if (R != null && R.FF() != null && R.FF().K() != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Set-based UPDATE for the temp-table path. c holds the SET columns and n the key cursor's
	/// columns, so the same list names the updated columns and the columns selected back from the
	/// temp table.
	/// </summary>
	protected internal virtual string eV(CloneableList<ERj> c, ColumnDescription[] n)
	{
		nTw writer = nTw.P();
		EF eF = new EF(writer.xZ(c));
		foreach (ColumnDescription column in n)
		{
			eF.l(", [").l(column.P())
				.l("]");
		}
		string text = nXk.Y<object>(eF, 386, 'Ǐ') as string;
		// The builder is emptied after the column list is captured so that it can be reused for
		// the final statement.
		eF.j(0);
		IConvertible convertible = writer.qq(x);
		eF.l("UPDATE ").l(convertible as string)
			.l(" (")
			.l(text)
			.l(") (SELECT ")
			.l(text)
			.l(" FROM ")
			.l("[")
			.l(TwoPartConcatProxy.B(x.f(), "#TEMP", '͘', 840))
			.l("]")
			.l(")");
		return eF.ToString();
	}

	/// <summary>
	/// Renders the statement with only the columns c and a null filter; ExecuteForEachRow then
	/// appends a WHERE clause for each row.
	/// </summary>
	protected internal virtual string WA(CloneableList<ERj> c)
	{
		ERE fF = tY().FF();
		nTw writer = nTw.P();
		writer.w(fF as EgL);
		writer.xi(c);
		writer.xO((ERQ)null);
		return writer.L();
	}

	/// <summary>
	/// Builds a SELECT of the key columns c from the target using the statement's own filter. It
	/// returns null when that filter tests exactly the key columns, so no lookup is needed; with no
	/// filter the SELECT has no WHERE clause.
	/// </summary>
	protected internal virtual string Wl(CloneableList<ERj> c)
	{
		if (c.v() == 0)
		{
			// BuildKeySelectQuery returns early on zero columns, so this is reached only from
			// other callers.
			throw new Exception("There is no PK to use by update, delete or upsert operation");
		}
		nTw writer = nTw.P();
		ISqlVisitable filter = tY().Q().nU();
		IComparable comparable = null;
		if (filter != null)
		{
			if (IsKeyFilter(filter as ERQ, c))
			{
				return null;
			}
			comparable = writer.qK(filter as ERQ);
		}
		EF eF = new EF();
		eF.l("SELECT ").l(writer.xZ(c)).l(" FROM ")
			.l(x.J('[', ']'));
		if (comparable as string != null)
		{
			eF.l(" WHERE ").l((string)comparable);
		}
		return nXk.Y<object>(eF, 904, 'υ') as string;
	}

	protected internal void D()
	{
		// The option defaults to true. When it is off, the statement must pass the nvd check,
		// otherwise X(R) is called. When it is on, a key-select query is attempted unless WM
		// already holds or option j is set.
		bool flag = A.m("AllowNonKeyColumnInWhereClause", true);
		if (!flag)
		{
			flag = !new nvd(ddb, g(), true).O(R);
			if (!flag)
			{
				X(R);
			}
		}
		else if (!WM() && !ProcessOptions.A.f(OptionKey.j, false))
		{
			// A null result means no lookup is needed or none is possible, so the statement is
			// checked against the key metadata instead.
			K = BuildKeySelectQuery();
			if (K == null)
			{
				flag = !new nvd(ddb, g(), true).O(R);
				if (!flag)
				{
					X(R);
				}
				// Throws error 405 when the statement has no filter or its table has no fully
				// resolved key columns.
				ValidateKeyColumns(R.FF(), ddb);
			}
		}
	}

	/// <summary>
	/// Collects the target table's key entries where both IL and v hold and asks Wl for the SELECT.
	/// An empty table name or no such entries gives null.
	/// </summary>
	private EFX BuildKeySelectQuery()
	{
		string tableName = x.f();
		if (StringTools.jd(tableName))
		{
			return null;
		}
		npw keyColumns = ddb.e(Http2ConnectionState.T<string>(tableName, 817, '̖'));
		CloneableList<ERj> columns = new CloneableList<ERj>();
		for (int i = 0; i < keyColumns.y(); i++)
		{
			if (keyColumns.IL(i))
			{
				object name = keyColumns.jL(i);
				if (keyColumns.v((string)name))
				{
					columns.Add(new EFg(name as string, name as string));
				}
			}
		}
		if (columns.v() == 0)
		{
			return null;
		}
		string query = Wl(columns);
		return (query == null) ? null : EFX.m(query);
	}

	private IResultCursor RunQuery(EFX query, StatementParameterList parameters)
	{
		ISqlVisitable statement = query.Q();
		// The query is rendered again through nTw and then executed with tk() and tt().
		query = EFX.m(nTw.P().qf(statement as ERE));
		IObjectTreeNode executor = A.mm();
		ESa esa = new ESa(query, tk());
		return (executor as nvp).ExecuteQuery(esa, parameters, tt()) as IResultCursor;
	}

	/// <summary>
	/// Does nothing for null input or for a statement that already has a K() part; only EgL and ERZ
	/// statements are checked.
	/// </summary>
	private static void ValidateKeyColumns(ERE statement, nn<string, npw> keys)
	{
		if (statement == null || keys == null)
		{
			return;
		}
		bool flag = statement is EgL && ((EgL)statement).K() != null;
		bool flag2 = statement is ERZ && ((ERZ)statement).K() != null;
		if (flag || flag2)
		{
			return;
		}
		if (statement is EgL || statement is ERZ)
		{
			npw columns = keys.e(Http2ConnectionState.T<string>(statement.E(), 486, 'ǁ'));
			if (statement.nU() == null)
			{
				throw nvB.w(405);
			}
			int num = 0;
			bool flag3 = true;
			// Counts flagged key columns and stops at the first one failing v. Example: key id
			// passes and code fails, giving num 1 and flag3 false, so 405 is thrown.
			for (int i = 0; i < columns.y(); i++)
			{
				if (!columns.IL(i))
				{
					continue;
				}
				num++;
				object name = columns.jL(i);
				if (!columns.v((string)name))
				{
					flag3 = false;
					break;
				}
			}
			if (num == 0 || !flag3)
			{
				throw nvB.w(405);
			}
		}
	}

	/// <summary>
	/// Skipped when the statement already has K(); otherwise each statement column is passed to
	/// nLX.B with the table's key entries.
	/// </summary>
	private static void BindColumns(nvL connection, EgL statement, nn<string, npw> keys)
	{
		if (statement == null || keys == null || statement.K() != null)
		{
			return;
		}
		npw columns = keys.e(Http2ConnectionState.T<string>(statement.E(), 681, 'ʎ'));
		if (columns != null)
		{
			CloneableListEnumerator<ERj> enumerator = statement.nt().g();
			try
			{
				while (enumerator.MoveNext())
				{
					nLX.B(connection, enumerator.i, columns);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}
	}

	/// <summary>
	/// True only when the filter's columns, keyed by the name from Http2ConnectionState.T, cover
	/// every key column and match in count. Example: key {id} with a filter on id and name gives 1
	/// against 2, so false.
	/// </summary>
	private bool IsKeyFilter(ERQ filter, CloneableList<ERj> keyColumns)
	{
		nn<string, ERj> filterColumns = new nn<string, ERj>();
		nS<ERj> enumerator = nQw.J(filter).x();
		try
		{
			while (enumerator.MoveNext())
			{
				ERj column = enumerator.i;
				filterColumns.t(Http2ConnectionState.T<string>(column.f() as string, 462, 'ǩ'), column);
			}
		}
		finally
		{
			if (enumerator != null)
			{
				((IDisposable)enumerator).Dispose();
			}
		}
		CloneableListEnumerator<ERj> keys = keyColumns.g();
		try
		{
			while (keys.MoveNext())
			{
				ERj column = keys.i;
				if (!OrdinalKeyList.b<object, Hashtable>(filterColumns, Http2ConnectionState.T<string>(column.f(), 753, '˖'), 627, 'ɷ'))
				{
					return false;
				}
			}
		}
		finally
		{
			if (keys != null)
			{
				((IDisposable)keys).Dispose();
			}
		}
		return keyColumns.v() == filterColumns.K();
	}

	/// <summary>
	/// Keeps the table columns flagged by af() plus those whose names match a SET column, in table
	/// order; a null setColumns keeps only af() columns.
	/// </summary>
	private ColumnDescription[] SelectTempColumns(CloneableList<ERj> setColumns, ColumnDescription[] tableColumns)
	{
		ng<ColumnDescription> selected = new ng<ColumnDescription>();
		foreach (ColumnDescription column in tableColumns)
		{
			if (column.af())
			{
				selected.Add(column);
			}
			else
			{
				if (setColumns == null)
				{
					continue;
				}
				CloneableListEnumerator<ERj> enumerator = setColumns.g();
				try
				{
					while (enumerator.MoveNext())
					{
						ERj setColumn = enumerator.i;
						if (Ek.p(setColumn.f() as string, column.P()))
						{
							selected.Add(column);
							break;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
		}
		return selected.p(typeof(ColumnDescription)) as ColumnDescription[];
	}

	/// <summary>
	/// SqlLiteral values are formatted by A.mD(); any other value, or a formatted result that is
	/// not a string, is written as NULL.
	/// </summary>
	private IScriptItem AppendValues(CloneableList<ERj> columns, IScriptItem row)
	{
		if (columns != null)
		{
			npZ formatter = A.mD() as npZ;
			CloneableListEnumerator<ERj> enumerator = columns.g();
			try
			{
				while (enumerator.MoveNext())
				{
					ERj column = enumerator.i;
					ICopyable value = column.r();
					object text = (value is SqlLiteral) ? (object)formatter.X(((SqlLiteral)value).v()) : "NULL";
					IConvertible name = StringTools.jM(column.f());
					row.xz(name as string, (text is string) ? (string)text : "NULL");
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}
		return row;
	}

	/// <summary>
	/// Drops the columns whose names match any excluded description. Returns null for null input or
	/// when nothing remains, which the temp-table helpers treat as having no SET columns.
	/// </summary>
	private CloneableList<ERj> ExcludeColumns(CloneableList<ERj> columns, ColumnDescription[] excluded)
	{
		if (columns == null)
		{
			return null;
		}
		CloneableList<ERj> remaining = new CloneableList<ERj>();
		CloneableListEnumerator<ERj> enumerator = columns.g();
		try
		{
			while (enumerator.MoveNext())
			{
				ERj column = enumerator.i;
				object name = column.f();
				bool found = false;
				foreach (ColumnDescription item in excluded)
				{
					found = Ek.p(name as string, item.P());
					if (found)
					{
						break;
					}
				}
				if (!found)
				{
					remaining.Add(column);
				}
			}
		}
		finally
		{
			if (enumerator != null)
			{
				((IDisposable)enumerator).Dispose();
			}
		}
		return (remaining.v() == 0) ? null : remaining;
	}

	/// <summary>
	/// The key cursor is closed and K is cleared in all cases, even when execution throws.
	/// </summary>
	private IResultCursor ExecuteForSelectedKeys()
	{
		IResultCursor keys = null;
		IResultCursor result;
		try
		{
			keys = RunQuery((EFX)K, l as StatementParameterList);
			// Option FK selects the temp-table path; otherwise each key row gets its own
			// statement.
			result = ProcessOptions.A.i(OptionKey.FK) ? ExecuteWithTempTable(keys) : ExecuteForEachRow(keys, null);
		}
		finally
		{
			if (keys != null)
			{
				keys.Close();
			}
			K = null;
		}
		return result;
	}

	/// <summary>
	/// Copies each key row into a temp table of the af() and SET columns, starting each row from a
	/// template that carries the SET values. Zero rows returns a count of 0 without running
	/// anything. One row calls tempStore.K on the table and falls back to a single per-row
	/// statement with the buffered lastRow. More rows run eV's set statement. tempStore.D() runs at
	/// the end in all cases.
	/// </summary>
	private IResultCursor ExecuteWithTempTable(IResultCursor keys)
	{
		nLB tempStore = A.y() as nLB;
		try
		{
			ColumnDescription[] metadata = keys.GetMetadata();
			CloneableList<ERj> setColumns = ExcludeColumns(tY().Q().nt(), metadata);
			ColumnDescription[] columns = SelectTempColumns(setColumns, A.GetColumns(x.y(), x.v(), x.f()));
			string tempTable = TwoPartConcatProxy.B(x.f(), "#TEMP", 'Ǭ', 508) as string;
			tempStore.H(tempTable, columns);
			npZ formatter = A.mD() as npZ;
			IScriptItem template = AppendValues(setColumns, nBk.y());
			ng<object> lastRow = new ng<object>();
			int count = 0;
			while (keys.Next())
			{
				// Holds only the latest row, which the single-row fallback needs because the
				// cursor is exhausted by then.
				lastRow.Clear();
				IScriptItem row = nBk.J(template);
				for (int j = 0; j < keys.GetColumnCount(); j++)
				{
					object value = keys.GetValue(j);
					lastRow.Add(value);
					row.xz(StringTools.jM(metadata[j].P()) as string, formatter.X(value) as string);
				}
				tempStore.K(tempTable, row);
				count++;
			}
			if (count == 0)
			{
				return new nBB(0);
			}
			if (count == 1)
			{
				tempStore.K(tempTable);
				return ExecuteForEachRow(keys, lastRow);
			}
			return RunQuery(EFX.m(eV(setColumns, metadata)), null);
		}
		finally
		{
			tempStore.D();
		}
	}

	/// <summary>
	/// Buffers pending first, then the remaining key rows, runs WA plus a WHERE clause for each row
	/// and sums the affected counts. Example: with 2 shared parameters and keys id=5, code=null, id
	/// is bound to new parameter 3 and the clause reads [code] IS NULL.
	/// </summary>
	private IResultCursor ExecuteForEachRow(IResultCursor keys, ng<object> pending)
	{
		ColumnDescription[] metadata = keys.GetMetadata();
		CloneableList<ERj> setColumns = ExcludeColumns(tY().Q().nt(), metadata);
		string statement = WA(setColumns);
		int num = 0;
		StatementParameterList parameters = l as StatementParameterList;
		ng<object[]> rows = new ng<object[]>();
		if (pending != null && pending.h() > 0)
		{
			rows.Add(pending.m());
		}
		while (keys.Next())
		{
			object[] row = new object[metadata.Length];
			for (int i = 0; i < row.Length; i++)
			{
				row[i] = keys.GetValue(i);
			}
			rows.Add(row);
		}
		for (int j = 0; j < rows.h(); j++)
		{
			EF eF = new EF(statement).l(" WHERE ");
			StatementParameterList rowParameters = new StatementParameterList();
			// Numbering restarts for each row, so new names follow the copied shared parameters
			// without gaps.
			int num2 = parameters.v() + 1;
			CloneableListEnumerator<StatementParameter> enumerator = parameters.g();
			try
			{
				while (enumerator.MoveNext())
				{
					rowParameters.Add(enumerator.i);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			object[] values = rows.Get(j);
			for (int i = 0; i < keys.GetColumnCount(); i++)
			{
				object value = values[i];
				if (i > 0)
				{
					eF.l(" AND ");
				}
				eF.l("[").l(metadata[i].P())
					.l("]");
				if (value == null)
				{
					eF.l(" IS NULL");
					continue;
				}
				int num3 = num2++;
				string text = num3.ToString();
				StatementParameter item = new StatementParameter(text, metadata[i].m(), value);
				rowParameters.Add(item);
				eF.l("=").l(TwoPartConcatProxy.B("@", text, '\u0004', 20));
			}
			IResultCursor result = RunQuery(EFX.m(nXk.Y<object>(eF, 796, '͑') as string), rowParameters);
			num += result.GetRowsAffected();
		}
		return new nBB(num);
	}
}
