/*
 * Byte-array carrier for the key values passed into ImportParameters and returned by
 * ExportParameters; unset fields stay null.
 */
namespace Asn1Codec
{
	internal sealed class ElGamalParameters
	{
		public ElGamalParameters()
		{
		}

		public byte[] Modulus = null;

		public byte[] Generator = null;

		public byte[] PublicKey = null;

		public byte[] PrivateKey = null;
	}
}
