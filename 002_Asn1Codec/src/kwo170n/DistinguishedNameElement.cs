using System.Security.Cryptography.X509Certificates;

namespace kwo170n
{
    /// <summary>
    /// Wrapper that encodes and decodes a name directly through v without adding its own tag.
    /// </summary>
    internal sealed class DistinguishedNameElement : BerElement
    {
        public override void GF(BerEncodingBuffer b)
        {
            v.GF(b);
        }
        //
        public override int Ye(byte[] b, int c)
        {
            // A name already complete reads nothing, leaving the offset unchanged.
            if (P)
            {
                return c;
            }
            //
            c = v.Ye(b, c);
            // Success of this wrapper follows the inner name.
            P = v.P;
            return c;
        }
        //
        internal DistinguishedNameSequence v = new DistinguishedNameSequence();
    }
}
