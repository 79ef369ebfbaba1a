/*
 * Answers a statement from rows kept in the connection's cache by table name. When the first
 * cached row lacks a column the statement names, preparation switches to a fallback that rewrites
 * the statement with a WHERE clause matching that row's key values. td then runs the rewritten
 * statement through the base class or wraps the cached rows in an nau cursor.
 */
using WelviVel;
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace kwo170n;

internal sealed class nQv : nQk
{
	[StructLayout(LayoutKind.Auto)]
	internal struct ach
	{
		internal string v;

		internal string g;

		internal bool W;

		internal int n;

		internal string S;
	}

	private CH.w fallback;

	public nQv()
	{
		fallback = new CH.w();
		fallback.o = false;
	}

	protected internal override void tn()
	{
		base.tn();
		tj();
		npw keyColumns = null;
		string tableName = (x == null) ? null : x.f();
		if (ddb != null && tableName != null)
		{
			string key = Http2ConnectionState.T<string>(tableName, 191, '\u0098');
			if (OrdinalKeyList.b<object, Hashtable>(ddb, key, 495, 'ǫ'))
			{
				keyColumns = ddb.e(key);
			}
		}
		EFC statement = R.a() as EFC;
		// Returns early, keeping the cached-row path, when R.a() is not an EFC, when nF() is
		// false, or when the cache yields no rows.
		if (statement == null || !statement.nF())
		{
			return;
		}
		ng<IScriptItem> rows = ReadCachedRows();
		if (rows == null || !(rows.h() > 0))
		{
			return;
		}
		IScriptItem firstRow = rows.Get(0);
		// If there are no key entries or the statement names no columns, execution falls through
		// to the throw that reports the table as missing from metadata.
		if (keyColumns != null && R.a().nt().v() > 0)
		{
			CloneableListEnumerator<ERj> enumerator = R.a().nt().g();
			try
			{
				while (enumerator.MoveNext())
				{
					ERj column = enumerator.i;
					if (firstRow.YY(column.f()) == null)
					{
						fallback.o = true;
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
			if (fallback.o)
			{
				EFX query = BuildLookupQuery(tableName, keyColumns, firstRow);
				nTw writer = nTw.P();
				statement.Wz(false);
				writer.S(statement);
				writer.xO(query.a().nU());
				X(EFX.m(writer.L()));
			}
			return;
		}
		throw new ua("", ProviderMessages.f("The table '{0}' was not found in the metadata database.", new object[] { tableName }) as string);
	}

	protected internal override IResultCursor td()
	{
		if (fallback.o)
		{
			return base.td();
		}
		// Without a cache an empty list is used; ReadCachedRows prefers the table's own row set
		// and uses cache.J() when there is no table name.
		ng<IScriptItem> rows = (A.E() != null) ? ReadCachedRows() : new ng<IScriptItem>();
		EFX query = (EFX)g();
		return new nau(rows, query.Q(), A, this);
	}

	private ng<IScriptItem> ReadCachedRows()
	{
		string tableName = (x == null) ? null : x.f();
		nju cache = A.E() as nju;
		if (cache == null)
		{
			return null;
		}
		if (x != null && !StringTools.jd(tableName))
		{
			return cache.v(tableName) as ng<IScriptItem>;
		}
		return cache.J() as ng<IScriptItem>;
	}

	/// <summary>
	/// Builds SELECT * with one equality per flagged key column, joined by AND. Values of int or
	/// long columns that parse as long, or are null, are written bare; other values are quoted with
	/// any single quotes doubled, so '42' gives [id] = 42 and it's gives 'it''s'.
	/// </summary>
	private static EFX BuildLookupQuery(string table, npw keyColumns, IScriptItem row)
	{
		EF eF = new EF();
		eF.l("SELECT * FROM [").l(table)
			.l("] WHERE ");
		bool flag = true;
		for (int i = 0; i < keyColumns.y(); i++)
		{
			if (!keyColumns.IL(i))
			{
				continue;
			}
			if (!flag)
			{
				eF.l(" AND ");
			}
			object name = keyColumns.jL(i);
			eF.l("[").l(name as string)
				.l("] = ");
			object type = nLj.O(keyColumns.jV(i));
			string value = row.YY((string)name) as string;
			bool numeric = type != null && ((Type)type == typeof(int) || (Type)type == typeof(long));
			if (numeric && (value == null || long.TryParse(value, out long _)))
			{
				eF.l(value);
			}
			else
			{
				eF.l("'").l(value == null ? null : value.Replace("'", "''")).l("'");
			}
			flag = false;
		}
		return EFX.m(nXk.Y<object>(eF, 538, 'ɗ') as string);
	}
}
