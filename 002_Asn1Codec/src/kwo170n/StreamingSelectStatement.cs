/*
 * A select that runs directly on the connection. During preparation it adds column metadata,
 * rewrites the query in tG and kV, and publishes results through a shared nju. tn looks up table
 * columns from the first nQu in the connection chain. ExecuteSourceQuery passes tk() to the
 * statement and tt() as maxRows.
 */
using System;

namespace kwo170n
{

internal class StreamingSelectStatement : SelectStatement
{

internal StatementTable targetTable;
internal string exportProvider;

protected internal override void tn()
{
	base.tn();

	if (R.a() != null || R.Z() != null || R.FF() != null || R.O() != null || R.Fw() != null || R.Fj() != null)
	{
		new nLv(A).O(R);

		IObjectTreeNode connection = A.mm();
		ColumnDescription[] columns = null;
		// The chain is walked with GetNext until the first nQu is found. Lookup errors are
		// ignored, which leaves columns null for nLL.
		while (connection != null)
		{
			if (connection is nQu)
			{
				try
				{
					nQu provider = new nQu(null);
					provider.SetConnection(A);
					StatementTable table = R.Q().nk() as StatementTable;
					if (table != null)
					{
						columns = (ColumnDescription[])provider.GetColumns(table.y(), table.v(), table.f());
					}
				}
				catch (Exception)
				{
				}
				break;
			}
			connection = ((nvp)connection).GetNext();
		}

		new nLL(columns).O(R);
	}
}

protected internal override void tq()
{
	base.tq();
	if (R.a() != null && R.a().nV().v() > 0 && !ProcessOptions.A.i(OptionKey.Fa))
	{
		nvB.w(402);
	}
}

protected internal override IResultCursor tl(IResultCursor c)
{
	c = base.tl(c);
	// An nju already held by A is reused so that results accumulate in it; a new one is created
	// and registered only when none exists.
	nju results = (nju)A.E();
	if (results == null)
	{
		results = new nju(A, x, R);
		A.PM(results);
	}
	results.D(c);
	return c;
}

protected internal override IResultCursor ExecuteSourceQuery()
{
	nvp connection = (nvp)A.mm();
	ESa statement = new ESa(R, tk());
	int maxRows = tt();
	return connection.ExecuteQuery(statement, l, maxRows) as IResultCursor;
}

public override bool tG()
{
	bool updateTables = false;
	if (R.a() != null)
	{
		Egp.S(R.a());
	}
	if (R.a() != null)
	{
		Edp.u(R.a().nt());
	}

	// A literal of kind F that fails S(true) sets F to 2. A literal that passes the EwT.t check
	// instead has the statement rebuilt with xO(null), which marks the tables for update.
	if (!A.w() && ProcessOptions.A.f(OptionKey.Y, true) && R.a() != null && R.a().nU() != null && R.a().nU().np())
	{
		ICopyable source = R.a().nU().nn();
		if (((SqlLiteral)source).J() == SqlLiteralKind.F && !((SqlLiteral)source).S(true))
		{
			F = 2;
		}
		else if (EwT.t<object, object>(source as SqlLiteral, true, 866, 863))
		{
			nTw builder = (nTw)nTw.P();
			builder.S(R.a());
			builder.xO(null);
			X(EFX.m(builder.L()));
			updateTables = true;
		}
	}

	ISqlVisitable previous = R.Q();

	// kV may replace R's query part, and a different object afterwards triggers E() and a true
	// result.
	kV(R);
	if ((object)((object)previous as ERE) != (object)R.Q())
	{
		updateTables = true;
		E();
	}
	updateTables |= base.tG();

	return updateTables;
}

public override void kV(EFX c)
{
	base.kV(c);
	try
	{
		// Resolution runs only when OptionKey.FC is on and x has an f() value. Any failure is
		// logged at level 2, and the query is kept as it was.
		if (!A.w() && ProcessOptions.A.f(OptionKey.FC, false) && x != null && !StringTools.jd(x.f()))
		{
			EFX resolved = (EFX)nLw.T(c, this);
			if (!EwT.t<object, object>(resolved, c, 7, 58))
			{
				c.Q().Wd(resolved.Q().nt());
			}
		}
	}
	catch (Exception ex)
	{
		A.et(ProviderLogMessages.E("Warning: {0}", new object[] { StringTools.FK(ex) }), 2);
	}
}
}
}
