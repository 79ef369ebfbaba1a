using System;
using System.Collections;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;

namespace Ciphers
{
	internal sealed partial class Sha224Algorithm
	{
        internal static bool FreeCertContext(IntPtr certContext, int i, short s)
        {
            return nsoftware.Sys.Internal.Public.WinSSL.CertFreeCertificateContext(certContext);
        }
	}
}
