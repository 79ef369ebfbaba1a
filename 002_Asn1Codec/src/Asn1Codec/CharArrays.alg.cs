namespace Asn1Codec
{
	internal static partial class CharArrays
	{
		/// <summary>
		/// Plain field holder with a no-argument constructor; SmtpMailer keeps part of its
		/// settings in one.
		/// </summary>
		internal sealed class alg
		{
			internal bool G;
			internal bool n;
			internal bool A;
			internal string j;
			internal string u;
			internal string y;
			internal bool X;
			internal string m;
			internal string I;
			internal int C;
			internal IHintSink W;
			internal string q;
			internal bool L;
			internal string p;
			internal string O;

			internal alg()
			{
			}
		}
	}
}
