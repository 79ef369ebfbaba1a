using System;
using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;

namespace CertificateNative
{
	/// <summary>
	/// CRYPT_KEY_PROV_INFO of wincrypt.h (certificate property 2).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct CryptKeyProviderInfo
	{
		/// <summary>pwszContainerName</summary>
		public char* N;
		/// <summary>pwszProvName</summary>
		public char* g;
		/// <summary>dwProvType</summary>
		public uint S;
		/// <summary>dwFlags</summary>
		public uint F;
		public uint cProvParam;
		public void* rgProvParam;
		/// <summary>dwKeySpec</summary>
		public uint l;
	}

	/// <summary>
	/// SCHANNEL_CRED of schannel.h, the auth data of AcquireCredentialsHandle for Schannel.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct SchannelCredentialData
	{
		/// <summary>dwVersion (SCHANNEL_CRED_VERSION, 4)</summary>
		public uint P;
		/// <summary>cCreds</summary>
		public uint t;
		/// <summary>paCred</summary>
		public CERT_CONTEXT** b;
		/// <summary>hRootStore</summary>
		public void* D;
		/// <summary>cMappers</summary>
		public uint U;
		/// <summary>aphMappers</summary>
		public void* I;
		/// <summary>cSupportedAlgs</summary>
		public uint K;
		/// <summary>palgSupportedAlgs</summary>
		public uint* q;
		/// <summary>grbitEnabledProtocols</summary>
		public int v;
		/// <summary>dwMinimumCipherStrength</summary>
		public uint f;
		/// <summary>dwMaximumCipherStrength</summary>
		public int M;
		/// <summary>dwSessionLifespan</summary>
		public int W;
		/// <summary>dwFlags</summary>
		public uint O;
		/// <summary>dwCredFormat</summary>
		public uint J;
	}

	/// <summary>
	/// SSL_EXTRA_CERT_CHAIN_POLICY_PARA of wincrypt.h.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct ChainPolicyParams
	{
		/// <summary>cbSize</summary>
		public int U;
		/// <summary>dwAuthType</summary>
		public uint W;
		/// <summary>fdwChecks</summary>
		public uint O;
		/// <summary>pwszServerName</summary>
		public char* R;
	}

	/// <summary>
	/// CERT_CHAIN_POLICY_PARA of wincrypt.h.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct ChainPolicyRequest
	{
		/// <summary>cbSize</summary>
		public int v;
		/// <summary>dwFlags</summary>
		public int c;
		/// <summary>pvExtraPolicyPara</summary>
		public void* S;
	}

	/// <summary>
	/// CRYPT_ATTRIBUTE of wincrypt.h.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct CryptAttribute
	{
		/// <summary>pszObjId</summary>
		public byte* A;
		/// <summary>cValue</summary>
		public int Q;
		/// <summary>rgValue</summary>
		public CRYPT_BLOB* w;
	}

	/// <summary>
	/// One entry of CERT_CHAIN_CONTEXT.rgpChain (a PCERT_SIMPLE_CHAIN).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct ElementCursorA
	{
		public void* pChain;
	}

	/// <summary>
	/// One entry of CERT_SIMPLE_CHAIN.rgpElement (a PCERT_CHAIN_ELEMENT).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct ElementCursorB
	{
		public void* pElement;
	}

	/// <summary>
	/// OSStatus of the macOS Security framework (errSecSuccess is 0).
	/// </summary>
	internal enum OsStatus : int
	{
		Success = 0
	}

	/// <summary>
	/// SecTrustResultType of the macOS Security framework.
	/// </summary>
	internal enum SecTrustResult : int
	{
		Invalid = 0,
		Proceed = 1,
		Confirm = 2,
		Deny = 3,
		Unspecified = 4,
		RecoverableTrustFailure = 5,
		FatalTrustFailure = 6,
		OtherError = 7
	}
}
