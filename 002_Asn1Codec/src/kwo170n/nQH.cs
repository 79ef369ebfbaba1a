/*
 * Executes its statement R through A.mm(), passing parameters l and F.
 */
using WelviVel;

namespace kwo170n;

internal sealed class nQH : nLX
{
	protected internal override IResultCursor td()
	{
		ESa esa = new ESa(R, dcy);
		return A.mm().ExecuteQuery(esa, l, F) as IResultCursor;
	}
}
