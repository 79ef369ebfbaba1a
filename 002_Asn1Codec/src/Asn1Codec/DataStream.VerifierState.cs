namespace Asn1Codec
{
	internal partial class DataStream
	{
		/// <summary>
		/// The state of Pkcs7VerifyStream: the attribute sink (D) and chunk sink (J), the
		/// certificate lists (y, u), the hashes of the signed part (i md5, C sha1, S sha-256, V
		/// sha-384), the parse phase (G), the base64 decoder (h), the pending count (W) and
		/// carried bytes (P), the results (N digest name, k capabilities, t padding) and the flags
		/// (m, E, O, F).
		/// </summary>
		internal sealed class VerifierState
		{
			internal AttributeCollector D;
			internal CursorSource J;
			internal EntryList y;
			internal EntryList u;
			internal System.Security.Cryptography.HashAlgorithm i;
			internal System.Security.Cryptography.HashAlgorithm C;
			internal System.Security.Cryptography.HashAlgorithm S;
			internal System.Security.Cryptography.HashAlgorithm V;
			internal int G;
			internal Base64Decoder h;
			internal int W;
			internal byte[] P;
			internal string N;
			internal string k;
			internal string t;
			internal bool m;
			internal bool E;
			internal bool O;
			internal bool F;
		}
	}
}
