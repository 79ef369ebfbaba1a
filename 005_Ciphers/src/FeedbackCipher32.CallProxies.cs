using System.Security.Cryptography;
using System;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
	internal sealed partial class FeedbackCipher32
	{
		internal static IntPtr GetCertificateChain(IntPtr handle, int key, int check) => CertMgrLib.GetChain(handle);
	}
}
