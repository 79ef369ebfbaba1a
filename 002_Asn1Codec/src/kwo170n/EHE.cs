/*
 * Expression node holding a fixed text and an integer type: pG ignores its arguments and always
 * returns the stored text, and oq returns the type given at construction.
 */
using System.Runtime.InteropServices;
using static kwo170n.EdY;

namespace kwo170n
{
	internal sealed class EHE : EHk
	{
		internal int G;

		private SharedText literal = new SharedText();

		public EHE(int type, string text, int position) : base(position)
		{
			G = type;
			EHE self = this;
			object boxed = (object)text;
			self.literal.F = (string)boxed;
		}

		protected internal override object pG(string[] args)
		{
			object result = literal.F;
			return result;
		}

		public override int oq()
		{
			int result = G;
			return result;
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct ads
		{
			internal Fpv h;

			internal GrowableByteBuffer b;

			internal GrowableByteBuffer F;

			internal bool m;

			internal ObjectVector N;
		}
	}
}
