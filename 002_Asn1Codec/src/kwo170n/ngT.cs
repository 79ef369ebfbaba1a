/*
 * Records the value of column o from each item into W.
 */
using System.Web.UI;
namespace kwo170n
{
	internal sealed class ngT : IItemCallback
	{
		public void kx(IScriptItem b)
		{
			// Each call overwrites W, so after several items W holds the last one's value.
			this.W = b.YY(this.o);
		}

		public string o;

		public string W;
	}
}
