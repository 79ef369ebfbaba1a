using System.Security.Cryptography;

namespace Asn1Codec
{
	internal partial class RevocationKeyPacket
	{
		/// <summary>
		/// Settings of an elliptic-curve algorithm: J raw (r || s) signatures rather than DER,
		/// P the HMAC algorithm index, y the cipher padding, i the KDF shared info.
		/// </summary>
		internal sealed class EcAlgorithmSettings
		{
			internal bool J;

			internal int P;

			internal PaddingMode y;

			internal byte[] i;
		}
	}
}
