/*
 * Holds one certificate taken from a PKCS#7 bundle, with its subject text and a description, and
 * adds a DNS lookup helper.
 */
using Certificate = Asn1Codec.Certificate;
namespace Ciphers
{
	using System.Net;
	using System.Net.Sockets;
	using System.Net.Security;
	using System.Security;
	using System.Security.Principal;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;

	internal sealed class SignerEntry
	{
		/// <summary>
		/// Despite its name, this field receives the certificate's subject string.
		/// </summary>
		internal string Fingerprint = "";
		internal string Description = "";
		internal CertificateChoice Certificate = null;
		internal bool IsSelected = false;

		public SignerEntry() { }

        /// <summary>
        /// Casts host to string and resolves it with Dns.GetHostEntry. The char arguments are
        /// ignored.
        /// </summary>
        internal static System.Net.IPHostEntry ResolveHostEntry<T0>(T0 host, char unused1, char unused2) where T0 : class
        {
            System.Net.IPHostEntry entry = System.Net.Dns.GetHostEntry((string)(object)host);
            return entry;
        }
    }
}
