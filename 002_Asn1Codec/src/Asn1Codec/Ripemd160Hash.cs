using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Digests;

namespace Asn1Codec
{
    /// <summary>
    /// RIPEMD-160, a 160-bit digest, computed by the BouncyCastle digest.
    /// </summary>
    internal sealed class Ripemd160Hash : HashAlgorithm
    {
        private readonly RipeMD160Digest digest = new RipeMD160Digest();

        public Ripemd160Hash()
        {
            HashSizeValue = 160;
        }

        /// <summary>A new instance with a copy of the digest state; both can go on hashing on their own.</summary>
        public object Clone()
        {
            Ripemd160Hash copy = new Ripemd160Hash();
            copy.digest.Reset(digest);
            return copy;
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
