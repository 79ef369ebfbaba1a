/*
 * Writes archive bytes to an Rja and keeps named marks for going back. zs stores a name in Q and
 * the value of D() in W at the same index. zh searches from the newest mark, passes the stored
 * value to u, and saves the prior D() in o so that zd can return to it. FHC uses this to fill in
 * headers after the data.
 */
using System.Runtime.InteropServices;

namespace kwo170n
{
	internal sealed class FHu : IArchiveOutput
	{
		[StructLayout(LayoutKind.Auto)]
		internal struct a
		{
			internal nkH r;
			internal nkH C;
		}

		private bool closeFile;
		
		internal long o;
		
		internal ObjectVector Q;
		
		internal ObjectVector W;
		
		private nkS.abw target;
		public void zj(bool value)
		{
			closeFile = value;
		}
		public FHu(Rja file)
		{
			target = new nkS.abw();
			closeFile = false;
			o = 0L;
			Q = new ObjectVector();
			W = new ObjectVector();
			target.T = (Rja) file;
		}
		public void YU(byte[] buffer, int offset, int count)
		{
			target.T.S(buffer, offset, count);
		}
		public void zb(int value)
		{
			target.T.S(value);
		}
		public void zq()
		{
			// nothing to do
		}
		public void zG()
		{
			try
			{
				// Passes the current D() to X, and in finally calls r() only when zj(true) was
				// set.
				target.T.X(target.T.D());
			}
			finally
			{
				
				if (closeFile)
				{
					target.T.r();
				}
			}
		}
		public void zs(string name)
		{
			ListAddProxy.R<object, System.Collections.ArrayList>(Q, name, 162, 193);
			W.Add((object) target.T.D());
		}
		public bool zh(string name)
		{
			o = target.T.D();
			// find offset for entry
			for (int i = Q.v() - 1; i >= 0; i--)
			{
				if (StringEqualsProxy.Q<string, string>((string) Q.r(i), name, 122, 64))
				{
					target.T.u((long) W.r(i));
					return true;
				}
			}
			return false;
		}
		public void r()
		{
			target.T.X(target.T.D());
		}
		public void zd()
		{
			target.T.u(o);
		}
		public bool zj()
		{
			bool value = false;
			return value;
		}
	}
}
