using System;
using System.Reflection;

namespace Ciphers
{
	/// <summary>
	/// Call helpers of the secure channel and the script session, and the holder of a native
	/// provider handle.
	/// </summary>
	internal static class FileOpsState
	{
		internal struct NativeHandle
		{
			internal IntPtr Pointer;
		}

		/// <summary>A new Schannel credentials handle for the protocols, the side and the certificate.</summary>
		internal static object AcquireCredentialHandle<T0, T1, T2>(int protocol, bool serverProto, bool clientAuth, bool serverAuth, int expires, T0 principals, T2 mapper, IntPtr certData, T1 credentials, int key1, int key2) where T0 : class where T1 : class where T2 : class
		{
			return CertificateNative.CertificateHelper.AcquireCredentials(protocol, serverProto, clientAuth, serverAuth, expires, (string)(object)principals, (string)(object)mapper, certData, (nsoftware.Sys.Internal.Public.SecHandle)(object)credentials);
		}

		internal static object FindPropertyInfo<T0, T1>(T1 type, T0 name, int key1, int key2) where T0 : class where T1 : Type
		{
			return type.GetProperty((string)(object)name);
		}
	}
}
