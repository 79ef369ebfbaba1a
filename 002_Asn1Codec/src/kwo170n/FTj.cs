/*
 * Abstract FTT subtype whose two virtual callbacks stay empty until a subclass overrides them.
 */
using System.Runtime.InteropServices;
namespace kwo170n
{
	[ComVisible(false)]
	internal abstract class FTj : FTT
	{
		public virtual void ol(int b, string c)
		{
		}

		public virtual void ox(long b, int c)
		{
		}

		protected FTj()
		{
		}
	}
}
