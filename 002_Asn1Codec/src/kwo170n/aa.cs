using System.Text;

namespace kwo170n
{
	internal class aa
	{
		/// <summary>
		/// The state of Rpk: its texts, its output buffer, its writer and reader, and whether it
		/// closes its output.
		/// </summary>
		internal sealed class u
		{
			internal string D;

			internal StringBuilder A;

			internal string cfw;

			internal string X;

			internal bool e;

			internal JsonWriterState K;

			internal Asn1Codec.JsonTreeReader F;
		}
	}
}
