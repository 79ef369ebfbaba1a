namespace Asn1Codec
{
	/// <summary>
	/// The base of the public symmetric cipher component BlockCipher3 (BlockCipher3.cs), as CipherBase3 is of
	/// SymmetricCipher. Its callers use no member of it.
	/// </summary>
	public class CipherBase5
	{
	}
}
