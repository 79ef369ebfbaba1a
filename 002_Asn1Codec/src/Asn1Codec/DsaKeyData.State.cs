namespace Asn1Codec
{
	internal sealed partial class DsaKeyData
	{
		// DSA parameter 'G', public value 'Y' and the text buffer (AesGcmCipher's state holder of three buffers).
		private AesGcmCipher.AesGcmDecryptor.GcmDecryptState ixj;
	}
}
