namespace Asn1Codec
{
	/// <summary>
	/// The base of the public ChaCha20 component BinaryCodec, as CipherBase4 is of
	/// SymmetricCipher5. Its callers use no member of it.
	/// </summary>
	public class EngineBase
	{
	}
}
