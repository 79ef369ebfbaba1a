using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace MelmeTro.Formatters
{
	internal static partial class substring2
	{
		/// <summary>The issuer name of a certificate context.</summary>
		internal static string X(System.IntPtr certificate, int key1, int key2)
		{
			return CertificateHelper.GetIssuerName(certificate);
		}
	}
}
