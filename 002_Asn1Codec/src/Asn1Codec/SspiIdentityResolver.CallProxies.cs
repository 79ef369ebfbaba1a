using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
    internal partial class SspiIdentityResolver
    {
        /// <summary>Call proxy: the user name of the SSPI credentials.</summary>
        internal static string n<T0>(T0 credentials, char key1, int key2) where T0 : SecHandle
        {
            return SystemNTLM.QueryCredentialsAttrNames(credentials);
        }
    }
}
