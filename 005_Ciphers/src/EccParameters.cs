namespace Ciphers
{
	/// <summary>
	/// An elliptic-curve key as the certificate and SSH key code pass it around (as RSAParameters
	/// and DSAParameters hold the other keys): the private value i, the public point (d, f) and the
	/// curve's size in bits I.
	/// </summary>
	internal sealed class EccParameters
	{
		internal byte[] i;
		internal byte[] d;
		internal byte[] f;
		internal int I;
	}
}
