/*
 * Handles the DELETE form of the key-based flow in nQR. It reuses the inherited key selection and
 * execution but supplies DELETE text, and its preparation leaves out the column binding step that
 * the base class performs.
 */
using WelviVel;

namespace kwo170n;

internal sealed class nQF : nQR
{
	protected internal override void tn()
	{
		E();
		if (tG())
		{
			x = g();
		}
		if (!A.w())
		{
			D();
		}
	}

	protected internal override bool WM()
	{
		if (R != null && R.O() != null && R.O().K() != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Builds the set-based DELETE for the temp-table path. c is not used; n (the key cursor's
	/// metadata) gives the bracketed column list read from the temp table, whose name is derived
	/// from the target table name and "#TEMP".
	/// </summary>
	protected internal override string eV(CloneableList<ERj> c, ColumnDescription[] n)
	{
		EF eF = new EF();
		int num = 0;
		foreach (ColumnDescription column in n)
		{
			if (num++ > 0)
			{
				eF.l(", ");
			}
			eF.l("[").l(column.P())
				.l("]");
		}
		string text = nXk.Y<object>(eF, 923, 'ϖ') as string;
		eF.j(0);
		nTw writer = nTw.P();
		string target = writer.qq(x) as string;
		string tempTable = writer.qq(new StatementTable(x.y(), x.v(), TwoPartConcatProxy.B(x.f(), "#TEMP", 'Ϛ', 970))) as string;
		eF.l("DELETE FROM ").l(target)
			.l(" WHERE EXISTS")
			.l(" (SELECT ")
			.l(text)
			.l(" FROM ")
			.l(tempTable)
			.l(")");
		return eF.ToString();
	}

	/// <summary>
	/// Returns the bare DELETE on the target; ExecuteForEachRow adds a WHERE clause for each key
	/// row.
	/// </summary>
	protected internal override string WA(CloneableList<ERj> c)
	{
		nTw writer = nTw.P();
		string target = writer.qq(x) as string;
		EF eF = new EF();
		eF.l("DELETE FROM ").l(target);
		return nXk.Y<object>(eF, 319, 'Ų') as string;
	}
}
