/*
 * Handles "CURRENT_DATE": kF reads one EHa from EHa.y() and returns a new EHa built from that
 * value's ys, yP and yn results, passed in that order.
 */
using System.Runtime.InteropServices;

namespace kwo170n
{
	public class CurrentDateFunction : nvi
	{
		[StructLayout(LayoutKind.Auto)]
		internal struct Entry
		{
			internal string Name;

			internal long Size;

			internal string Kind;

			internal string Path;
		}

		public CurrentDateFunction()
			: base("CURRENT_DATE", 5, 0, 0)
		{
		}

		public override object kF(object[] c)
		{
			T(c);
			// EHa.y() is called once, so all three parts passed to the constructor come from the
			// same value.
			object obj = EHa.y();
			object result = new EHa(((EHa)obj).ys(), ((EHa)obj).yP(), ((EHa)obj).yn());
			return result;
		}
	}
}
