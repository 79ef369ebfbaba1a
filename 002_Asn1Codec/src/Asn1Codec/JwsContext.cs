/*
 * Bundles one token's header, payload and signature; ResetAll calls into each of the three.
 */
namespace Asn1Codec
{
	internal sealed class JwsContext
	{
		public void ResetAll()
		{
			Header.GetJwkSetUrl();
			Payload.l();
			Signature.l();
		}

		public SigningAlgorithm Header = new SigningAlgorithm();

		public ByteBuffer3 Payload = new ByteBuffer3();

		public ByteBuffer3 Signature = new ByteBuffer3();
	}
}
