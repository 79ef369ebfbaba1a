using System.Security.Cryptography;

namespace Asn1Codec
{
    internal sealed partial class TransformedResultSet
    {
        /// <summary>
        /// An NTLM authenticator's state (NtlmAuthenticator): the charset (A), the user, password
        /// and server last used (j, u, X), the workstation name y, the SSPI credential and context handles
        /// (I, C), the sealing transform (G), the server signing key (n), the sequence number (W),
        /// the session-key and second flags (m, div) and the message text built (L).
        /// </summary>
        internal struct TransferState
        {
            internal string A;
            internal string j;
            internal string u;
            internal string X;
            internal string y;
            internal object I;
            internal object C;
            internal ICryptoTransform G;
            internal byte[] n;
            internal int W;
            internal bool m;
            internal bool div;
            internal TextBuilder2 L;
        }
    }
}
