/*
 * Declares empty overridable hooks, plus a static helper that asks a DbProviderFactory for a
 * parameter by walking a state loop whose next states come from lookup tables.
 */
using System.Data;
using System.Data.Common;

#nullable disable
namespace kwo170n;

internal abstract class Fwu : Fwi
{
	public virtual void qn(int b, string c)
	{
	}

	public virtual void ee(long b, int c, int e, bool[] f)
	{
	}

	public virtual void qo(string b, bool c)
	{
	}

	public virtual void lAA(string b)
	{
	}

	internal static DbParameter T<T0>(T0 factory, int key, char seed) where T0 : DbProviderFactory
	{
		IDbDataParameter dbDataParameter = null;
		int counter = 0;
		int state = 7;
		while (true)
		{
			switch (state)
			{
			case 7:
				counter = 0;
				state = 1;
				break;
			case 1:
				// The first test uses counter 0, so it passes only when seed XOR key equals 99;
				// otherwise state 3 leaves the result null.
				state = (((seed ^ key) - 99 ^ counter) == 0) ? npL.P[180] - 17977 : 3;
				break;
			case 3:
				dbDataParameter = null;
				state = 6;
				break;
			case 2:
				state = 6;
				break;
			case 8:
				dbDataParameter = factory.CreateParameter();
				state = Mj.Du[432];
				break;
			case 4:
			case 6:
				counter++;
				state = nBY.o[207] - 445;
				break;
			case 0:
				state = nBY.o[207] - 445;
				break;
			case 5:
				state = npL.P[480] - 60607;
				break;
			case 10:
				// The as cast yields null when no parameter was created.
				return dbDataParameter as DbParameter;
			default:
				state = 7;
				break;
			}
		}
	}
}
