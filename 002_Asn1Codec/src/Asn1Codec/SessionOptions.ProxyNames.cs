namespace Asn1Codec
{
	internal sealed partial class SessionOptions
	{
		/// <summary>The proxy settings under the names the feed operations and the fetcher use.</summary>
		public string Origin { get { return ProxyServer; } set { ProxyServer = value; } }

		public string Culture { get { return ProxyPort; } set { ProxyPort = value; } }

		public string TimeZone { get { return ProxyUser; } set { ProxyUser = value; } }

		public string ApiVersion { get { return ProxyPassword; } set { ProxyPassword = value; } }

		/// <summary>proxy_ssl: auto, always, never or tunnel.</summary>
		public string Region { get { return ProxySsl; } set { ProxySsl = value; } }

		/// <summary>proxy_type: http, tunnel, socks4 or socks5.</summary>
		public string Referer { get { return ProxyMode; } set { ProxyMode = value; } }

		/// <summary>proxy_auto: anything but "false" takes the system's proxy.</summary>
		public string Scope { get { return ProxyAuto; } set { ProxyAuto = value; } }

		/// <summary>proxy_authscheme: basic, digest or ntlm.</summary>
		public string Realm = null;
	}
}
