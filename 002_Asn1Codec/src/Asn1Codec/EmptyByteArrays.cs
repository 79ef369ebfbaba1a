using System;

namespace Asn1Codec
{
	/// <summary>
	/// The base of the session classes (the part SessionBase and kwo170n Rdd play elsewhere): the error codes,
	/// buffer sizes, byte sequences and platform switches its callers read. The instance members come with the
	/// sessions that call them.
	/// </summary>
	internal partial class EmptyByteArrays
	{
		public const int b = 301;
		public const int I = 305;
		public const int ReadErrorCode = 305;
		public const int WriteFailedCode = 305;
		public const int A = 702;
		public const int NotAvailableCode = 702;

		public const int m = 65536;
		public const int BufferSize = 65536;
		public const int DefaultSocketBufferSize = 65536;

		/// <summary>CERT_SYSTEM_STORE_CURRENT_USER, the store location the current user's stores are listed from.</summary>
		public const int CurrentUserStoreLocation = 65536;

		public static byte[] bcg = new byte[0];
		public static byte[] W = new byte[] { 13 };
		public static byte[] bch = new byte[] { 10 };
		public static byte[] bci = new byte[] { 13, 10 };
		public static string bcm = "\\";

		/// <summary>The platform security API is used (false once the internal provider is chosen).</summary>
		public static bool SslCertValid = true;

		/// <summary>The FIPS compliant API is used.</summary>
		public static bool bco = false;

		/// <summary>The code runs on Mono.</summary>
		public static bool TrustValidationEnabled = false;

		public static byte[] Empty
		{
			get { return bcg; }
		}

		public static bool NativeApiAvailable
		{
			get { return SslCertValid; }
		}

		public static bool x()
		{
			return TrustValidationEnabled;
		}

		public static bool IsNonWindows()
		{
			return TrustValidationEnabled;
		}

		static EmptyByteArrays()
		{
			// On Mono the platform API is used only on Windows.
			if (Type.GetType("Mono.Runtime") != null)
			{
				TrustValidationEnabled = true;
				SslCertValid = Environment.OSVersion.Platform == PlatformID.Win32NT || Environment.OSVersion.Platform == PlatformID.Win32S
					|| Environment.OSVersion.Platform == PlatformID.Win32Windows || Environment.OSVersion.Platform == PlatformID.WinCE;
			}
		}
	}
}
