/*
 * Variant of the nQR flow whose SQL builders all return null, so D never stores a key-select query
 * in K and instead validates the statement. Its preparation skips column binding, and WM checks
 * R.Fw().D().
 */
using WelviVel;

namespace kwo170n;

internal sealed class nQg : nQR
{
	internal sealed class acg
	{
		internal DsaKeyComponents o;

		internal DsaKeyComponents W;

		internal int r;

		internal RSS h;

		internal acg()
		{
		}
	}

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
		if (R != null && R.Fw() != null && R.Fw().D() != null)
		{
			return true;
		}
		return false;
	}

	protected internal override string Wl(CloneableList<ERj> c)
	{
		return null;
	}

	protected internal override string eV(CloneableList<ERj> c, ColumnDescription[] n)
	{
		return null;
	}

	protected internal override string WA(CloneableList<ERj> c)
	{
		return null;
	}
}
