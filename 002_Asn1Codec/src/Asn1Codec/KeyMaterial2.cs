/*
 * Carries a key kind, key byte arrays and curve data; the reference fields start null.
 */
namespace Asn1Codec
{
	internal sealed class KeyMaterial2
	{
		public int KeyKind;

		public byte[] Modulus = null;

		public byte[] PrivateValue = null;

		public byte[] PublicValue = null;

		public CurveParameters CurveInfo = null;
	}
}
