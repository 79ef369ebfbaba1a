/*
 * Wraps one FFS signature with the FFR key it belongs to and a status number that m moves through
 * during verification. The field accessors fall back to fixed defaults whenever FFn.Q reports true
 * for the signature. The text methods reuse per-instance buffers held in m_info. v loads the key
 * and signature and resets the status to 1, so callers that need another status must set it
 * afterwards with L, as Clone does.
 */
using System;
using kwo170n;
using System.Security.Principal;
using System.Security;
using System.Windows.Forms;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;
using System.Web.Hosting;

namespace kwo170n
{
    internal sealed class FRa : RdE, ICloneable
    {
        private FFS m_signature;
        /// <summary>
        /// Status values set here: 1 after construction or v, 0 when m finds that the signature's
        /// 8-byte value does not match the given key, 2 after a successful check, and 4 when FFn.Q
        /// reports true.
        /// </summary>
        private int m_status;
        private Rva.aid m_info;

        public FRa()
        {
            this.m_info = new Rva.aid();
            this.m_info.G = new FFR();
            this.m_signature = new FFS();
            this.m_info.f = new GrowableByteBuffer();
            this.m_info.w = new GrowableByteBuffer();
            this.m_status = 1;
            ((FRS)this.m_signature).Q();
            this.m_info.G.Q();
        }


        /// <summary>
        /// A null key leaves the stored key untouched, while the signature is reloaded on every
        /// call.
        /// </summary>
        internal void v(FFR key, FFS signature)
        {
            if (key != null)
            {
                this.m_info.G.P(((FRS)key).v(), ((FRS)key).O());
            }
            this.m_signature.P(((FRS)signature).v(), ((FRS)signature).O());
            this.m_status = 1;
        }

        public bool g()
        {
            return this.m_signature.L() == 32;
        }


        public FFS H()
        {
            return (FFS)this.m_signature;
        }


        public FFR u()
        {
            return (FFR)this.m_info.G;
        }


        public long T()
        {
            return FFn.Q(this.m_signature) ? FgL.r() : this.m_signature.aa();
        }


        public int r()
        {
            return FFn.Q(this.m_signature) ? 1 : this.m_signature.i();
        }


        public int J()
        {
            return FFn.Q(this.m_signature) ? 2 : this.m_signature.f();
        }


        public int w()
        {
            return FFn.Q(this.m_signature) ? 31 : this.m_signature.L();
        }


        /// <summary>
        /// The signature's af() output is staged in a temporary buffer and passed through FgL.dd
        /// into m_info.f. That buffer is reused on every call, after D() is invoked on it.
        /// </summary>
        public string C()
        {
            this.m_info.f.D();
            GrowableByteBuffer buffer = new GrowableByteBuffer();
            buffer.SR(this.m_signature.af());
            FgL.dd(buffer.w(), buffer.O(), this.m_info.f);
            return this.m_info.f.i() as string;
        }


        public int N()
        {
            return this.m_status;
        }


        public void L(int value)
        {
            this.m_status = value;
        }


        /// <summary>
        /// Converts only the first 8 bytes of ab(), written into the reused m_info.w buffer.
        /// </summary>
        public string P()
        {
            this.m_info.w.D();
            FgL.dd(this.m_signature.ab(), 8, this.m_info.w);
            return this.m_info.w.i() as string;
        }


        public int L()
        {
            return this.m_signature.ay();
        }


        public void S(GrowableByteBuffer buffer)
        {
            buffer.S(this.m_signature.an());
        }


        public bool X(long time)
        {
            return this.m_signature.aa() > time;
        }


        public void m(FFR key)
        {
            // Statuses 2 and 4 are final, so a second call does no work and cannot throw.
            if (this.m_status == 2 || this.m_status == 4)
            {
                return;
            }

            if (FFn.Q(this.m_signature))
            {
                this.m_status = 4;
                return;
            }
            GrowableByteBuffer keyId = new GrowableByteBuffer();
            key.X(keyId);
            // Only the first 8 bytes of ab() are compared with the key's X output. A key that does
            // not match is not an error; it just sets status 0.
            if (keyId.X(this.m_signature.ab(), 8))
            {
                if (!this.m_signature.D(key, (FRS)this.m_info.G))
                {
                    throw new CodedException(119, "Revocation signature is not valid!");
                }
                this.m_status = 2;
            }
            else
            {
                this.m_status = 0;
            }
        }


        public override object Clone()
        {
            FRa copy = new FRa();
            // v runs before L because v resets the status to 1.
            copy.v(this.m_info.G, this.m_signature);
            copy.L(this.m_status);
            return copy;
        }
    }
}
