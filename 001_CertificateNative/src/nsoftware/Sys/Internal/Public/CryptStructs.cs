using System;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// CRYPT_INTEGER_BLOB / CRYPT_DATA_BLOB / CERT_NAME_BLOB of wincrypt.h: a length and a pointer
	/// to the bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CRYPT_BLOB
	{
		public int cbData;
		public IntPtr pbData;
	}

	/// <summary>
	/// CRYPT_BIT_BLOB of wincrypt.h: the bytes of a BIT STRING and the count of unused bits in the
	/// last byte.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct CRYPT_BIT_BLOB
	{
		public int cbData;
		public byte* pbData;
		public int cUnusedBits;
	}

	/// <summary>
	/// CRYPT_ALGORITHM_IDENTIFIER of wincrypt.h: the OID as a null-terminated ANSI string and its
	/// encoded parameters.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct CRYPT_ALGORITHM_IDENTIFIER
	{
		public byte* pszObjId;
		public CRYPT_BLOB Parameters;
	}

	/// <summary>
	/// CERT_PUBLIC_KEY_INFO of wincrypt.h.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CERT_PUBLIC_KEY_INFO
	{
		public CRYPT_ALGORITHM_IDENTIFIER Algorithm;
		public CRYPT_BIT_BLOB PublicKey;
	}

	/// <summary>
	/// CERT_EXTENSION of wincrypt.h.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct CERT_EXTENSION
	{
		public byte* pszObjId;
		public bool fCritical;
		public CRYPT_BLOB Value;
	}

	/// <summary>
	/// CERT_INFO of wincrypt.h: the to-be-signed part of a certificate.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct CERT_INFO
	{
		public int dwVersion;
		public CRYPT_BLOB SerialNumber;
		public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
		public CRYPT_BLOB Issuer;
		public MYFILETIME NotBefore;
		public MYFILETIME NotAfter;
		public CRYPT_BLOB Subject;
		public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
		public CRYPT_BIT_BLOB IssuerUniqueId;
		public CRYPT_BIT_BLOB SubjectUniqueId;
		public uint cExtension;
		public CERT_EXTENSION* rgExtension;
	}

	/// <summary>
	/// CERT_REQUEST_INFO of wincrypt.h: the to-be-signed part of a PKCS #10 request.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct CERT_REQUEST_INFO
	{
		public int dwVersion;
		public CRYPT_BLOB Subject;
		public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
		public int cAttribute;
		public void* rgAttribute;
	}

	/// <summary>
	/// CERT_CONTEXT of wincrypt.h.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct CERT_CONTEXT
	{
		public uint dwCertEncodingType;
		public byte* pbCertEncoded;
		public uint cbCertEncoded;
		public CERT_INFO* pCertInfo;
		public IntPtr hCertStore;
	}

	/// <summary>
	/// CERT_CHAIN_POLICY_STATUS of wincrypt.h, filled by CertVerifyCertificateChainPolicy.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct CERT_CHAIN_POLICY_STATUS
	{
		public int cbSize;
		public int dwError;
		public int lChainIndex;
		public int lElementIndex;
		public void* pvExtraPolicyStatus;
	}

	/// <summary>
	/// FILETIME of minwinbase.h: 100-nanosecond intervals since January 1, 1601 (UTC).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct MYFILETIME
	{
		public uint dwLowDateTime;
		public uint dwHighDateTime;
	}

	/// <summary>
	/// SYSTEMTIME of minwinbase.h.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SYSTEMTIME
	{
		public short wYear;
		public short wMonth;
		public short wDayOfWeek;
		public short wDay;
		public short wHour;
		public short wMinute;
		public short wSecond;
		public short wMilliseconds;
	}
}
