namespace kwo170n
{
	internal static class CertificateSubjectProxy
	{
		internal static string R<T0>(T0 certificate, int key, int check) where T0 : System.Security.Cryptography.X509Certificates.X509Certificate
		{
			return certificate.Subject;
		}
	}
}
