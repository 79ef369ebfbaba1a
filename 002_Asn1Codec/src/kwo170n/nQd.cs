/*
 * Executes statement R through A.mm() with tk(), parameters l and tt().
 */
using WelviVel;

namespace kwo170n;

internal sealed class nQd : nQk
{
	protected internal override IResultCursor Wh()
	{
		IObjectTreeNode executor = A.mm();
		ESa esa = new ESa(R, tk());
		return (executor as nvp).ExecuteQuery(esa, l, tt()) as IResultCursor;
	}
}
