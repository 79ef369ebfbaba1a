namespace Asn1Codec
{
	internal static partial class ByteSource
	{
		/// <summary>
		/// A decrypting stream's source (E), the count of plaintext bytes in its buffer (cjh), the
		/// length of the held-back final block (J) and the transform's input block size (K).
		/// </summary>
		internal sealed class StreamState
		{
			internal StreamAdapter E;
			internal int cjh;
			internal int J;
			internal int K;
		}
	}
}
