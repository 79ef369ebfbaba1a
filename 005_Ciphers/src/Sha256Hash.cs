/*
 * Binds the keyed hash base to "SHA256", with an optional key. It also forwards a search for the
 * data offset and length within an SSL buffer set to SSLSockFilter.LocateData.
 */
#pragma warning disable 659

namespace Ciphers
{
    internal sealed partial class Sha256Hash : KeyedHashBase
    {
        public Sha256Hash() : this(null) { }

        public Sha256Hash(byte[] i) : base("SHA256", i) { }


        internal static void LocateSslData(byte[] data, nsoftware.Sys.Internal.Public.SecBuffer[] buffers, ref int offset, ref int length, int key1, char key2)
        {
            nsoftware.Sys.Internal.Public.SSLSockFilter.LocateData(data, buffers, ref offset, ref length);
        }
    }
}
