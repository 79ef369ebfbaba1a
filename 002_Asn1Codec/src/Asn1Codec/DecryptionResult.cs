namespace Asn1Codec
{
	/// <summary>
	/// What the S/MIME signature check (Pkcs7VerifyStream) found for a signer: the digest
	/// algorithm name (M) and the message digest (l), the signer certificate (v), the
	/// S/MIME capabilities text (x) and the signature padding (u).
	/// </summary>
	internal sealed partial class DecryptionResult
	{
		internal object M;
		internal byte[] l;
		internal CertificateHolder v;
		internal object x;
		internal object u;
	}
}
