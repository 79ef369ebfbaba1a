using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
	/// <summary>
	/// A certificate as the TCP control and its TLS and NTLM helpers hold it: the bytes it was given
	/// (an encoded certificate, or "*" as a pin that matches any), read as X.509 when asked.
	/// </summary>
	internal class Certificate : CertificateBase
	{
		private byte[] encoded;
		private X509Certificate2 parsed;

		public Certificate()
		{
			encoded = EmptyByteArrays.bcg;
		}

		public Certificate(byte[] encoded)
		{
			this.encoded = encoded ?? EmptyByteArrays.bcg;
		}

		/// <summary>The bytes the certificate was made from.</summary>
		public byte[] c()
		{
			return encoded;
		}

		/// <summary>The DER encoding of the certificate.</summary>
		public byte[] g()
		{
			X509Certificate2 certificate = Parse();
			return certificate == null ? EmptyByteArrays.bcg : certificate.RawData;
		}

		/// <summary>Whether a private key comes with the certificate.</summary>
		public bool fS()
		{
			X509Certificate2 certificate = Parse();
			return certificate != null && certificate.HasPrivateKey;
		}

		/// <summary>The platform's handle of the certificate; zero when it is not an X.509 certificate.</summary>
		public IntPtr QD()
		{
			X509Certificate2 certificate = Parse();
			return certificate == null ? IntPtr.Zero : certificate.Handle;
		}

		public string[] GetNames()
		{
			X509Certificate2 certificate = Parse();
			if (certificate == null)
			{
				return new string[0];
			}
			return new string[] { certificate.GetNameInfo(X509NameType.SimpleName, false), certificate.GetNameInfo(X509NameType.DnsName, false) };
		}

		public bool IsValid()
		{
			X509Certificate2 certificate = Parse();
			return certificate != null && DateTime.Now >= certificate.NotBefore && DateTime.Now <= certificate.NotAfter;
		}

		private X509Certificate2 Parse()
		{
			if (parsed == null && encoded.Length > 1)
			{
				try
				{
					parsed = new X509Certificate2(encoded);
				}
				catch (CryptographicException)
				{
				}
			}
			return parsed;
		}
	}
}
