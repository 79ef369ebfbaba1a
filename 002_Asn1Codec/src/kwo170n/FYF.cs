/*
 * Supplies empty virtual implementations of the ICalDavEvents callbacks, so a subclass overrides
 * only the events it handles. It also holds a small nested data class and a generic
 * string-equality helper that runs only for one pair of short arguments.
 */
namespace kwo170n
{
	using System;

	internal abstract class FYF : ICalDavEvents
	{
		internal sealed class y
		{
			internal string h;

			internal string b;

			internal bool F;

			internal int m;
		}

		/// <summary>
		/// Every callback in this class has an empty body, so any event a subclass does not
		/// override is ignored.
		/// </summary>
		public virtual void qs(int b, string c)
		{
		}

		public virtual void Yh(string b, int c, string e)
		{
		}

		public virtual void qh(int b, string c)
		{
		}

		public virtual void lAc(int b)
		{
		}

		public virtual void qM(int b, string c)
		{
		}

		public virtual void eI(string b, string c, string e, string f)
		{
		}

		public virtual void qF(string b, string c)
		{
		}

		public virtual void qV(string b, string c)
		{
		}

		public virtual void YM(int b, string c, string e)
		{
		}

		public virtual void qz(string b, bool[] c)
		{
		}

		public virtual void lx(string b, string c, string e, string f, string h, bool j)
		{
		}

		public virtual void lz(byte[] b, string c, string e, string f, bool[] h)
		{
		}

		public virtual void lAI(string b)
		{
		}

		public virtual void lAR(int b)
		{
		}

		public virtual void YF(string b, int c, string e)
		{
		}

		public virtual void eR(int b, long c, int e, byte[] f)
		{
		}
        /// <summary>
        /// Compares b and c as strings using e, but only when f ^ h is 55; otherwise it returns
        /// false without comparing. Example: f = 50 and h = 5 give 50 ^ 5 = 55, so the comparison
        /// runs. b must then be a non-null string, or the cast or the Equals call throws.
        /// </summary>
        internal static bool d<T0, T1>(T1 b, T0 c, System.StringComparison e, short f, short h) where T0 : class where T1 : class
        {
            bool l = default;

            // The loop condition holds only at j = 0 when f ^ h is 55, so the body runs at most
            // once and returns straight away.
            int j; for (j = 0;
                            (f ^ h) - 55 == j;
                            j++)
            {
                l = ((string)(object)b).Equals((string)(object)c, e); return l;
            }
            return l;
        }
    }
}
