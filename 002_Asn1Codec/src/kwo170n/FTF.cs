/*
 * Provides an abstract base whose virtual methods all have empty bodies, so a subclass overrides
 * only the methods it needs.
 */
namespace kwo170n
{
	internal abstract class FTF : FTR
	{
		public virtual void z(byte[] b, string c, string e, string f, int h, int j)
		{
		}

		public virtual void lF(byte[] b, string c, string e, string f, bool h)
		{
		}

		public virtual void nM(int b, string c)
		{
		}

		public virtual void eA(string b, int c, string e, int f)
		{
		}

		public virtual void zM(string b)
		{
		}

		/// <summary>
		/// Protected, so only subclasses can create instances.
		/// </summary>
		protected FTF()
		{
		}
	}
}
