/*
 * Binds the keyed hash base to "SHA384", with an optional key that defaults to null. Two static
 * helpers pass through their calls. One ends an asynchronous WebRequest request-stream call, and
 * the other asks CertMgrLib for a certificate's chain context with the given flags.
 */
using System;
using System.Net;

#pragma warning disable 659

namespace Ciphers
{
    internal sealed partial class Sha384Hash : KeyedHashBase
    {
        public Sha384Hash() : this(null) { }

        public Sha384Hash(byte[] b) : base("SHA384", b) { }

        internal static System.IO.Stream EndRequestStream<TRequest, TResult>(TRequest request, TResult asyncResult, int key1, int key2) where TRequest : WebRequest where TResult : IAsyncResult
        {
            return request.EndGetRequestStream(asyncResult);
        }

        internal static IntPtr GetCertChain(IntPtr certificate, int flags, short key1, int key2)
        {
            return nsoftware.Sys.Internal.Public.CertMgrLib.GetChainContext(certificate, flags);
        }
    }
}
