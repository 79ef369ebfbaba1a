/*
 * Builds buffered streams over in-memory byte arrays, and holds two small forwarding helpers for
 * web requests and certificate pointers.
 */
using System;
using System.IO;
using System.Net;

namespace Asn1Codec {
    internal sealed class MemoryBackedStream : BufferedStreamBase
    {
        internal MemoryBackedStream(byte[] buffer) : base(new MemoryStream(buffer)) {
        }
        /// <summary>
        /// Only the window of count bytes starting at index is exposed, and the array is wrapped
        /// rather than copied.
        /// </summary>
        internal MemoryBackedStream(byte[] buffer, int index, int count) : base(new MemoryStream(buffer,index,count)) {
        }
        /// <summary>
        /// value2 becomes the method only if it is a string, because as yields null otherwise;
        /// value3 and value4 are unused.
        /// </summary>
        internal static void SetRequestMethod<T0,T1>(T1 value, T0 value2, int value3, short value4) where T0:class where T1:WebRequest {
            value.Method = value2 as string;
        }
        internal static System.IntPtr GetCertificateInfo(System.IntPtr ptr, short value2, int value3) {
            return nsoftware.Sys.Internal.Public.CertMgrLib.GetCertInfo(ptr);
        }
    }
}
