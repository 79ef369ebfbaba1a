using System;
using System.Globalization;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// A CryptoAPI provider context (CryptAcquireContext) opened for a provider name, as the S/MIME
	/// and certificate code hands it to the crypt32 calls.
	/// </summary>
	public class SMIMECryptProv
	{
		private IntPtr handle = IntPtr.Zero;

		public SMIMECryptProv(string provider) : this(provider, 0u)
		{
		}

		/// <summary>
		/// Opens the default key container of the provider with the given flags (for example
		/// CRYPT_VERIFYCONTEXT, 0xF0000000). The provider type comes from the name (GetProvType).
		/// </summary>
		public SMIMECryptProv(string provider, uint flags)
		{
			if (provider != null && provider.Length == 0)
			{
				provider = null;
			}
			uint provType = GetProvType(ref provider);
			if (!WinSSL.CryptAcquireContext.Invoke(ref handle, null, provider, provType, flags))
			{
				handle = IntPtr.Zero;
				throw new NSSystemException("Could not acquire CSP: " + new System.ComponentModel.Win32Exception().Message);
			}
		}

		public IntPtr Deref()
		{
			return handle;
		}

		public void Release()
		{
			if (handle != IntPtr.Zero)
			{
				WinSSL.CryptReleaseContext.Invoke(handle, 0u);
				handle = IntPtr.Zero;
			}
		}

		/// <summary>
		/// The CryptoAPI provider type of a provider name. A name "provider:N" gives type N and is cut
		/// back to "provider"; otherwise the known Microsoft provider names give their types and any
		/// other name (or none) gives PROV_RSA_FULL (1).
		/// </summary>
		public static uint GetProvType(ref string provider)
		{
			if (string.IsNullOrEmpty(provider))
			{
				return 1u;
			}
			int pos = provider.IndexOf(':');
			if (pos > 0)
			{
				uint type;
				if (uint.TryParse(provider.Substring(pos + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out type))
				{
					provider = provider.Substring(0, pos);
					return type;
				}
			}
			if (string.Compare(provider, "Microsoft Base DSS and Diffie-Hellman Cryptographic Provider", true) == 0)
				return 13u;
			if (string.Compare(provider, "Microsoft Base DSS Cryptographic Provider", true) == 0)
				return 3u;
			if (string.Compare(provider, "Microsoft DH SChannel Cryptographic Provider", true) == 0)
				return 18u;
			if (string.Compare(provider, "Microsoft Enhanced DSS and Diffie-Hellman Cryptographic Provider", true) == 0)
				return 13u;
			if (string.Compare(provider, "Microsoft Enhanced RSA and AES Cryptographic Provider", true) == 0)
				return 24u;
			if (string.Compare(provider, "Microsoft RSA SChannel Cryptographic Provider", true) == 0)
				return 12u;
			return 1u;
		}
	}
}
