using System;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
	/// <summary>
	/// The certificate as the TCP control, its TLS handlers, NTLM client and the certificate stores
	/// name it: the certificate holder under their names. Its own bytes (an encoded certificate, or
	/// "*" as a pin that matches any) are kept as given.
	/// </summary>
	internal partial class Certificate : CertificateHolder, CertificateBase
	{
		public Certificate() : base()
		{
		}

		public Certificate(bool flag) : base(flag)
		{
		}

		public Certificate(string file) : base(file)
		{
		}

		public Certificate(string file, bool flag) : base(file, flag)
		{
		}

		public Certificate(byte[] encoded) : base(encoded)
		{
		}

		public Certificate(byte[] encoded, bool flag) : base(encoded, flag)
		{
		}

		public Certificate(int storeType, string store, string storePassword, string subject) : base(storeType, store, storePassword, subject)
		{
		}

		public Certificate(int storeType, string store, string storePassword, string subject, bool flag) : base(storeType, store, storePassword, subject, flag)
		{
		}

		public Certificate(int storeType, string store, string storePassword, byte[] encoded) : base(storeType, store, storePassword, encoded)
		{
		}

		public Certificate(int storeType, string store, string storePassword, byte[] encoded, bool flag) : base(storeType, store, storePassword, encoded, flag)
		{
		}

		public Certificate(int storeType, byte[] store, string storePassword, string subject) : base(storeType, store, storePassword, subject)
		{
		}

		public Certificate(int storeType, byte[] store, string storePassword, string subject, bool flag) : base(storeType, store, storePassword, subject, flag)
		{
		}

		public Certificate(int storeType, byte[] store, string storePassword, byte[] encoded) : base(storeType, store, storePassword, encoded)
		{
		}

		public Certificate(int storeType, byte[] store, string storePassword, byte[] encoded, bool flag) : base(storeType, store, storePassword, encoded, flag)
		{
		}

		/// <summary>The DER encoding of the certificate.</summary>
		public new byte[] g()
		{
			return WQ();
		}

		/// <summary>Whether a private key comes with the certificate.</summary>
		public bool fS()
		{
			return Wz();
		}

		/// <summary>The platform's handle of the certificate; zero when it is not an X.509 certificate.</summary>
		public IntPtr QD()
		{
			return Ts();
		}

		/// <summary>The public key's algorithm: 1 RSA, 2 DSA, 3 EC, 0 none.</summary>
		public int fh()
		{
			return Ty();
		}

		public int GetKeyAlgorithm()
		{
			return Ty();
		}

		/// <summary>The DER encoding of the certificate.</summary>
		public byte[] GetRawData()
		{
			return WQ();
		}

		/// <summary>The platform's handle of the certificate; zero when there is none.</summary>
		public IntPtr GetHandle()
		{
			return Ts();
		}

		/// <summary>The chain: the certificate, then its issuers from the store; null when there is no certificate.</summary>
		public Certificate[] GetChain()
		{
			CertificateHolder[] chain = x();
			if (chain == null)
			{
				return null;
			}
			Certificate[] result = new Certificate[chain.Length];
			for (int i = 0; i < chain.Length; i++)
			{
				result[i] = new Certificate(chain[i].WQ());
			}
			return result;
		}

		public byte[] ToP7b()
		{
			return F();
		}

		public string GetFriendlyName()
		{
			return Wa();
		}

		/// <summary>The name the store gives the certificate (the alias of its key entry).</summary>
		public string fW()
		{
			return Wa();
		}

		/// <summary>The RSA key as XML, with its private part when there is one.</summary>
		public byte[] ToXml()
		{
			return z();
		}

		/// <summary>Deletes the certificate from its store (the user's or the machine's).</summary>
		public void Delete()
		{
			K();
		}

		public bool IsWritable()
		{
			return a();
		}

		public void SetWritable(bool value)
		{
			S(value);
		}

		public string[] GetNames()
		{
			X509Certificate2 certificate = ToPlatform();
			if (certificate == null)
			{
				return new string[0];
			}
			return new string[] { certificate.GetNameInfo(X509NameType.SimpleName, false), certificate.GetNameInfo(X509NameType.DnsName, false) };
		}

		public bool IsValid()
		{
			X509Certificate2 certificate = ToPlatform();
			return certificate != null && DateTime.Now >= certificate.NotBefore && DateTime.Now <= certificate.NotAfter;
		}
	}
}
