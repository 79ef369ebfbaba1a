using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using StringBuilder = System.Text.StringBuilder;

namespace kwo170n
{
    /// <summary>
    /// RC2 parameters: an integer version code followed by the IV element.
    /// </summary>
    internal sealed class Rc2ParametersElement : BerElement
    {
        public Rc2ParametersElement()
        {
            base.x = 48;
        }
        //
        public const int L = 223;
        //
        public void f(int b)
        {
            switch (b)
            {
                case 40:
                    {
                        x.H = 160;
                        break;
                    };
                case 64:
                    {
                        x.H = 120;
                        break;
                    };
                case 128:
                    {
                        x.H = 58;
                        break;
                    };
                default:
                    throw new CodedException(Rc2ParametersElement.L, "Unsupported key size for RC2.");
            }
        }

        /// <summary>
        /// Inverse of f; a code outside 160, 120 and 58 throws instead of guessing a size.
        /// </summary>
        public int K()
        {
            switch (x.H)
            {
                case 160:
                    return 40;
                case 120:
                    return 64;
                case 58:
                    return 128;
                default:
                    throw new CodedException(Rc2ParametersElement.L, "Unsupported key size for RC2.");
            }
        }

        public override void GF(BerEncodingBuffer b)
        {
            BerEncodingBuffer c = new BerEncodingBuffer();
            x.GF(c);
            igy.GF(c);
            //
            c.Hc(base.x);
            b.HY(c.Jt());
        }
        //
        protected internal override int Yc(byte[] b, int c)
        {
            c = x.Ye(b, c);
            if (!x.P)
            {
                return c;
            }
            //
            c = igy.Ye(b, c);
            if (!igy.P)
            {
                return c;
            }
            // Trailing fields after the IV are ignored.
            c = E(b, c);    // Just ignore it
            return c;
        }
        //
        internal IntegerElement x = new IntegerElement();
        internal OctetString igy = new OctetString();
    }
}
