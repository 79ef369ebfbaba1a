using System.Security.Authentication;

namespace Asn1Codec
{
	/// <summary>
	/// A TLS session of the internal handler as the TCP control keeps it between connections: the
	/// host it was made with and what was agreed.
	/// </summary>
	internal sealed class CacheEntry2
	{
		internal readonly string HostName;
		internal readonly SslProtocols Protocol;
		internal readonly CipherAlgorithmType Cipher;

		internal CacheEntry2(string hostName, SslProtocols protocol, CipherAlgorithmType cipher)
		{
			HostName = hostName;
			Protocol = protocol;
			Cipher = cipher;
		}
	}
}
