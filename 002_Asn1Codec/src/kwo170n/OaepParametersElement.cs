using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using StringBuilder = System.Text.StringBuilder;

namespace kwo170n
{
    /// <summary>
    /// Sequence of three optional explicitly tagged fields [0], [1], [2]; the defaults carry the
    /// 1.3.14.3.2.26 digest.
    /// </summary>
    internal sealed class OaepParametersElement : ObjectIdentifierElement
    {
        public OaepParametersElement()
        {
            base.x = 48;
            x.x.R = "1.3.14.3.2.26";
        }
        //
        protected internal override void jM()
        {
        }
        //
        protected internal override int Yc(byte[] b, int c)
        {
            BerElement rgt;
            // B peeks the next tag; each context tag is matched in turn, so the fields must appear
            // in [0], [1], [2] order.
            if (B(b, c) == 160)
            {
                rgt = new BerElement();
                rgt.T(160);
                c = rgt.Ye(b, c);
                x = new AlgorithmIdentifierElement();
                x.u(rgt.t);
            }

            if (B(b, c) == 161)
            {
                rgt = new BerElement();
                rgt.T(161);
                c = rgt.Ye(b, c);
                igz = new MaskGenerationAlgorithmIdentifier();
                igz.u(rgt.t);
            }

            if (B(b, c) == 162)
            {
                rgt = new BerElement();
                rgt.T(162);
                c = rgt.Ye(b, c);
                y = new AlgorithmIdentifierElement();
                y.u(rgt.t);
            }
            // Every field is optional, so decoding succeeds even when none is present.
            P = true;
            return c;
        }
        //
        public override void GF(BerEncodingBuffer b)
        {
            BerEncodingBuffer c = new BerEncodingBuffer();
            BerEncodingBuffer d;
            //
            if (x.x.R != "1.3.14.3.2.26")
            {
                d = new BerEncodingBuffer();
                x.GF(d);
                d.Hc(160);
                c.HY(d.Jt());
            }
            //
            if (igz.i.x.R != "1.3.14.3.2.26")
            {
                d = new BerEncodingBuffer();
                igz.GF(d);
                d.Hc(161);
                c.HY(d.Jt());
            }
            //
            if (!string.IsNullOrEmpty(y.x.R))
            {
                d = new BerEncodingBuffer();
                y.GF(d);
                d.Hc(162);
                c.HY(d.Jt());
            }
            //
            c.Hc(base.x);
            b.HY(c.Jt());
        }

        internal AlgorithmIdentifierElement x = new AlgorithmIdentifierElement();

        internal MaskGenerationAlgorithmIdentifier igz = new MaskGenerationAlgorithmIdentifier();

        internal AlgorithmIdentifierElement y = new AlgorithmIdentifierElement();

    }
}
