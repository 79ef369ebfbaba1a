/*
 * Handles "ATAN2" by delegation: the constructor stores a new Atn2Function in a private Fka.akh
 * holder's S field, and kF forwards the whole argument array to it.
 */
using System;

namespace kwo170n
{
	public class Atan2Function : nvi
	{
		internal sealed class State
		{
			internal int Index;

			internal StreamWrapperBase Row;

			internal FSp Source;

			internal string Name;

			internal bool Done;
		}

		private Fka.akh inner = new Fka.akh();

		public Atan2Function()
			: base("ATAN2", 8, 2, 2)
		{
			Atan2Function function = this;
			object obj = new Atn2Function();
			function.inner.S = (obj as Atn2Function);
		}

		public override object kF(object[] c)
		{
			// T(c) is not called here because Atn2Function.kF calls it on the same array.
			object result = this.inner.S.kF(c);
			return result;
		}
	}
}
