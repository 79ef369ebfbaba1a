using System.Security.Cryptography;

namespace Asn1Codec
{
    public partial class StreamSink
    {
        internal static RSAParameters ExportRsaParameters<T0>(T0 rsa, bool includePrivateParameters, char key1, char key2) where T0 : RSA
        {
            return rsa.ExportParameters(includePrivateParameters);
        }
    }
}
