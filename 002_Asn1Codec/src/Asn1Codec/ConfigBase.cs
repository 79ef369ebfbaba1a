namespace Asn1Codec
{
	/// <summary>
	/// The base of the public cipher component CipherSettings, as CipherBase4 is of
	/// SymmetricCipher5. Its callers use no member of it.
	/// </summary>
	public class ConfigBase
	{
	}
}
