namespace Asn1Codec
{
	internal partial class TeaDecryptor
	{
		/// <summary>
		/// TextCodec2's settings: the line length (S), the input and output bytes (G, O), the file
		/// name (j), whether it opened its input stream, its output stream or an output file (i, e,
		/// F), EncodeHash (U), Base64LineBreak (K), the file size (c), the file mode (R), the file
		/// format (W) and the URL unreserved characters (l).
		/// </summary>
		internal sealed class all
		{
			internal int S;
			internal byte[] O;
			internal byte[] G;
			internal string j;
			internal bool i;
			internal bool e;
			internal bool F;
			internal bool U;
			internal long c;
			internal int R;
			internal int W;
			internal string l;
			internal bool K;

			internal all()
			{
			}
		}
	}
}
