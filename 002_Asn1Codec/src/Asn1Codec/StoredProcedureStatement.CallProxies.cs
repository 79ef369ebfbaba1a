using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal partial class StoredProcedureStatement
	{
		/// <summary>The subject name of a certificate context.</summary>
		internal static string P(System.IntPtr certificate, int key1, int key2)
		{
			return CertificateHelper.GetSubjectName(certificate);
		}
	}
}
