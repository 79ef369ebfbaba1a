/*
 * Runs a statement against cached rows. Preparation creates the njE handler o and lets the
 * statement configure it through WG, and execution wraps cache.J() in an nau cursor.
 */
using WelviVel;

namespace kwo170n;

internal sealed class nQS : nLX
{
	protected internal override void tn()
	{
		base.tn();
		o = new njE(A);
		o.v(R, (ng<IScriptItem>)null);
		EFC statement = R.a() as EFC;
		nwu context = new nwu(A, (nHT)o, (string)null, (string)null, (string)null, (nn<string, npw>)null);
		statement.WG(context);
	}

	protected internal override IResultCursor td()
	{
		nju cache = A.E() as nju;
		if (cache == null)
		{
			return new nTM();
		}
		return new nau(cache.J() as ng<IScriptItem>, R.Q(), A, this);
	}
}
