using System;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// The SSPI calls of secur32 (sspi.h) used to build and query Schannel contexts. Each returns
	/// the SECURITY_STATUS of the call.
	/// </summary>
	public sealed unsafe class SecurityBase
	{
		private const string SECUR32 = "secur32.dll";

		[DllImport(SECUR32, EntryPoint = "AcquireCredentialsHandleW", CharSet = CharSet.Unicode)]
		private static extern int AcquireCredentialsHandleNative(string pszPrincipal, string pszPackage, int fCredentialUse, void* pvLogonId, void* pAuthData, IntPtr pGetKeyFn, IntPtr pvGetKeyArgument, [In, Out] SecHandle phCredential, void* ptsExpiry);

		[DllImport(SECUR32, EntryPoint = "FreeCredentialsHandle")]
		private static extern int FreeCredentialsHandleNative([In] SecHandle phCredential);

		[DllImport(SECUR32, EntryPoint = "InitializeSecurityContextW", CharSet = CharSet.Unicode)]
		private static extern int InitializeSecurityContextNative([In] SecHandle phCredential, [In] SecHandle phContext, string pszTargetName, uint fContextReq, int Reserved1, uint TargetDataRep, SecBufferDesc* pInput, int Reserved2, [In, Out] SecHandle phNewContext, SecBufferDesc* pOutput, ref uint pfContextAttr, ref ulong ptsExpiry);

		[DllImport(SECUR32, EntryPoint = "AcceptSecurityContext")]
		private static extern int AcceptSecurityContextNative([In] SecHandle phCredential, [In] SecHandle phContext, SecBufferDesc* pInput, uint fContextReq, uint TargetDataRep, [In, Out] SecHandle phNewContext, SecBufferDesc* pOutput, ref uint pfContextAttr, ref ulong ptsExpiry);

		[DllImport(SECUR32, EntryPoint = "QueryContextAttributesW")]
		private static extern int QueryContextAttributesNative([In] SecHandle phContext, uint ulAttribute, void* pBuffer);

		[DllImport(SECUR32, EntryPoint = "FreeContextBuffer")]
		private static extern int FreeContextBufferNative(void* pvContextBuffer);

		/// <summary>
		/// pGetKeyFn and pvGetKeyArgument are passed as numbers; Schannel takes neither, so callers
		/// give 0.
		/// </summary>
		public static int AcquireCredentialsHandle(string principal, string package, int credentialUse, void* logonId, void* authData, uint getKeyFn, uint getKeyArgument, SecHandle credential, void* expiry)
		{
			return AcquireCredentialsHandleNative(principal, package, credentialUse, logonId, authData, (IntPtr)(long)getKeyFn, (IntPtr)(long)getKeyArgument, credential, expiry);
		}

		public static int FreeCredentialsHandle(SecHandle credential)
		{
			return FreeCredentialsHandleNative(credential);
		}

		public static int InitializeSecurityContext(SecHandle credential, SecHandle context, string targetName, uint contextReq, int reserved1, uint targetDataRep, SecBufferDesc* input, int reserved2, SecHandle newContext, SecBufferDesc* output, ref uint contextAttr, ref ulong expiry)
		{
			return InitializeSecurityContextNative(credential, context, targetName, contextReq, reserved1, targetDataRep, input, reserved2, newContext, output, ref contextAttr, ref expiry);
		}

		public static int AcceptSecurityContext(SecHandle credential, SecHandle context, SecBufferDesc* input, uint contextReq, uint targetDataRep, SecHandle newContext, SecBufferDesc* output, ref uint contextAttr, ref ulong expiry)
		{
			return AcceptSecurityContextNative(credential, context, input, contextReq, targetDataRep, newContext, output, ref contextAttr, ref expiry);
		}

		public static int QueryContextAttributes(SecHandle context, uint attribute, void* buffer)
		{
			return QueryContextAttributesNative(context, attribute, buffer);
		}

		public static int FreeContextBuffer(void* buffer)
		{
			return FreeContextBufferNative(buffer);
		}
	}
}
