/*
 * Base for client mechanisms: each cj builds a response text, and T holds an encoding mode that
 * subclasses apply when it is not -1.
 */
using System.Globalization;

namespace kwo170n
{
	internal abstract class SaslMechanism
	{
		internal string s;

		internal string U;

		internal string n;

		protected internal int T = -1;

		public abstract string cj(string user, string password, string authorizationId);

		public int K()
		{
			return this.T;
		}

		public void a(int b)
		{
			this.T = b;
		}

		internal static long r<T0>(T0 value, NumberStyles style, int selector, short seed) where T0 : class
		{
			return long.Parse((string)(object)value, style);
		}
	}
}
