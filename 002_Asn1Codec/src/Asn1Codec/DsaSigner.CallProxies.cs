namespace Asn1Codec
{
	internal partial class DsaSigner
	{
		internal static byte[] s<T0, T1>(T1 dsa, byte[] hash, T0 hashName, int key1, char key2) where T0 : class
		{
			return ((System.Security.Cryptography.DSACryptoServiceProvider)(object)dsa).SignHash(hash, (string)(object)hashName);
		}
	}
}
