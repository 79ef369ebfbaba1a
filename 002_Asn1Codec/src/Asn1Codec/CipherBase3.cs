namespace Asn1Codec
{
	/// <summary>
	/// The base of the public symmetric cipher components (SymmetricCipher, SymmetricCipherWrapper2).
	/// Their callers use no member of it.
	/// </summary>
	public class CipherBase3
	{
	}
}
