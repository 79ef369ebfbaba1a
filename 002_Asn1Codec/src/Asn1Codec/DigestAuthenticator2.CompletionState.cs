using System;
using EvdeFen.Sql;

namespace Asn1Codec
{
    internal sealed partial class DigestAuthenticator2
    {
        /// <summary>
        /// A wrapping result set's state (ProxyResultSet): the wrapped set and the callbacks told
        /// of failure (false) and of the close (true).
        /// </summary>
        internal struct CompletionState
        {
            internal IResultSet Results;
            internal Action<bool> OnSuccess;
            internal Action<bool> OnFailure;
        }
    }
}
