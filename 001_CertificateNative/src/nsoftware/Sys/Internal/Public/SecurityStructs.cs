using System;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// CredHandle / CtxtHandle of sspi.h. A class, so that a null handle passes a null pointer and a
	/// handle given to the SSPI calls is filled in place.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class SecHandle
	{
		public IntPtr dwLower;
		public IntPtr dwUpper;
	}

	/// <summary>
	/// SecBuffer of sspi.h.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct SecBuffer
	{
		public int cbBuffer;
		public uint BufferType;
		public byte* pvBuffer;
	}

	/// <summary>
	/// SecBufferDesc of sspi.h.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct SecBufferDesc
	{
		public uint ulVersion;
		public int cBuffers;
		public SecBuffer* pBuffers;
	}

	/// <summary>
	/// SecPkgContext_StreamSizes of sspi.h (attribute SECPKG_ATTR_STREAM_SIZES, 4).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SecPkgContext_StreamSizes
	{
		public int cbHeader;
		public int cbTrailer;
		public int cbMaximumMessage;
		public int cBuffers;
		public int cbBlockSize;
	}

	/// <summary>
	/// SecPkgContext_ConnectionInfo of schannel.h (attribute SECPKG_ATTR_CONNECTION_INFO, 0x5a).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SecPkgContext_ConnectionInfo
	{
		public uint dwProtocol;
		public uint aiCipher;
		public int dwCipherStrength;
		public uint aiHash;
		public int dwHashStrength;
		public uint aiExch;
		public int dwExchStrength;
	}

	/// <summary>
	/// SCHANNEL_ALERT_TOKEN of schannel.h, applied with ApplyControlToken.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SCHANNEL_ALERT_TOKEN
	{
		public uint dwTokenType;
		public uint dwAlertType;
		public uint dwAlertNumber;
	}
}
