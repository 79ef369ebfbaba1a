/*
 * Wraps a System.Uri parsed from the constructor's string and returns its parts through helper
 * calls, each of which receives the stored Uri.
 */
using System;

namespace Asn1Codec
{
    public class UriInfo
    {
        /// <summary>
        /// Created with the instance, so address is assigned before any getter can run.
        /// </summary>
        private DsaKeyPacket.ReceiveState state = new DsaKeyPacket.ReceiveState();

        public UriInfo(string url)
        {
            // new Uri throws for a null, malformed or relative string, so a constructed UriInfo
            // always holds an absolute address.
            state.address = new Uri(url);
        }

        public string GetUriString()
        {
            return ProviderSession.ExtractHost<Uri>(state.address, 854, 832);
        }

        public string GetHost()
        {
            return UriPathElement.GetUriPath<Uri>(state.address, 545, 601);
        }

        public string GetQuery()
        {
            return ConnectionManager.ResolveUriSegment<Uri>(state.address, 145, 198);
        }

        public int GetPort()
        {
            return SessionBase2.F<Uri>(state.address, 544, '\u020B');
        }

        public string GetScheme()
        {
            return ConnectionManager.ResolveUriSegment<Uri>(state.address, 889, 815);
        }

        public bool IsSecure()
        {
            return dbops.RealDbModifier.IsDefaultPortUri<Uri>(state.address, 235, 168);
        }
    }
}
