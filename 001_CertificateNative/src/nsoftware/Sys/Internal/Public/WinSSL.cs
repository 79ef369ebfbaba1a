using System;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// The crypt32, advapi32 (CryptoAPI) and secur32 (SSPI message) calls behind the Schannel and
	/// certificate store code. The calls that callers make through ".Invoke" are delegate fields
	/// bound to their exports; the rest are plain imports.
	/// </summary>
	public sealed unsafe class WinSSL
	{
		private const string CRYPT32 = "crypt32.dll";
		private const string ADVAPI32 = "advapi32.dll";
		private const string SECUR32 = "secur32.dll";

		public delegate bool StoreEnumCallbackDelegate(IntPtr systemStore, uint flags, IntPtr storeInfo, IntPtr reserved, IntPtr argument);

		public delegate int ApplyControlTokenDelegate(SecHandle phContext, ref SecBufferDesc pInput);
		public delegate int EncryptMessageDelegate(SecHandle phContext, uint fQOP, void* pMessage, uint messageSeqNo);
		public delegate int DecryptMessageDelegate(SecHandle phContext, void* pMessage, uint messageSeqNo, uint* pfQOP);
		public delegate int DeleteSecurityContextDelegate(SecHandle phContext);
		public delegate bool CryptAcquireContextDelegate(ref IntPtr phProv, string container, string provider, uint provType, uint flags);
		public delegate bool CryptReleaseContextDelegate(IntPtr hProv, uint flags);
		public delegate bool CryptGetUserKeyDelegate(IntPtr hProv, int keySpec, ref IntPtr phUserKey);
		public delegate bool CryptGenKeyDelegate(IntPtr hProv, int algId, uint flags, ref IntPtr phKey);
		public delegate bool CryptDestroyKeyDelegate(IntPtr hKey);
		public delegate bool CryptExportKeyDelegate(IntPtr hKey, IntPtr hExpKey, int blobType, int flags, byte[] data, ref int dataLen);
		public delegate bool CryptImportKeyDelegate(IntPtr hProv, byte[] data, int dataLen, IntPtr hPubKey, uint flags, ref IntPtr phKey);
		public delegate bool CryptGetProvParamDelegate(IntPtr hProv, uint param, byte[] data, ref int dataLen, uint flags);
		public delegate bool CryptGetKeyParamDelegate(IntPtr hKey, uint param, byte[] data, ref int dataLen, uint flags);

		[DllImport(SECUR32, EntryPoint = "ApplyControlToken")]
		private static extern int ApplyControlTokenNative([In] SecHandle phContext, ref SecBufferDesc pInput);
		[DllImport(SECUR32, EntryPoint = "EncryptMessage")]
		private static extern int EncryptMessageNative([In] SecHandle phContext, uint fQOP, void* pMessage, uint messageSeqNo);
		[DllImport(SECUR32, EntryPoint = "DecryptMessage")]
		private static extern int DecryptMessageNative([In] SecHandle phContext, void* pMessage, uint messageSeqNo, uint* pfQOP);
		[DllImport(SECUR32, EntryPoint = "DeleteSecurityContext")]
		private static extern int DeleteSecurityContextNative([In] SecHandle phContext);
		[DllImport(ADVAPI32, EntryPoint = "CryptAcquireContextW", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool CryptAcquireContextNative(ref IntPtr phProv, string container, string provider, uint provType, uint flags);
		[DllImport(ADVAPI32, EntryPoint = "CryptReleaseContext", SetLastError = true)]
		private static extern bool CryptReleaseContextNative(IntPtr hProv, uint flags);
		[DllImport(ADVAPI32, EntryPoint = "CryptGetUserKey", SetLastError = true)]
		private static extern bool CryptGetUserKeyNative(IntPtr hProv, int keySpec, ref IntPtr phUserKey);
		[DllImport(ADVAPI32, EntryPoint = "CryptGenKey", SetLastError = true)]
		private static extern bool CryptGenKeyNative(IntPtr hProv, int algId, uint flags, ref IntPtr phKey);
		[DllImport(ADVAPI32, EntryPoint = "CryptDestroyKey", SetLastError = true)]
		private static extern bool CryptDestroyKeyNative(IntPtr hKey);
		[DllImport(ADVAPI32, EntryPoint = "CryptExportKey", SetLastError = true)]
		private static extern bool CryptExportKeyNative(IntPtr hKey, IntPtr hExpKey, int blobType, int flags, byte[] data, ref int dataLen);
		[DllImport(ADVAPI32, EntryPoint = "CryptImportKey", SetLastError = true)]
		private static extern bool CryptImportKeyNative(IntPtr hProv, byte[] data, int dataLen, IntPtr hPubKey, uint flags, ref IntPtr phKey);
		[DllImport(ADVAPI32, EntryPoint = "CryptGetProvParam", SetLastError = true)]
		private static extern bool CryptGetProvParamNative(IntPtr hProv, uint param, byte[] data, ref int dataLen, uint flags);
		[DllImport(ADVAPI32, EntryPoint = "CryptGetKeyParam", SetLastError = true)]
		private static extern bool CryptGetKeyParamNative(IntPtr hKey, uint param, byte[] data, ref int dataLen, uint flags);

		public static readonly ApplyControlTokenDelegate ApplyControlToken = ApplyControlTokenNative;
		public static readonly EncryptMessageDelegate EncryptMessage = EncryptMessageNative;
		public static readonly DecryptMessageDelegate DecryptMessage = DecryptMessageNative;
		public static readonly DeleteSecurityContextDelegate DeleteSecurityContext = DeleteSecurityContextNative;
		public static readonly CryptAcquireContextDelegate CryptAcquireContext = CryptAcquireContextNative;
		public static readonly CryptReleaseContextDelegate CryptReleaseContext = CryptReleaseContextNative;
		public static readonly CryptGetUserKeyDelegate CryptGetUserKey = CryptGetUserKeyNative;
		public static readonly CryptGenKeyDelegate CryptGenKey = CryptGenKeyNative;
		public static readonly CryptDestroyKeyDelegate CryptDestroyKey = CryptDestroyKeyNative;
		public static readonly CryptExportKeyDelegate CryptExportKey = CryptExportKeyNative;
		public static readonly CryptImportKeyDelegate CryptImportKey = CryptImportKeyNative;
		public static readonly CryptGetProvParamDelegate CryptGetProvParam = CryptGetProvParamNative;
		public static readonly CryptGetKeyParamDelegate CryptGetKeyParam = CryptGetKeyParamNative;

		[DllImport(CRYPT32, SetLastError = true)]
		public static extern bool CertGetCertificateContextProperty(IntPtr pCertContext, int dwPropId, IntPtr pvData, ref int pcbData);
		[DllImport(CRYPT32, SetLastError = true)]
		public static extern IntPtr CertCreateCertificateContext(int dwCertEncodingType, byte[] pbCertEncoded, int cbCertEncoded);
		[DllImport(CRYPT32, SetLastError = true)]
		public static extern IntPtr CertDuplicateCertificateContext(IntPtr pCertContext);
		[DllImport(CRYPT32, SetLastError = true)]
		public static extern bool CertFreeCertificateContext(IntPtr pCertContext);
		[DllImport(CRYPT32)]
		public static extern void CertFreeCertificateChain(IntPtr pChainContext);
		[DllImport(CRYPT32, SetLastError = true)]
		public static extern bool CertCloseStore(IntPtr hCertStore, int dwFlags);
		[DllImport(CRYPT32, SetLastError = true)]
		public static extern IntPtr CertFindCertificateInStore(IntPtr hCertStore, int dwCertEncodingType, int dwFindFlags, int dwFindType, IntPtr pvFindPara, IntPtr pPrevCertContext);
		[DllImport(CRYPT32, SetLastError = true)]
		public static extern bool CertDeleteCertificateFromStore(IntPtr pCertContext);
		[DllImport(CRYPT32, SetLastError = true)]
		public static extern bool CertEnumSystemStore(int dwFlags, IntPtr pvSystemStoreLocationPara, IntPtr pvArg, StoreEnumCallbackDelegate pfnEnum);

		[DllImport(CRYPT32, EntryPoint = "CertAddCertificateContextToStore", SetLastError = true)]
		private static extern bool CertAddCertificateContextToStoreNative(IntPtr hCertStore, IntPtr pCertContext, int dwAddDisposition, IntPtr ppStoreContext);
		[DllImport(CRYPT32, EntryPoint = "CryptDecodeObject", SetLastError = true)]
		private static extern bool CryptDecodeObjectNative(int dwCertEncodingType, IntPtr lpszStructType, byte[] pbEncoded, int cbEncoded, int dwFlags, byte[] pvStructInfo, ref int pcbStructInfo);
		[DllImport(CRYPT32, EntryPoint = "CryptAcquireCertificatePrivateKey", SetLastError = true)]
		private static extern bool CryptAcquireCertificatePrivateKeyNative(IntPtr pCert, int dwFlags, IntPtr pvParameters, ref IntPtr phCryptProvOrNCryptKey, ref int pdwKeySpec, ref bool pfCallerFreeProvOrNCryptKey);
		[DllImport(CRYPT32, EntryPoint = "CryptFindOIDInfo")]
		private static extern IntPtr CryptFindOIDInfoNative(uint dwKeyType, byte[] pvKey, int dwGroupId);
		[DllImport(CRYPT32, EntryPoint = "PFXExportCertStoreEx", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool PFXExportCertStoreExNative(IntPtr hStore, ref CRYPT_BLOB pPFX, string szPassword, IntPtr pvPara, uint dwFlags);

		/// <summary>
		/// Adds the context without asking for the store's copy (ppStoreContext NULL).
		/// </summary>
		public static bool CertAddCertificateContextToStore(IntPtr hCertStore, IntPtr pCertContext, int dwAddDisposition)
		{
			return CertAddCertificateContextToStoreNative(hCertStore, pCertContext, dwAddDisposition, IntPtr.Zero);
		}

		/// <summary>
		/// lpszStructType is one of the predefined numeric structure types (X509_..., PKCS_...).
		/// </summary>
		public static bool CryptDecodeObject(int dwCertEncodingType, int lpszStructType, byte[] pbEncoded, int cbEncoded, int dwFlags, byte[] pvStructInfo, ref int pcbStructInfo)
		{
			return CryptDecodeObjectNative(dwCertEncodingType, new IntPtr(lpszStructType), pbEncoded, cbEncoded, dwFlags, pvStructInfo, ref pcbStructInfo);
		}

		public static bool CryptAcquireCertificatePrivateKey(IntPtr pCert, int dwFlags, ref IntPtr phCryptProvOrNCryptKey, ref int pdwKeySpec, ref bool pfCallerFree)
		{
			return CryptAcquireCertificatePrivateKeyNative(pCert, dwFlags, IntPtr.Zero, ref phCryptProvOrNCryptKey, ref pdwKeySpec, ref pfCallerFree);
		}

		/// <summary>
		/// Looks the key up with CryptFindOIDInfo and returns the pwszName of the CRYPT_OID_INFO it
		/// finds (after cbSize and pszOID), or null when there is none.
		/// </summary>
		public static string CryptFindOIDInfoReturnString(uint dwKeyType, byte[] pvKey, int dwGroupId)
		{
			IntPtr info = CryptFindOIDInfoNative(dwKeyType, pvKey, dwGroupId);
			if (info == IntPtr.Zero)
			{
				return null;
			}
			return Marshal.PtrToStringUni(Marshal.ReadIntPtr(info, 2 * IntPtr.Size));
		}

		/// <summary>
		/// Exports the store as PFX into the buffer the blob points to; a blob with no buffer asks
		/// for the size only.
		/// </summary>
		public static bool PFXExportCertStore(IntPtr hStore, CRYPT_BLOB pPFX, string szPassword, uint dwFlags)
		{
			return PFXExportCertStoreExNative(hStore, ref pPFX, szPassword, IntPtr.Zero, dwFlags);
		}
	}
}
