using kwo170n;
using System;
using System.Collections;
using System.Data.Common;

namespace kwo170n
{
    internal class FBB : IXmlParseListener, IDisposable
    {
        private RYQ inner = null;

        private nwO listener = null;

        public FBB() : this(null)
        {
        }

        public FBB(nwO b)
        {
            this.listener = b;
            try
            {
                this.inner = new RYQ(this, this);
                this.inner.DK(true);
                this.inner.DG(true);
                this.inner.Dv(true);
                this.inner.XX("");
            }
            catch (CodedException)
            {
            }
        }

        public void Dispose()
        {
            if (this.inner != null)
            {
                this.inner.Dispose();
                this.inner = null;
            }
        }

        public void y(nwO b)
        {
            this.listener = b;
        }

        public bool zF()
        {
            return this.inner.YX();
        }

        public void P(bool b)
        {
            try
            {
                this.inner.DK(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string zV()
        {
            return this.inner.Yr() as string;
        }

        public void a(string b)
        {
            try
            {
                this.inner.Dn(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string zz()
        {
            return this.inner.Yw() as string;
        }

        public void L(string b)
        {
            try
            {
                this.inner.Dm(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public bool lAA()
        {
            return this.inner.Yf();
        }

        public void C(bool b)
        {
            try
            {
                this.inner.DG(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public int lAl()
        {
            return aR.O<ArrayList>(this.inner.Yg(), '̥', '̀');
        }

        public string m(int b)
        {
            return ((Rag)MM.E<ArrayList>(this.inner.Yg(), b, 888, 886)).K() as string;
        }

        public void S(int b, string c)
        {
            try
            {
                ((Rag)MM.E<ArrayList>(this.inner.Yg(), b, 904, 902)).B(c);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string B(int b)
        {
            return ((Rag)MM.E<ArrayList>(this.inner.Yg(), b, 42, 36)).f() as string;
        }

        public void P(int b, string c)
        {
            try
            {
                ((Rag)MM.E<ArrayList>(this.inner.Yg(), b, 804, 810)).T(c);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public int lAx()
        {
            return this.inner.pE();
        }

        public bool lAe()
        {
            return this.inner.YJ();
        }

        public void yx(bool b)
        {
            try
            {
                this.inner.Dv(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public int lAc()
        {
            return aR.O<ArrayList>(this.inner.bX(), 'ʬ', 'ˉ');
        }

        public string yy(int b)
        {
            return ((Rak)MM.E<ArrayList>(this.inner.bX(), b, 295, 297)).y() as string;
        }

        public string yk(int b)
        {
            return ((Rak)MM.E<ArrayList>(this.inner.bX(), b, 337, 351)).D() as string;
        }

        public string yF(int b)
        {
            return ((Rak)MM.E<ArrayList>(this.inner.bX(), b, 696, 694)).X() as string;
        }

        public string ys(int b)
        {
            return ((Rak)MM.E<ArrayList>(this.inner.bX(), b, 356, 362)).C() as string;
        }

        public int lAI()
        {
            return aR.O<ArrayList>(this.inner.bJ(), 'ť', 'Ā');
        }

        public string yP(int b)
        {
            return ((RaF)MM.E<ArrayList>(this.inner.bJ(), b, 198, 200)).J() as string;
        }

        public string yn(int b)
        {
            return ((RaF)MM.E<ArrayList>(this.inner.bJ(), b, 397, 387)).v() as string;
        }

        public string yU(int b)
        {
            return ((RaF)MM.E<ArrayList>(this.inner.bJ(), b, 152, 150)).Q() as string;
        }

        public string yq(int b)
        {
            return ((RaF)MM.E<ArrayList>(this.inner.bJ(), b, 953, 951)).FJ() as string;
        }

        public string lAR()
        {
            return this.inner.pw() as string;
        }

        public string lAY()
        {
            return this.inner.pi() as string;
        }

        public string lAk()
        {
            return this.inner.pf() as string;
        }

        public string lAt()
        {
            return this.inner.Ug() as string;
        }

        public void yt(string b)
        {
            try
            {
                this.inner.XX(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string lAU()
        {
            return this.inner.pJ() as string;
        }

        public string lAW()
        {
            return this.inner.pg() as string;
        }

        public string lAp()
        {
            return this.inner.UE() as string;
        }

        public string yW(string b)
        {
            try
            {
                return this.inner.Dy(b) as string;
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string ya(string b)
        {
            try
            {
                return this.inner.m(b) as string;
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void lAn()
        {
            try
            {
                this.inner.bi();
            }
            catch (CodedException ex)
            {
                object error = ex;
                throw new FpB(error as CodedException);
            }
        }

        public bool yj(string b)
        {
            try
            {
                return this.inner.De(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void yo(string b)
        {
            try
            {
                this.inner.DD(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void yR(string b)
        {
            try
            {
                this.inner.DO(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void yL(string b)
        {
            try
            {
                this.inner.DH(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void lAo()
        {
            try
            {
                this.inner.Fx();
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void yI(string b)
        {
            try
            {
                this.inner.DR(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public bool yG(string b)
        {
            try
            {
                return this.inner.DI(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public virtual void jo(string b)
        {
            bool flag = this.listener != null;
            if (flag)
            {
                this.listener.Us(b);
            }
        }

        public virtual void jq(string b)
        {
            bool flag = this.listener != null;
            if (flag)
            {
                this.listener.Uh(b);
            }
        }

        public virtual void lU(string b, string c, string e, bool f)
        {
            bool flag = this.listener != null;
            if (flag)
            {
                this.listener.d(b, c, e, f);
            }
        }

        public virtual void jG(string b)
        {
            bool flag = this.listener != null;
            if (flag)
            {
                this.listener.UM(b);
            }
        }

        public virtual void YI(int b, string c)
        {
            bool flag = this.listener != null;
            if (flag)
            {
                this.listener.es(b, c);
            }
        }

        public virtual void YG(string b, string[] c)
        {
            bool flag = this.listener != null;
            if (flag)
            {
                this.listener.eh(b, c);
            }
        }

        public virtual void jd(string b)
        {
            bool flag = this.listener != null;
            if (flag)
            {
                this.listener.UF(b);
            }
        }

        public virtual void jj(string b)
        {
            bool flag = this.listener != null;
            if (flag)
            {
                this.listener.UV(b);
            }
        }

        public virtual void jb(string b)
        {
            bool flag = this.listener != null;
            if (flag)
            {
                this.listener.Uz(b);
            }
        }

        public virtual void Yd(string b, string c)
        {
            bool flag = this.listener != null;
            if (flag)
            {
                this.listener.eM(b, c);
            }
        }

        public virtual void lW(string b, string c, string e, bool f)
        {
            bool flag = this.listener != null;
            if (flag)
            {
                this.listener.j(b, c, e, f);
            }
        }

        public virtual void Yj(string b, string c)
        {
            bool flag = this.listener != null;
            if (flag)
            {
                this.listener.eF(b, c);
            }
        }
    }
}
