/*
 * Base for select statements that either serve rows from cache, store fresh results into cache,
 * cache the referenced tables and query the cached copies, or run the source query directly. xA
 * chooses the cache mode before the base setup runs. tn rejects table auto-caching when
 * OptionKey.RC has no entries, and td dispatches on the chosen mode. Subclasses supply
 * ExecuteSourceQuery for the direct paths.
 */
using System;

namespace kwo170n
{

internal abstract class SelectStatement : nLX
{

public const int CacheModeDefault = 0;
public const int CacheModeBypass = 1;
public const int CacheModeAutoCacheTables = 2;
public const int CacheModeCacheQueryResult = 3;

/// <summary>
/// Holds one of the CacheMode constants. A non-zero value set before xA, for example through
/// SetCacheMode, stops xA from choosing a mode itself.
/// </summary>
protected internal int cacheMode = 0;

protected internal abstract IResultCursor ExecuteSourceQuery();

public override void xA(nvL connection, EFX statement, int executionMode)
{
	// Example: with cacheMode 0, autocache on and no Fj() value, a statement with a non-null a()
	// and CacheQueryResult off gets mode 2; otherwise it gets mode 3.
	bool skipAutoCache = cacheMode != 0 || !connection.m("autocache", false) || statement.Fj() != null;
	if (!skipAutoCache)
	{
		cacheMode = CacheModeCacheQueryResult;
		bool cacheResult = statement.a() == null || connection.m("CacheQueryResult", false);
		if (!cacheResult)
		{
			cacheMode = CacheModeAutoCacheTables;
		}
	}
	base.xA(connection, statement, executionMode);
}

public void SetCacheMode(int mode)
{
	cacheMode = mode;
}

protected internal override void to()
{
	if (A == null)
	{
		throw nvB.w(240);
	}
	if (!A.a())
	{
		throw nvB.w(201);
	}
}

/// <summary>
/// Table auto-caching fails fast when the provider reports no entries for OptionKey.RC, before any work
/// is done. The message is logged and then thrown.
/// </summary>
protected internal override void tn()
{
	if (cacheMode == CacheModeAutoCacheTables && ProcessOptions.A.i(OptionKey.RC, new string[0]).Length == 0)
	{
		A.et(ProviderMessages.f("Auto Cache is not supported in this provider unless you also set CacheQueryResult. This is because incremental updates are not possible.", new object[0]), 1);
		throw new ua("SelectStatement", "Auto Cache is not supported in this provider unless you also set CacheQueryResult. This is because incremental updates are not possible.");
	}
	base.tn();
}

protected internal override IResultCursor td()
{
	EFX query;
	IResultCursor result;
	// Both checks return an empty nau built from the query, so neither the source nor the cache is
	// touched.
	if (ColumnFlagBits.K(F) && !ProcessOptions.A.f(OptionKey.Qw, false))
	{
		query = BuildQuery();
		return new nau(new ng<IScriptItem>(), query.Q(), A, this);
	}
	if (dcz)
	{
		query = BuildQuery();
		return new nau(new ng<IScriptItem>(), query.Q(), A, this);
	}
	if (cacheMode != CacheModeBypass && CanReadFromCache())
	{
		// A failed cache read is logged at level 1, and execution continues through the remaining
		// branches.
		try
		{
			return ReadFromCache();
		}
		catch (Exception ex)
		{
			A.et(ProviderLogMessages.E("Cache failed: {0}", new object[] { StringTools.FK(ex) }), 1);
		}
	}
	// Unless OptionKey.RZ is set, a source that passes the StringEqualsProxy.Q check yields one
	// synthetic row with column X, built with BuildQuery in "Disable" mode.
	if (!ProcessOptions.A.f(OptionKey.RZ, false) && R.a() != null && StringEqualsProxy.Q<string, string>(((ERE)R.a()).E(), "", 579, 633))
	{
		ng<IScriptItem> rows = new ng<IScriptItem>();
		IScriptItem row = (IScriptItem)nBk.y();
		row.xz("X", "X");
		rows.Add(row);
		query = BuildQuery("Disable");
		result = new nHY(new nau(rows, query.Q(), A, this), query.Q(), A);
	}
	else if (cacheMode == CacheModeCacheQueryResult)
	{
		IResultCursor data = ExecuteSourceQuery();
		// Results are cached unless the query part is an EFZ that Edd.T accepts, and StoreInCache
		// may still return the data unwrapped.
		if (!(R.Q() is EFZ) || !Edd.T((EFZ)R.a()))
		{
			data = StoreInCache(A.mE().ddt, data);
		}
		result = data;
	}
	else if (cacheMode == CacheModeAutoCacheTables)
	{
		// Mode 2 first refreshes a cached copy of each referenced table, then rewrites the
		// statement so it reads those copies.
		CloneableList<StatementTable> tables = (CloneableList<StatementTable>)Egp.g(R.Q());
		CacheTables(tables);

		nHH cacheQuery = new nHH();
		EFX cacheStatement = (EFX)R.nY();
		niL rowInfo = (niL)niL.f(A.Pe(false));
		int tableCount = tables.v();
		nn<string, string> columnMap = new nn<string, string>();
		EdL records = new EdL();
		for (int i = 0; i < tableCount; i++)
		{
			StatementTable table = (StatementTable)tables.u(i);
			npw columns = (npw)nLj.L((IConnectionInfo)A, table.y(), table.v(), table.f());
			int columnCount = columns.y();
			for (int j = 0; j < columnCount; j++)
			{
				ColumnDescription column = (ColumnDescription)columns.P(j);
				// Each source column is mapped to its cache column name under a key made from the
				// table name and the bracketed column name. It is also recorded in records, so
				// records.O can rewrite cacheStatement.
				string cacheColumn = (string)nHQ.S(columnMap, table, column.P(), rowInfo.T, !rowInfo.D);
				string key = (string)StringTools.Kb(FL.t<string, string, string, string>(table.L(), "[", column.P(), "]", 362, 'ľ'));
				columnMap.t(key, cacheColumn);
				records.v(table.y(), table.v(), table.f(), column.P());
				records.b(table.y(), table.v(), table.f(), column.P(), cacheColumn);
			}
		}
		records.O(cacheStatement);

		Edv edv = new Edv();
		edv.E(1);
		edv.O(cacheStatement);
		cacheQuery.xA(A, cacheStatement, 1);
		cacheQuery.O(A.N(false));
		result = cacheQuery.tA(l);
	}
	else
	{
		result = ExecuteSourceQuery();
	}
	return result;
}

public override void kV(EFX c)
{
	base.kV(c);
}

/// <summary>
/// Builds a caching statement over the tables with CacheTolerance defaulting to 600. When
/// StringTools.jd holds for both pM and pJ, each is filled by its own A.mE().wF() call.
/// </summary>
private void CacheTables(CloneableList<StatementTable> tables)
{
	EFi source = new EFi((njv)null);
	source.u(tables);
	nQQ cacheStatement = new nQQ();
	cacheStatement.xA(A, new EFX((ERE)source), 1);
	cacheStatement.c = A.N("CacheTolerance", 600);
	if (StringTools.jd(cacheStatement.R.pM) && StringTools.jd(cacheStatement.R.pJ))
	{
		cacheStatement.R.pJ = A.mE().wF();
		cacheStatement.R.pM = A.mE().wF();
	}
	cacheStatement.tA(new StatementParameterList());
}

/// <summary>
/// Wraps data so that cache.m receives rows as they are read and cache.P receives the completion
/// outcome. Data passes through unchanged when there is no cache, no R.a() value, or a name that
/// fails the StringTools.jd check.
/// </summary>
protected internal IResultCursor StoreInCache(nuT cache, IResultCursor data)
{
	IResultCursor result;
	if (cache != null && R.a() != null && !StringTools.jd(((ERE)R.a()).E()))
	{
		string name = nwZ.w(((ERE)R.a()).E()) as string;
		EFZ cacheTable = new EFZ((njv)null);
		EFX source = (EFX)nLw.T(R, this);
		cacheTable.Wd((CloneableList<ERj>)source.a().nt().nY());
		cacheTable.Wh(new StatementTable(name));
		EFX cacheStatement = new EFX((string)null, (ERE)cacheTable, EgZ.y);
		ColumnDescription[] metadata = (ColumnDescription[])data.GetMetadata();
		// Metadata is bound to the cache statement's columns by index, so both must be in the same
		// order.
		for (int i = 0; i < metadata.Length; i++)
		{
			ERj column = (ERj)cacheStatement.a().nt().u(i);
			column.K(new BoundColumnInfo(metadata[i]));
		}

		bool isProtected = cache.N().b;
		bool isLocal = cache.N().w;
		bool protect = cache.N().dmd;
		if (isProtected)
		{
			cache.i(new StatementTable(name));
		}
		cache.S(new StatementTable(name), cacheStatement.Q(), metadata, protect, isLocal);
		try
		{
			result = new nai(data, rows => cache.m(rows), success => cache.P(success));
		}
		catch (Exception)
		{
			// cache.P receives false, the same outcome the wrapper would report on failure, and
			// the unwrapped data is returned.
			cache.P(false);
			result = data;
		}
	}
	else
	{
		result = data;
	}
	return result;
}

protected internal IResultCursor ReadFromCache()
{
	nHk cacheManager = (nHk)A.mE();
	object reader = cacheManager.ddv;
	return (reader as nHR).C(this) as IResultCursor;
}

protected internal EFX BuildQuery()
{
	EFX query = BuildQuery(null);
	return query;
}

protected internal EFX BuildQuery(string mode)
{
	// tj runs first. When the first column has no a() value and the target table has an f() value,
	// the source columns are expanded into the query through nwu.
	tj();
	EFX query = R;
	CloneableList<ERj> columns = (CloneableList<ERj>)R.Q().nt();
	if (R.a() != null && R.a().Q())
	{
		query = (EFX)nLw.T(R, this);
	}
	if (columns.v() > 0 && columns.u(0).a() == null)
	{
		StatementTable table = x as StatementTable;
		if (table == null)
		{
			table = new StatementTable("");
		}
		if (table.f() != null)
		{
			njE source = new njE(A);
			source.r(mode);
			source.v(R, ddb);
			nwu sourceColumns = new nwu(A, (nHT)source, table.y(), table.v(), table.f(), ddb);
			query.Q().WG(sourceColumns);
		}
	}
	return query;
}

protected internal bool CanReadFromCache()
{
	bool offline = A.m("offline", false);
	nHk cacheManager = (nHk)A.mE();
	// Reading from cache needs a cache reader, an online connection, no ColumnFlagBits.K flag on
	// F, and no entries in R.a().nV().
	bool canRead = cacheManager.ddv != null && !offline && !ColumnFlagBits.K(F) && !(R.a().nV().v() > 0);
	return canRead;
}
}
}
