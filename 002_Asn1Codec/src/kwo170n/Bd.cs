namespace kwo170n
{
	internal static class Bd
	{
		internal static System.Security.Cryptography.X509Certificates.X509Certificate2Enumerator H<T0>(T0 certificates, int key, int check) where T0 : System.Security.Cryptography.X509Certificates.X509Certificate2Collection
		{
			return certificates.GetEnumerator();
		}
	}
}
