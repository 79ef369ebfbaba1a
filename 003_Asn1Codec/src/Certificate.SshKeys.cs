using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Crypto.Parameters;

namespace Asn1Codec
{
	/// <summary>The host and client key members the SSH sessions (003 SshClientSession) call.</summary>
	internal partial class Certificate
	{
		/// <summary>
		/// The public key as the key factories' key object (RSA or DSA, compared by value), as
		/// CertificateStoreManager makes it from a certificate; null for another key or none.
		/// </summary>
		public IBytesSource GetPublicKeyData()
		{
			RsaKeyParameters rsa = PublicKey as RsaKeyParameters;
			if (rsa != null)
			{
				IRsaPublicKeySpec keySpec = new IRsaPublicKeySpec(new BigNumber(1, rsa.Modulus.ToByteArrayUnsigned()), new BigNumber(1, rsa.Exponent.ToByteArrayUnsigned()));
				return AsymmetricAlgorithm2.T("RSA").ToPublicKey(keySpec);
			}
			DsaPublicKeyParameters dsa = PublicKey as DsaPublicKeyParameters;
			if (dsa != null)
			{
				EncryptionKeySpec keySpec = new EncryptionKeySpec(new BigNumber(1, dsa.Y.ToByteArrayUnsigned()), new BigNumber(1, dsa.Parameters.P.ToByteArrayUnsigned()), new BigNumber(1, dsa.Parameters.Q.ToByteArrayUnsigned()), new BigNumber(1, dsa.Parameters.G.ToByteArrayUnsigned()));
				return AsymmetricAlgorithm2.T("DSA").ToPublicKey(keySpec);
			}
			return null;
		}

		/// <summary>
		/// The fingerprint by the hash named (MD5, SHA1, SHA256, ...), as colon separated hex like
		/// GetFingerprint, GetFingerprintSha1 and GetFingerprintSha256; of the key blob for an SSH key (store
		/// type 10); empty with no certificate.
		/// </summary>
		public string GetFingerprint(string algorithm)
		{
			byte[] encoded = GetEncoded() ?? (r() == 10 ? c() : null);
			if (encoded == null)
			{
				return "";
			}
			HashAlgorithm hash = HashAlgorithm.Create(algorithm);
			if (hash == null)
			{
				throw new OpmlException(271, "Unsupported fingerprint hash algorithm: " + algorithm);
			}
			return BitConverter.ToString(hash.ComputeHash(encoded)).Replace('-', ':').ToLowerInvariant();
		}

		/// <summary>Whether the private key is held by a hardware device (a smart card's CSP), which can't sign for x509v3 keys here.</summary>
		public bool IsHardwareKey()
		{
			X509Certificate2 platform = ToPlatform();
			if (platform == null || !platform.HasPrivateKey)
			{
				return false;
			}
			ICspAsymmetricAlgorithm csp = platform.PrivateKey as ICspAsymmetricAlgorithm;
			return csp != null && csp.CspKeyContainerInfo.HardwareDevice;
		}
	}
}
