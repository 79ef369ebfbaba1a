/*
 * Holds four date component sets and wraps pointer-to-integer conversion and reading the HTTP verb
 * from an ASP.NET worker request.
 */
namespace Asn1Codec {
    using System;
    using System.Web;

    internal sealed class RequestContext {
        public DateComponents Start = new DateComponents();

        public DateComponents Middle = new DateComponents();

        public DateComponents Finish = new DateComponents();

        public DateComponents Close = new DateComponents();

        public RequestContext() {
        }

        /// <summary>
        /// ToInt64 widens the value in a 32-bit process and cannot overflow; the ref pointer is
        /// only read.
        /// </summary>
        internal static long PointerToLong(ref IntPtr pointer, int seed1, short seed2) {
            return pointer.ToInt64();
        }

        internal static string GetHttpVerb<TRequest>(TRequest request, short seed1, int seed2) where TRequest : HttpWorkerRequest {
            return request.GetHttpVerbName();
        }
    }
}
