using System.Security.Principal;
using kwo170n;
namespace kwo170n
{
	/// <summary>
	/// Two parallel lookups from byte keys to byte values, with keys and values sharing positions
	/// in paired lists.
	/// </summary>
	internal sealed class Rdk
	{
		private ObjectVector a;

		private ObjectVector h;

		private RTp.ain G;

		/// <summary>
		/// Linear search returning the value at the first matching key, or null when nothing
		/// matches. A repeated key never replaces the earlier one.
		/// </summary>
		private static byte[] f(byte[] _, ObjectVector _0, ObjectVector _1)
		{
			for (int i = 0; i < _0.v(); i++)
			{
				if (ByteArrayBuilder.r(_, (byte[])_0.i(i)))
				{
					return (byte[])_1.i(i);
				}
			}
			return null;
		}

		internal void w(byte[] _, byte[] _0)
		{
			G.Y.u(_);
			a.u(_0);
		}

		internal byte[] K(byte[] _)
		{
			return f(_, G.Y, a);
		}

		internal void Q(byte[] _, byte[] _0)
		{
			G.v.u(_);
			h.u(_0);
		}

		internal byte[] u(byte[] _)
		{
			return f(_, G.v, h);
		}

		public Rdk()
		{
			G = new RTp.ain();
			G.Y = new ObjectVector();
			a = new ObjectVector();
			G.v = new ObjectVector();
			h = new ObjectVector();
		}
	}
}
