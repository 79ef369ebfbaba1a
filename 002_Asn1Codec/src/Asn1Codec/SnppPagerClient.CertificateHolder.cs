using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
	internal sealed partial class SnppPagerClient
	{
		/// <summary>A certificate that callers fill in and read back.</summary>
		internal sealed class CertificateHolder
		{
			internal X509Certificate2 Certificate;
		}
	}
}
