using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// Base of the managed DSA: the key parts and generation state its subclass keeps (M is p,
    /// a is q, b is y, L is the private x, r the counter of the prime search, l whether imported
    /// keys must have a legal size), and the framework's signature calls routed to the
    /// subclass's hash signing and checking.
    /// </summary>
    internal abstract class DsaAlgorithmBase : DSA
    {
        protected BigNumber M;
        protected BigNumber a;
        protected BigNumber b;
        protected BigNumber L;
        protected int r;
        protected bool l;

        public abstract byte[] SignHash(byte[] rgbHash);

        public abstract bool VerifySignatureValue(byte[] rgbHash, byte[] rgbSignature);

        public override byte[] CreateSignature(byte[] rgbHash)
        {
            return SignHash(rgbHash);
        }

        public override bool VerifySignature(byte[] rgbHash, byte[] rgbSignature)
        {
            return VerifySignatureValue(rgbHash, rgbSignature);
        }
    }
}
