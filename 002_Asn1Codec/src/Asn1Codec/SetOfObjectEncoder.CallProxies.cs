using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed partial class SetOfObjectEncoder
	{
		/// <summary>Acquires the Schannel credentials (protocols, side, client and server authentication, minimum cipher strength, cipher list, package, certificate).</summary>
		internal static object AcquireCredentialHandle<T0, T1, T2>(int protocols, bool clientSide, bool clientAuth, bool defaultCredentials, int cipherStrength, T0 cipherList, T2 package, System.IntPtr certificate, T1 credentials, int key1, int key2) where T0 : class where T1 : SecHandle where T2 : class
		{
			return CertificateHelper.AcquireCredentials(protocols, clientSide, clientAuth, defaultCredentials, cipherStrength, (string)(object)cipherList, (string)(object)package, certificate, credentials);
		}
	}
}
