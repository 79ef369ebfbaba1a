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
	        /// <summary>
        /// The value is boxed into a non-generic Queue, and the two trailing parameters are
        /// ignored.
        /// </summary>
        internal static void EnqueueValue<T0, T1>(T0 queue, T1 value, int i, short s) where T0 : Queue
        {
            queue.Enqueue(value);
        }
}
}
