using System;
using CertificateNative;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// The Schannel steps of CertificateNative.SchannelHelper as the callers name them.
	/// </summary>
	public static unsafe class SSLSockFilter
	{
		public static int QueryContextAttributes(SecHandle context, ref SecPkgContext_ConnectionInfo info)
		{
			return SchannelHelper.QueryConnectionInfo(context, ref info);
		}

		public static int QueryContextAttributes(SecHandle context, ref SecPkgContext_StreamSizes sizes)
		{
			return SchannelHelper.QueryStreamSizes(context, ref sizes);
		}

		/// <summary>The remote certificate (SECPKG_ATTR_REMOTE_CERT_CONTEXT).</summary>
		public static int QueryContextAttributes(SecHandle context, ref IntPtr certContext)
		{
			return SchannelHelper.QueryCertificate(context, ref certContext);
		}

		public static void FreeContextBuffer(SecBuffer buffer)
		{
			SchannelHelper.FreeBuffer(buffer);
		}

		public static byte[] GetBuffer(SecBuffer buffer)
		{
			return SchannelHelper.ToByteArray(buffer);
		}

		public static IntPtr GetPVBuffer(SecBuffer buffer)
		{
			return SchannelHelper.GetBufferPointer(buffer);
		}

		public static void SaveExtra(byte[] data, SecBuffer[] buffers, ref int offset)
		{
			SchannelHelper.ExtractExtraData(data, buffers, ref offset);
		}

		public static int DecryptData(SecBuffer[] buffers, SecHandle context, byte[] data, int start, int end)
		{
			return SchannelHelper.DecryptBuffer(buffers, context, data, start, end);
		}

		public static int GetSecurityContext(byte[] data, SecBuffer[] buffers, uint contextRequirements, SecHandle credentials, bool server, int end, int start, ref SecBuffer output, ref SecHandle context, ref uint contextAttributes, ref ulong expiry)
		{
			return SchannelHelper.StepHandshake(data, buffers, contextRequirements, credentials, server, end, start, ref output, ref context, ref contextAttributes, ref expiry);
		}

		public static int InitalizeSecurityContext(SecHandle credentials, string targetName, uint contextRequirements, ref uint contextAttributes, ref ulong expiry, ref SecHandle context, byte[] input, uint inputBufferType, ref SecBuffer output)
		{
			return SchannelHelper.InitializeClientContext(credentials, targetName, contextRequirements, ref contextAttributes, ref expiry, ref context, input, inputBufferType, ref output);
		}

		public static bool VerifyCertificateChainPolicy(string serverName, IntPtr chainContext, uint authType, int flags, ref CERT_CHAIN_POLICY_STATUS status)
		{
			return SchannelHelper.VerifyChainPolicy(serverName, chainContext, authType, flags, ref status);
		}

		/// <summary>
		/// Finds the decrypted data among the buffers DecryptMessage left (the first of type
		/// SECBUFFER_DATA, 1) and gives its offset in data and its length; both stay as they are
		/// when there is none.
		/// </summary>
		public static void LocateData(byte[] data, SecBuffer[] buffers, ref int offset, ref int length)
		{
			fixed (byte* p = data)
			{
				for (int i = 0; i < buffers.Length; i++)
				{
					if (buffers[i].BufferType == 1 && buffers[i].pvBuffer != null)
					{
						offset = (int)(buffers[i].pvBuffer - p);
						length = buffers[i].cbBuffer;
						return;
					}
				}
			}
		}
	}
}
