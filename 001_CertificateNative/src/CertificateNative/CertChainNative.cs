using System;
using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;

namespace CertificateNative
{
	/// <summary>
	/// The crypt32 certificate store calls of CertificateHelper, one import each.
	/// </summary>
	internal static unsafe class CertChainNative
	{
		private const string CRYPT32 = "crypt32.dll";

		/// <summary>CertFindCertificateInStore.</summary>
		[DllImport(CRYPT32, EntryPoint = "CertFindCertificateInStore", SetLastError = true)]
		internal static extern CERT_CONTEXT* a(IntPtr hCertStore, int dwCertEncodingType, int dwFindFlags, int dwFindType, IntPtr pvFindPara, CERT_CONTEXT* pPrevCertContext);

		/// <summary>CertNameToStrW: the name blob as text in csz characters; returns the characters written.</summary>
		[DllImport(CRYPT32, EntryPoint = "CertNameToStrW", SetLastError = true)]
		internal static extern int b(uint dwCertEncodingType, ref CRYPT_BLOB pName, uint dwStrType, char* psz, int csz);

		/// <summary>CertGetCertificateContextProperty.</summary>
		[DllImport(CRYPT32, EntryPoint = "CertGetCertificateContextProperty", SetLastError = true)]
		internal static extern bool e(CERT_CONTEXT* pCertContext, int dwPropId, void* pvData, ref int pcbData);

		/// <summary>CertAddCertificateContextToStore.</summary>
		[DllImport(CRYPT32, EntryPoint = "CertAddCertificateContextToStore", SetLastError = true)]
		internal static extern bool H(IntPtr hCertStore, CERT_CONTEXT* pCertContext, int dwAddDisposition, CERT_CONTEXT** ppStoreContext);

		/// <summary>CertAddEncodedCertificateToStore.</summary>
		[DllImport(CRYPT32, EntryPoint = "CertAddEncodedCertificateToStore", SetLastError = true)]
		internal static extern bool J(IntPtr hCertStore, int dwCertEncodingType, byte* pbCertEncoded, int cbCertEncoded, int dwAddDisposition, ref CERT_CONTEXT* ppCertContext);

		/// <summary>CertStrToNameW: encodes an X.500 string as a name blob.</summary>
		[DllImport(CRYPT32, EntryPoint = "CertStrToNameW", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern bool k(int dwCertEncodingType, string pszX500, int dwStrType, IntPtr pvReserved, IntPtr pbEncoded, ref int pcbEncoded, IntPtr ppszError);

		/// <summary>PFXImportCertStore: opens a PFX blob as a store with the given password.</summary>
		[DllImport(CRYPT32, EntryPoint = "PFXImportCertStore", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern IntPtr M(CRYPT_BLOB* pPFX, string szPassword, uint dwFlags);

		/// <summary>CertDeleteCertificateFromStore (it also frees the context).</summary>
		[DllImport(CRYPT32, EntryPoint = "CertDeleteCertificateFromStore", SetLastError = true)]
		internal static extern bool O(CERT_CONTEXT* pCertContext);

		/// <summary>CertVerifyCertificateChainPolicy.</summary>
		[DllImport(CRYPT32, EntryPoint = "CertVerifyCertificateChainPolicy", SetLastError = true)]
		internal static extern bool P(void* pszPolicyOID, void* pChainContext, void* pPolicyPara, void* pPolicyStatus);
	}

	/// <summary>
	/// The crypt32 calls of CertificateHelper2 (key export, properties, signing, PFX export).
	/// </summary>
	internal static unsafe class CryptApi
	{
		private const string CRYPT32 = "crypt32.dll";

		/// <summary>CryptExportPublicKeyInfo.</summary>
		[DllImport(CRYPT32, EntryPoint = "CryptExportPublicKeyInfo", SetLastError = true)]
		internal static extern bool D(IntPtr hCryptProv, int dwKeySpec, int dwCertEncodingType, CERT_PUBLIC_KEY_INFO* pInfo, ref int pcbInfo);

		/// <summary>CertSetCertificateContextProperty.</summary>
		[DllImport(CRYPT32, EntryPoint = "CertSetCertificateContextProperty", SetLastError = true)]
		internal static extern bool G(CERT_CONTEXT* pCertContext, int dwPropId, int dwFlags, void* pvData);

		/// <summary>PFXExportCertStoreEx.</summary>
		[DllImport(CRYPT32, EntryPoint = "PFXExportCertStoreEx", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern bool j(IntPtr hStore, CRYPT_BLOB* pPFX, string szPassword, void* pvPara, uint dwFlags);

		[DllImport(CRYPT32, EntryPoint = "CryptSignAndEncodeCertificate", SetLastError = true)]
		private static extern bool CryptSignAndEncodeCertificate(IntPtr hCryptProv, int dwKeySpec, int dwCertEncodingType, IntPtr lpszStructType, void* pvStructInfo, CRYPT_ALGORITHM_IDENTIFIER* pSignatureAlgorithm, IntPtr pvHashAuxInfo, byte* pbEncoded, ref int pcbEncoded);

		/// <summary>
		/// CryptSignAndEncodeCertificate; structType is the numeric structure type (2 for a
		/// certificate, 4 for a certificate request).
		/// </summary>
		internal static bool R(IntPtr hCryptProv, int dwKeySpec, int dwCertEncodingType, int structType, void* pvStructInfo, CRYPT_ALGORITHM_IDENTIFIER* pSignatureAlgorithm, IntPtr pvHashAuxInfo, byte* pbEncoded, ref int pcbEncoded)
		{
			return CryptSignAndEncodeCertificate(hCryptProv, dwKeySpec, dwCertEncodingType, new IntPtr(structType), pvStructInfo, pSignatureAlgorithm, pvHashAuxInfo, pbEncoded, ref pcbEncoded);
		}
	}
}
