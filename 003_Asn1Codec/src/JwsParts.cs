/*
 * Groups the header, payload and signature of one JWS message. ResetParts clears the payload and
 * signature, and calls GetJwkSetUrl on the header.
 */
namespace Asn1Codec
{
	internal sealed class JwsParts
	{
		public SigningAlgorithm Header = new SigningAlgorithm();
		public ByteBuffer2 Payload = new ByteBuffer2();
		public ByteBuffer2 Signature = new ByteBuffer2();

		public void ResetParts()
		{
			Header.GetJwkSetUrl();
			Payload.Clear();
			Signature.Clear();
		}
	}
}
