using System;
using System.Runtime.InteropServices;
using CertificateNative;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// Certificate creation (CertificateNative.CertificateHelper2) and the walk over a
	/// CERT_CHAIN_CONTEXT, as the callers name them.
	/// </summary>
	public static unsafe class CertMgrLib
	{
		private const string CRYPT32 = "crypt32.dll";

		[DllImport(CRYPT32, SetLastError = true)]
		private static extern bool CertGetCertificateChain(IntPtr hChainEngine, IntPtr pCertContext, IntPtr pTime, IntPtr hAdditionalStore, ref CertChainPara pChainPara, int dwFlags, IntPtr pvReserved, out IntPtr ppChainContext);

		/// <summary>CERT_CHAIN_PARA with an empty CERT_USAGE_MATCH.</summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct CertChainPara
		{
			public int cbSize;
			public int dwType;
			public int cUsageIdentifier;
			public IntPtr rgpszUsageIdentifier;
		}

		public static void CryptExportPublicKeyInfo(int size, IntPtr provider, int keySpec, ref CERT_PUBLIC_KEY_INFO info)
		{
			CertificateHelper2.ExportPublicKeyInfo(size, provider, keySpec, ref info);
		}

		public static void CryptSignAndEncodeCertificate(IntPtr provider, int keySpec, CERT_INFO certInfo, CRYPT_ALGORITHM_IDENTIFIER algorithm, byte[] encoded, ref int encodedLength)
		{
			CertificateHelper2.EncodeCertificate(provider, keySpec, certInfo, algorithm, encoded, ref encodedLength);
		}

		public static void CryptSignAndEncodeCertificate(IntPtr provider, int keySpec, byte[] algorithmOid, CERT_REQUEST_INFO requestInfo, byte[] encoded, ref int encodedLength)
		{
			CertificateHelper2.CreateSigningRequest(provider, keySpec, algorithmOid, requestInfo, encoded, null, null, ref encodedLength);
		}

		public static void CryptSignAndEncodeCertificate(IntPtr provider, int keySpec, byte[] algorithmOid, CERT_REQUEST_INFO requestInfo, byte[] encoded, byte[] attributeValue, byte[] attributeOid, ref int encodedLength)
		{
			CertificateHelper2.CreateSigningRequest(provider, keySpec, algorithmOid, requestInfo, encoded, attributeValue, attributeOid, ref encodedLength);
		}

		public static void SetCertInfoSignatureAlg(byte[] oid, ref CERT_INFO certInfo)
		{
			CertificateHelper2.SetSignatureAlgorithmOid(oid, ref certInfo);
		}

		public static byte[] GetPFXExportCertStore(int size, IntPtr store, CRYPT_BLOB blob, string password, uint flags)
		{
			return CertificateHelper2.ExportCertificate(size, store, blob, password, flags);
		}

		/// <summary>The CERT_INFO of a certificate context.</summary>
		public static IntPtr GetCertInfo(IntPtr context)
		{
			return (IntPtr)((CERT_CONTEXT*)context)->pCertInfo;
		}

		public static CRYPT_BLOB GetIssuerBlob(IntPtr context)
		{
			return (*((CERT_CONTEXT*)context)->pCertInfo).Issuer;
		}

		/// <summary>
		/// Builds the chain of a certificate (CertGetCertificateChain with the default engine, the
		/// certificate's own store as additional store and no usage requirement). Throws when it
		/// cannot be built.
		/// </summary>
		public static IntPtr GetChainContext(IntPtr context, int flags)
		{
			CertChainPara para = new CertChainPara();
			para.cbSize = Marshal.SizeOf(typeof(CertChainPara));
			IntPtr chain;
			if (!CertGetCertificateChain(IntPtr.Zero, context, IntPtr.Zero, ((CERT_CONTEXT*)context)->hCertStore, ref para, flags, IntPtr.Zero, out chain))
			{
				throw new NSSystemException("Can't get certificate chain: " + ErrorFormatter.T());
			}
			return chain;
		}

		/// <summary>
		/// The cursor on the first simple chain of a CERT_CHAIN_CONTEXT: its rgpChain, after
		/// cbSize, TrustStatus and cChain.
		/// </summary>
		public static IntPtr GetChain(IntPtr chainContext)
		{
			return Marshal.ReadIntPtr(chainContext, 16);
		}

		/// <summary>The certificate of the chain element a cursor points at (zero for none).</summary>
		public static IntPtr GetCertContext(IntPtr elementCursor)
		{
			IntPtr element = Marshal.ReadIntPtr(elementCursor);
			return element == IntPtr.Zero ? IntPtr.Zero : Marshal.ReadIntPtr(element, IntPtr.Size);
		}

		public static IntPtr GetNextChain(IntPtr chainCursor)
		{
			return CertificateHelper2.AdvanceLaCursor(chainCursor);
		}

		public static IntPtr GetNextChainElem(IntPtr elementCursor)
		{
			return CertificateHelper2.AdvanceLvCursor(elementCursor);
		}
	}
}
