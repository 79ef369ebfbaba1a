using System.Web.UI;
namespace kwo170n
{
	internal sealed class ngT : nRC
	{
		public void kx(nna b)
		{
			this.W = b.YY(this.o);
		}

		public string o;

		public string W;
	}
}
