using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Digests;

namespace Asn1Codec
{
    /// <summary>
    /// MD2 (RFC 1319), a 128-bit digest, computed by the BouncyCastle digest.
    /// </summary>
    internal sealed class Md2Hash : HashAlgorithm
    {
        private readonly MD2Digest digest = new MD2Digest();

        public Md2Hash()
        {
            HashSizeValue = 128;
        }

        public override void Initialize()
        {
            digest.Reset();
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            digest.BlockUpdate(array, ibStart, cbSize);
        }

        /// <summary>
        /// DoFinal also resets the digest, so the object is ready for the next message.
        /// </summary>
        protected override byte[] HashFinal()
        {
            byte[] result = new byte[digest.GetDigestSize()];
            digest.DoFinal(result, 0);
            return result;
        }
    }
}
