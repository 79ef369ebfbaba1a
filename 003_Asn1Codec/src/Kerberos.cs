using System;
using System.Runtime.InteropServices;
using System.Text;
using CertificateNative;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// The client side of a Kerberos (or other SSPI package) exchange through the system's SSPI
	/// (secur32), as the GSS-API logon of 003 KerberosClient drives it: credentials of the given
	/// user or the logged-on one, the context tokens for a service principal, and the message
	/// integrity codes (MIC) of the context. Credentials may be kept between logons (a process-wide
	/// cache with an expiration in seconds, 0 for none). Where secur32 is absent (Linux) each call
	/// fails with the runtime's DllNotFoundException.
	/// </summary>
	public unsafe class Kerberos
	{
		private const string SECUR32 = "secur32.dll";
		private const int SEC_I_CONTINUE_NEEDED = 0x00090312;
		private const int SECPKG_CRED_INBOUND = 1;
		private const int SECPKG_CRED_OUTBOUND = 2;
		private const uint SECURITY_NATIVE_DREP = 0x10;
		private const uint SEC_WINNT_AUTH_IDENTITY_UNICODE = 2;
		private const uint ISC_REQ_DELEGATE = 0x1;
		private const uint ISC_REQ_MUTUAL_AUTH = 0x2;
		private const uint ISC_REQ_INTEGRITY = 0x10000;
		private const uint SECBUFFER_DATA = 1;
		private const uint SECBUFFER_TOKEN = 2;
		private const uint SECPKG_ATTR_SIZES = 0;
		private const int NameUserPrincipal = 8;
		private const int MaxTokenSize = 65536;

		[DllImport(SECUR32, EntryPoint = "MakeSignature")]
		private static extern int MakeSignatureNative([In] SecHandle phContext, uint fQOP, SecBufferDesc* pMessage, uint MessageSeqNo);

		[DllImport(SECUR32, EntryPoint = "VerifySignature")]
		private static extern int VerifySignatureNative([In] SecHandle phContext, SecBufferDesc* pMessage, uint MessageSeqNo, uint* pfQOP);

		[DllImport(SECUR32, EntryPoint = "GetUserNameExW", CharSet = CharSet.Unicode)]
		private static extern bool GetUserNameEx(int NameFormat, StringBuilder lpNameBuffer, ref int nSize);

		private static readonly object cacheLock = new object();
		private static bool cacheCredentials;
		private static int credentialExpiration;
		private static SecHandle cachedCredentials;
		private static string cachedFor;
		private static DateTime cachedAt;

		private string protocol = "Kerberos";
		private string user;
		private string domain;
		private string password;
		private SecHandle credentials;
		private SecHandle context;
		private long logonId;

		/// <summary>The logon session (LUID) whose credentials are acquired; 0 for the caller's.</summary>
		public IntPtr LogonId
		{
			get { return new IntPtr(logonId); }
			set { logonId = value.ToInt64(); }
		}

		public static bool GetCacheCredentials()
		{
			return cacheCredentials;
		}

		public static void SetCacheCredentials(bool value)
		{
			cacheCredentials = value;
		}

		public static int GetCredentialExpiration()
		{
			return credentialExpiration;
		}

		public static void SetCredentialExpiration(int seconds)
		{
			credentialExpiration = seconds;
		}

		/// <summary>Frees the cached credentials; the next logon acquires new ones.</summary>
		public static void ReleaseCachedCredentials()
		{
			lock (cacheLock)
			{
				if (cachedCredentials != null)
				{
					SecurityBase.FreeCredentialsHandle(cachedCredentials);
					cachedCredentials = null;
					cachedFor = null;
				}
			}
		}

		/// <summary>The SSPI package: the GSS-API mechanism's name (Kerberos, NTLM).</summary>
		public void SetProtocol(string value)
		{
			protocol = value;
		}

		/// <summary>Whether the package is Kerberos, whose names carry a realm.</summary>
		public bool IsKerberos()
		{
			return string.Equals(protocol, "Kerberos", StringComparison.OrdinalIgnoreCase);
		}

		public void SetCredentials(string user, string domain, string password)
		{
			this.user = user;
			this.domain = domain;
			this.password = password;
		}

		/// <summary>
		/// Acquires the credentials of the user given (the logged-on user when none), or takes the
		/// cached ones of the same package and user while they have not expired.
		/// </summary>
		public void AcquireCredentials(string principal, bool serverSide)
		{
			string key = protocol + "\n" + user + "\n" + domain + "\n" + serverSide;
			lock (cacheLock)
			{
				if (cacheCredentials && cachedCredentials != null && cachedFor == key && (credentialExpiration <= 0 || DateTime.UtcNow < cachedAt.AddSeconds(credentialExpiration)))
				{
					credentials = cachedCredentials;
					return;
				}
			}
			SecHandle acquired = new SecHandle();
			int credentialUse = serverSide ? SECPKG_CRED_INBOUND : SECPKG_CRED_OUTBOUND;
			ulong expiry = 0;
			int status;
			long luid = logonId;
			void* pLogonId = luid == 0 ? null : &luid;
			if (string.IsNullOrEmpty(user) && string.IsNullOrEmpty(password))
			{
				status = SecurityBase.AcquireCredentialsHandle(serverSide ? principal : null, protocol, credentialUse, pLogonId, null, 0u, 0u, acquired, &expiry);
			}
			else
			{
				string u = user ?? "", d = domain ?? "", p = password ?? "";
				fixed (char* pUser = u)
				fixed (char* pDomain = d)
				fixed (char* pPassword = p)
				{
					SEC_WINNT_AUTH_IDENTITY identity;
					identity.User = pUser;
					identity.UserLength = u.Length;
					identity.Domain = pDomain;
					identity.DomainLength = d.Length;
					identity.Password = pPassword;
					identity.PasswordLength = p.Length;
					identity.Flags = SEC_WINNT_AUTH_IDENTITY_UNICODE;
					status = SecurityBase.AcquireCredentialsHandle(serverSide ? principal : null, protocol, credentialUse, pLogonId, &identity, 0u, 0u, acquired, &expiry);
				}
			}
			if (status < 0)
			{
				throw new NSSystemException("Error acquiring credentials for " + protocol + ": " + ErrorFormatter.D(status));
			}
			credentials = acquired;
			if (cacheCredentials)
			{
				ReleaseCachedCredentials();
				lock (cacheLock)
				{
					cachedCredentials = acquired;
					cachedFor = key;
					cachedAt = DateTime.UtcNow;
				}
			}
		}

		/// <summary>
		/// One step of the context for the target (service principal): gives the server's token
		/// (none at first) and hands back the token to send; true while the server must answer.
		/// </summary>
		public bool InitializeContext(string target, bool delegateCredentials, bool mutual, byte[] input, out byte[] output)
		{
			if (credentials == null)
			{
				AcquireCredentials(target, false);
			}
			uint flags = ISC_REQ_INTEGRITY | (delegateCredentials ? ISC_REQ_DELEGATE : 0) | (mutual ? ISC_REQ_MUTUAL_AUTH : 0);
			byte[] token = new byte[MaxTokenSize];
			SecHandle newContext = context ?? new SecHandle();
			uint attributes = 0;
			ulong expiry = 0;
			int status;
			fixed (byte* pToken = token)
			fixed (byte* pInput = input)
			{
				SecBuffer outputBuffer;
				outputBuffer.BufferType = SECBUFFER_TOKEN;
				outputBuffer.cbBuffer = token.Length;
				outputBuffer.pvBuffer = pToken;
				SecBufferDesc outputDesc;
				outputDesc.ulVersion = 0;
				outputDesc.cBuffers = 1;
				outputDesc.pBuffers = &outputBuffer;
				SecBuffer inputBuffer;
				inputBuffer.BufferType = SECBUFFER_TOKEN;
				inputBuffer.cbBuffer = input == null ? 0 : input.Length;
				inputBuffer.pvBuffer = pInput;
				SecBufferDesc inputDesc;
				inputDesc.ulVersion = 0;
				inputDesc.cBuffers = 1;
				inputDesc.pBuffers = &inputBuffer;
				status = SecurityBase.InitializeSecurityContext(credentials, context, target, flags, 0, SECURITY_NATIVE_DREP, input == null ? null : &inputDesc, 0, newContext, &outputDesc, ref attributes, ref expiry);
				if (status < 0)
				{
					throw new NSSystemException("Error initializing the security context: " + ErrorFormatter.D(status));
				}
				output = new byte[outputBuffer.cbBuffer];
				Array.Copy(token, output, output.Length);
			}
			context = newContext;
			return status == SEC_I_CONTINUE_NEEDED;
		}

		/// <summary>The user name of the context, or null when it has none yet.</summary>
		public string GetUserName()
		{
			return SystemNTLM.QueryContextAttrNames(context);
		}

		/// <summary>The two buffers (data, then token) of a signature message.</summary>
		private static SecBufferDesc SignatureMessage(SecBuffer* buffers, byte* pData, int dataLength, byte* pSignature, int signatureLength)
		{
			buffers[0].BufferType = SECBUFFER_DATA;
			buffers[0].cbBuffer = dataLength;
			buffers[0].pvBuffer = pData;
			buffers[1].BufferType = SECBUFFER_TOKEN;
			buffers[1].cbBuffer = signatureLength;
			buffers[1].pvBuffer = pSignature;
			SecBufferDesc message;
			message.ulVersion = 0;
			message.cBuffers = 2;
			message.pBuffers = buffers;
			return message;
		}

		/// <summary>The message integrity code (MIC) of data under the context.</summary>
		public byte[] MakeSignature(byte[] data)
		{
			SecPkgContext_Sizes sizes;
			int status = SecurityBase.QueryContextAttributes(context, SECPKG_ATTR_SIZES, &sizes);
			if (status < 0)
			{
				throw new NSSystemException("Error querying the security context: " + ErrorFormatter.D(status));
			}
			byte[] signature = new byte[sizes.cbMaxSignature];
			fixed (byte* pData = data)
			fixed (byte* pSignature = signature)
			{
				SecBuffer* buffers = stackalloc SecBuffer[2];
				SecBufferDesc message = SignatureMessage(buffers, pData, data.Length, pSignature, signature.Length);
				status = MakeSignatureNative(context, 0, &message, 0);
				if (status < 0)
				{
					throw new NSSystemException("Error signing the message: " + ErrorFormatter.D(status));
				}
				byte[] result = new byte[buffers[1].cbBuffer];
				Array.Copy(signature, result, result.Length);
				return result;
			}
		}

		/// <summary>Checks the message integrity code of data; throws when it does not match.</summary>
		public void VerifySignature(byte[] data, byte[] signature)
		{
			fixed (byte* pData = data)
			fixed (byte* pSignature = signature)
			{
				SecBuffer* buffers = stackalloc SecBuffer[2];
				SecBufferDesc message = SignatureMessage(buffers, pData, data.Length, pSignature, signature.Length);
				uint qop = 0;
				int status = VerifySignatureNative(context, &message, 0, &qop);
				if (status < 0)
				{
					throw new NSSystemException("Error verifying the message signature: " + ErrorFormatter.D(status));
				}
			}
		}

		/// <summary>The realm of the name (user@REALM), or for none of the logged-on user's principal name.</summary>
		public string LookupRealm(string name)
		{
			if (name == null)
			{
				StringBuilder principal = new StringBuilder(1024);
				int size = principal.Capacity;
				if (!GetUserNameEx(NameUserPrincipal, principal, ref size))
				{
					throw new NSSystemException("Error looking up the user principal name: " + ErrorFormatter.D(Marshal.GetLastWin32Error()));
				}
				name = principal.ToString();
			}
			int at = name.LastIndexOf('@');
			return at < 0 ? "" : name.Substring(at + 1);
		}

		/// <summary>Deletes the context and frees the credentials unless the cache keeps them.</summary>
		public void Release()
		{
			if (context != null)
			{
				WinSSL.DeleteSecurityContext.Invoke(context);
				context = null;
			}
			lock (cacheLock)
			{
				if (credentials != null && credentials != cachedCredentials)
				{
					SecurityBase.FreeCredentialsHandle(credentials);
				}
			}
			credentials = null;
		}
	}
}
