namespace Asn1Codec
{
	/// <summary>
	/// The base of a public symmetric cipher component of BlockCipher.cs, as CipherBase3 is of SymmetricCipher.
	/// Its callers use no member of it.
	/// </summary>
	public class CipherEngineBase
	{
	}
}
