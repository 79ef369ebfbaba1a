namespace kwo170n
{
	internal static class jM
	{
		internal static bool A<T0>(T0 enumerator, int key, int check)
		{
			return ((System.Security.Cryptography.X509Certificates.X509Certificate2Enumerator)(object)enumerator).MoveNext();
		}
	}
}
