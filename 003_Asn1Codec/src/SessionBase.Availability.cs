using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
    internal partial class SessionBase
    {
        /// <summary>Whether the runtime gives SHA-256 (the SSH host key fingerprint's default hash; MD5 otherwise).</summary>
        public static bool Sha256Available
        {
            get { return CryptoConfig.CreateFromName("SHA256") != null; }
        }

        /// <summary>Whether GSS-API logons can be made: they go through the system's SSPI (secur32), which Windows alone has.</summary>
        public static bool GssapiAvailable
        {
            get { return IsWindowsPlatform(); }
        }
    }
}
