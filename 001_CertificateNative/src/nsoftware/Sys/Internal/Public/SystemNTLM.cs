using System;
using System.Runtime.InteropServices;
using CertificateNative;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// SEC_WINNT_AUTH_IDENTITY_W of sspi.h: the user, domain and password given to
	/// AcquireCredentialsHandle (Flags 2: the strings are Unicode).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct SEC_WINNT_AUTH_IDENTITY
	{
		public char* User;
		public int UserLength;
		public char* Domain;
		public int DomainLength;
		public char* Password;
		public int PasswordLength;
		public uint Flags;
	}

	/// <summary>
	/// SecPkgContext_Sizes of sspi.h (attribute SECPKG_ATTR_SIZES, 0).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SecPkgContext_Sizes
	{
		public int cbMaxToken;
		public int cbMaxSignature;
		public int cbBlockSize;
		public int cbSecurityTrailer;
	}

	/// <summary>
	/// The NTLM, Negotiate and Kerberos packages of the system's SSPI (secur32): tokens of an
	/// authentication exchange, message wrap and unwrap on the context it builds, and the user
	/// names of its handles. The caller keeps the credentials and context handles between calls.
	/// </summary>
	public static unsafe class SystemNTLM
	{
		private const string SECUR32 = "secur32.dll";

		private const int SEC_I_COMPLETE_NEEDED = 0x00090313;
		private const int SEC_I_COMPLETE_AND_CONTINUE = 0x00090314;
		private const int SECPKG_CRED_INBOUND = 1;
		private const int SECPKG_CRED_OUTBOUND = 2;
		private const uint SECURITY_NATIVE_DREP = 0x10;
		private const uint SEC_WINNT_AUTH_IDENTITY_UNICODE = 2;
		private const uint SECBUFFER_DATA = 1;
		private const uint SECBUFFER_TOKEN = 2;
		private const uint SECBUFFER_PADDING = 9;
		private const uint SECBUFFER_STREAM = 10;
		private const uint SECBUFFER_CHANNEL_BINDINGS = 14;
		private const uint SECPKG_ATTR_SIZES = 0;
		private const uint SECPKG_ATTR_NAMES = 1;
		private const uint SECPKG_ATTR_PACKAGE_INFO = 10;
		private const uint SECPKG_ATTR_NEGOTIATION_INFO = 12;
		private const uint SECPKG_ATTR_ENDPOINT_BINDINGS = 26;
		private const uint SECPKG_CRED_ATTR_NAMES = 1;
		private const uint SECQOP_WRAP_NO_ENCRYPT = 0x80000001;

		/// <summary>Room for the largest token a package hands out (Kerberos tickets with many groups).</summary>
		private const int MaxTokenSize = 65536;

		[DllImport(SECUR32, EntryPoint = "QueryCredentialsAttributesW")]
		private static extern int QueryCredentialsAttributes([In] SecHandle phCredential, uint ulAttribute, void* pBuffer);

		[DllImport(SECUR32, EntryPoint = "CompleteAuthToken")]
		private static extern int CompleteAuthToken([In] SecHandle phContext, SecBufferDesc* pToken);

		/// <summary>
		/// One step of the exchange: makes the credentials of the package named by auth on the
		/// first call (for the given user, or the logged-on user when no user and password are
		/// given), then gives the input token to the client or server side of the context and
		/// returns the token to send. With extended protection the endpoint bindings of the TLS
		/// (Schannel) context go with it. The new context is handed back through context.
		/// </summary>
		public static byte[] GetAuthenticationToken(string auth, string remoteHost, string user, string domain, string password, byte[] inputToken, bool serverSide, ref SecHandle credentials, ref SecHandle context, ref SecHandle schannelContext, bool extendedProtection, int flags)
		{
			if (credentials == null)
			{
				credentials = AcquireCredentials(auth, user, domain, password, serverSide);
			}
			byte[] bindings = (extendedProtection && schannelContext != null) ? QueryEndpointBindings(schannelContext) : null;
			byte[] output = new byte[MaxTokenSize];
			SecHandle newContext = (context == null) ? new SecHandle() : context;
			uint contextAttributes = 0;
			ulong expiry = 0;
			int status;
			SecBuffer outputBuffer;
			SecBuffer* inputBuffers = stackalloc SecBuffer[2];
			fixed (byte* pOutput = output)
			fixed (byte* pInput = inputToken)
			fixed (byte* pBindings = bindings)
			{
				outputBuffer.BufferType = SECBUFFER_TOKEN;
				outputBuffer.cbBuffer = output.Length;
				outputBuffer.pvBuffer = pOutput;
				SecBufferDesc outputDesc;
				outputDesc.ulVersion = 0;
				outputDesc.cBuffers = 1;
				outputDesc.pBuffers = &outputBuffer;
				int inputCount = 0;
				if (inputToken != null && inputToken.Length > 0)
				{
					inputBuffers[inputCount].BufferType = SECBUFFER_TOKEN;
					inputBuffers[inputCount].cbBuffer = inputToken.Length;
					inputBuffers[inputCount].pvBuffer = pInput;
					inputCount++;
				}
				if (bindings != null)
				{
					inputBuffers[inputCount].BufferType = SECBUFFER_CHANNEL_BINDINGS;
					inputBuffers[inputCount].cbBuffer = bindings.Length;
					inputBuffers[inputCount].pvBuffer = pBindings;
					inputCount++;
				}
				SecBufferDesc inputDesc;
				inputDesc.ulVersion = 0;
				inputDesc.cBuffers = inputCount;
				inputDesc.pBuffers = inputBuffers;
				SecBufferDesc* pInputDesc = (inputCount > 0) ? &inputDesc : null;
				if (serverSide)
				{
					status = SecurityBase.AcceptSecurityContext(credentials, context, pInputDesc, (uint)flags, SECURITY_NATIVE_DREP, newContext, &outputDesc, ref contextAttributes, ref expiry);
				}
				else
				{
					status = SecurityBase.InitializeSecurityContext(credentials, context, remoteHost, (uint)flags, 0, SECURITY_NATIVE_DREP, pInputDesc, 0, newContext, &outputDesc, ref contextAttributes, ref expiry);
				}
				if (status == SEC_I_COMPLETE_NEEDED || status == SEC_I_COMPLETE_AND_CONTINUE)
				{
					status = CompleteAuthToken(newContext, &outputDesc);
				}
			}
			if (status < 0)
			{
				throw new NSSystemException("Error getting authentication token: " + ErrorFormatter.D(status));
			}
			context = newContext;
			byte[] token = new byte[outputBuffer.cbBuffer];
			Array.Copy(output, token, token.Length);
			return token;
		}

		/// <summary>Deletes the context and frees the credentials, and clears both handles.</summary>
		public static void FreeHandles(ref SecHandle credentials, ref SecHandle context)
		{
			if (context != null)
			{
				WinSSL.DeleteSecurityContext.Invoke(context);
				context = null;
			}
			if (credentials != null)
			{
				SecurityBase.FreeCredentialsHandle(credentials);
				credentials = null;
			}
		}

		/// <summary>
		/// Wraps the first length bytes of data: the signature (trailer), the data, encrypted
		/// or only signed, and any padding, in that order.
		/// </summary>
		public static byte[] EncryptMessage(SecHandle context, bool encrypt, byte[] data, int length)
		{
			SecPkgContext_Sizes sizes;
			int status = SecurityBase.QueryContextAttributes(context, SECPKG_ATTR_SIZES, &sizes);
			if (status < 0)
			{
				throw new NSSystemException("Error querying security context sizes: " + ErrorFormatter.D(status));
			}
			byte[] trailer = new byte[sizes.cbSecurityTrailer];
			byte[] message = new byte[length];
			Array.Copy(data, message, length);
			byte[] padding = new byte[sizes.cbBlockSize];
			SecBuffer* buffers = stackalloc SecBuffer[3];
			fixed (byte* pTrailer = trailer)
			fixed (byte* pMessage = message)
			fixed (byte* pPadding = padding)
			{
				buffers[0].BufferType = SECBUFFER_TOKEN;
				buffers[0].cbBuffer = trailer.Length;
				buffers[0].pvBuffer = pTrailer;
				buffers[1].BufferType = SECBUFFER_DATA;
				buffers[1].cbBuffer = message.Length;
				buffers[1].pvBuffer = pMessage;
				buffers[2].BufferType = SECBUFFER_PADDING;
				buffers[2].cbBuffer = padding.Length;
				buffers[2].pvBuffer = pPadding;
				SecBufferDesc desc;
				desc.ulVersion = 0;
				desc.cBuffers = 3;
				desc.pBuffers = buffers;
				status = WinSSL.EncryptMessage.Invoke(context, encrypt ? 0 : SECQOP_WRAP_NO_ENCRYPT, &desc, 0);
			}
			if (status < 0)
			{
				throw new NSSystemException("Error encrypting message: " + ErrorFormatter.D(status));
			}
			byte[] result = new byte[buffers[0].cbBuffer + buffers[1].cbBuffer + buffers[2].cbBuffer];
			Array.Copy(trailer, 0, result, 0, buffers[0].cbBuffer);
			Array.Copy(message, 0, result, buffers[0].cbBuffer, buffers[1].cbBuffer);
			Array.Copy(padding, 0, result, buffers[0].cbBuffer + buffers[1].cbBuffer, buffers[2].cbBuffer);
			return result;
		}

		/// <summary>
		/// Unwraps the first length bytes of data and tells through encrypted whether they were
		/// encrypted or only signed. NTLM takes its 16-byte signature and the data apart; the
		/// other packages find the parts in the whole message themselves.
		/// </summary>
		public static byte[] DecryptMessage(SecHandle context, byte[] data, int length, ref bool encrypted)
		{
			byte[] message = new byte[length];
			Array.Copy(data, message, length);
			int signatureLength = IsNtlm(context) ? 16 : 0;
			SecBuffer* buffers = stackalloc SecBuffer[2];
			uint qop = 0;
			int status;
			int dataOffset;
			fixed (byte* pMessage = message)
			{
				if (signatureLength > 0)
				{
					buffers[0].BufferType = SECBUFFER_TOKEN;
					buffers[0].cbBuffer = signatureLength;
					buffers[0].pvBuffer = pMessage;
					buffers[1].BufferType = SECBUFFER_DATA;
					buffers[1].cbBuffer = length - signatureLength;
					buffers[1].pvBuffer = pMessage + signatureLength;
				}
				else
				{
					buffers[0].BufferType = SECBUFFER_STREAM;
					buffers[0].cbBuffer = length;
					buffers[0].pvBuffer = pMessage;
					buffers[1].BufferType = SECBUFFER_DATA;
					buffers[1].cbBuffer = 0;
					buffers[1].pvBuffer = null;
				}
				SecBufferDesc desc;
				desc.ulVersion = 0;
				desc.cBuffers = 2;
				desc.pBuffers = buffers;
				status = WinSSL.DecryptMessage.Invoke(context, &desc, 0, &qop);
				dataOffset = (buffers[1].pvBuffer == null) ? 0 : (int)(buffers[1].pvBuffer - pMessage);
			}
			if (status < 0)
			{
				throw new NSSystemException("Error decrypting message: " + ErrorFormatter.D(status));
			}
			encrypted = qop != SECQOP_WRAP_NO_ENCRYPT;
			byte[] result = new byte[buffers[1].cbBuffer];
			Array.Copy(message, dataOffset, result, 0, result.Length);
			return result;
		}

		/// <summary>The user name of the security context, or null when it has none yet.</summary>
		public static string QueryContextAttrNames(SecHandle context)
		{
			if (context == null)
			{
				return null;
			}
			IntPtr userName = IntPtr.Zero;
			if (SecurityBase.QueryContextAttributes(context, SECPKG_ATTR_NAMES, &userName) < 0)
			{
				return null;
			}
			return TakeString(userName);
		}

		/// <summary>The user name of the credentials, or null when it can't be had.</summary>
		public static string QueryCredentialsAttrNames(SecHandle credentials)
		{
			if (credentials == null)
			{
				return null;
			}
			IntPtr userName = IntPtr.Zero;
			if (QueryCredentialsAttributes(credentials, SECPKG_CRED_ATTR_NAMES, &userName) < 0)
			{
				return null;
			}
			return TakeString(userName);
		}

		private static SecHandle AcquireCredentials(string package, string user, string domain, string password, bool serverSide)
		{
			SecHandle credentials = new SecHandle();
			int credentialUse = serverSide ? SECPKG_CRED_INBOUND : SECPKG_CRED_OUTBOUND;
			int status;
			ulong expiry = 0;
			if (string.IsNullOrEmpty(user) && string.IsNullOrEmpty(password))
			{
				status = SecurityBase.AcquireCredentialsHandle(null, package, credentialUse, null, null, 0u, 0u, credentials, &expiry);
			}
			else
			{
				user = user ?? "";
				domain = domain ?? "";
				password = password ?? "";
				fixed (char* pUser = user)
				fixed (char* pDomain = domain)
				fixed (char* pPassword = password)
				{
					SEC_WINNT_AUTH_IDENTITY identity;
					identity.User = pUser;
					identity.UserLength = user.Length;
					identity.Domain = pDomain;
					identity.DomainLength = domain.Length;
					identity.Password = pPassword;
					identity.PasswordLength = password.Length;
					identity.Flags = SEC_WINNT_AUTH_IDENTITY_UNICODE;
					status = SecurityBase.AcquireCredentialsHandle(null, package, credentialUse, null, &identity, 0u, 0u, credentials, &expiry);
				}
			}
			if (status < 0)
			{
				throw new NSSystemException("Error acquiring credentials for " + package + ": " + ErrorFormatter.D(status));
			}
			return credentials;
		}

		/// <summary>
		/// The endpoint channel bindings (SEC_CHANNEL_BINDINGS with its data) of a TLS context,
		/// or null when the context gives none.
		/// </summary>
		private static byte[] QueryEndpointBindings(SecHandle schannelContext)
		{
			// SecPkgContext_Bindings: the length of the bindings, then a pointer to them.
			byte* attribute = stackalloc byte[2 * IntPtr.Size];
			if (SecurityBase.QueryContextAttributes(schannelContext, SECPKG_ATTR_ENDPOINT_BINDINGS, attribute) < 0)
			{
				return null;
			}
			int length = *(int*)attribute;
			IntPtr bindings = *(IntPtr*)(attribute + IntPtr.Size);
			if (bindings == IntPtr.Zero)
			{
				return null;
			}
			byte[] result = new byte[length];
			Marshal.Copy(bindings, result, 0, length);
			SecurityBase.FreeContextBuffer((void*)bindings);
			return result;
		}

		/// <summary>
		/// Whether the context runs NTLM: the package Negotiate chose, or the context's own
		/// package when it was not made through Negotiate.
		/// </summary>
		private static bool IsNtlm(SecHandle context)
		{
			// SecPkgContext_NegotiationInfo and SecPkgContext_PackageInfo both begin with the
			// pointer to the package's SecPkgInfo.
			byte* attribute = stackalloc byte[2 * IntPtr.Size];
			if (SecurityBase.QueryContextAttributes(context, SECPKG_ATTR_NEGOTIATION_INFO, attribute) < 0 &&
				SecurityBase.QueryContextAttributes(context, SECPKG_ATTR_PACKAGE_INFO, attribute) < 0)
			{
				return false;
			}
			IntPtr packageInfo = *(IntPtr*)attribute;
			if (packageInfo == IntPtr.Zero)
			{
				return false;
			}
			// SecPkgInfoW: fCapabilities, wVersion, wRPCID, cbMaxToken, then the Name pointer.
			string name = Marshal.PtrToStringUni(Marshal.ReadIntPtr(packageInfo, (IntPtr.Size == 8) ? 16 : 12));
			SecurityBase.FreeContextBuffer((void*)packageInfo);
			return string.Equals(name, "NTLM", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The string a package handed out, freed after it is read.</summary>
		private static string TakeString(IntPtr value)
		{
			if (value == IntPtr.Zero)
			{
				return null;
			}
			string result = Marshal.PtrToStringUni(value);
			SecurityBase.FreeContextBuffer((void*)value);
			return result;
		}
	}
}
