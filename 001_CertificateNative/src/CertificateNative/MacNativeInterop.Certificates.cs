using System;
using System.Runtime.InteropServices;

namespace CertificateNative
{
	sealed partial class MacNativeInterop
	{
		/// <summary>
		/// A SecCertificateRef from DER bytes: the bytes are copied into a CFData, the certificate
		/// is made from it and the CFData is released. Throws when the bytes are no certificate.
		/// </summary>
		internal static unsafe IntPtr CreateSecCertificate(byte[] der)
		{
			if (der == null)
			{
				throw new nsoftware.Sys.Internal.Public.NSSystemException("Certificate should not be null.");
			}
			IntPtr data;
			fixed (byte* p = der)
			{
				data = CFDataCreate(IntPtr.Zero, (IntPtr)p, (IntPtr)der.Length);
			}
			if (data == IntPtr.Zero)
			{
				throw new nsoftware.Sys.Internal.Public.NSSystemException("CFDataCreate failed.");
			}
			try
			{
				IntPtr certificate = SecCertificateCreateWithData(IntPtr.Zero, data);
				if (certificate == IntPtr.Zero)
				{
					throw new nsoftware.Sys.Internal.Public.NSSystemException("SecCertificateCreateWithData failed.");
				}
				return certificate;
			}
			finally
			{
				SafeRelease(data);
			}
		}
	}
}
