using System;
using MelmeTro;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers {
    internal sealed partial class Pbkdf2 {
        /// <summary>
        /// The parameter order is first, second, third. Values that are not strings are joined as
        /// empty. The seeds are ignored.
        /// </summary>
        internal static string JoinStrings<T0, T1, T2>(T0 first, T2 second, T1 third, char seedA, char seedB) where T0 : class where T1 : class where T2 : class
        {
            return string.Concat(first as string, second as string, third as string);
        }
            /// <summary>
        /// The seeds are unused. The result and status come straight from the chain policy check.
        /// </summary>
        internal static bool VerifyChainPolicy<T0>(T0 policyOid, System.IntPtr chainContext, uint flags, int serverType, ref nsoftware.Sys.Internal.Public.CERT_CHAIN_POLICY_STATUS status, char seedA, char seedB) where T0 : class
        {
            return nsoftware.Sys.Internal.Public.SSLSockFilter.VerifyCertificateChainPolicy(policyOid as string, chainContext, flags, serverType, ref status);
        }
}
}
