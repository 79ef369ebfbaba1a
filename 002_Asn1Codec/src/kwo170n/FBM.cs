using System;
using System.IO;

namespace kwo170n
{
    internal class FBM : RYu, IDisposable
    {
        private FBO owner;

        private Ruu.Q holder;

        public FBM() : this(null)
        {
        }

        public FBM(FBO b)
        {
            this.holder = new Ruu.Q();
            object value = null;
            this.holder.a = (value as RaL);
            this.owner = null;
            this.owner = b;
            try
            {
                this.holder.a = new RaL(this, this);
                this.holder.a.S("\r\n");
                this.holder.a.X("\t");
                this.holder.a.u("");
            }
            catch (CodedException)
            {
            }
        }

        public void Dispose()
        {
            bool flag = this.holder.a != null;
            if (flag)
            {
                this.holder.a.Dispose();
                object value = null;
                this.holder.a = (value as RaL);
            }
        }

        public void f(FBO b)
        {
            this.owner = b;
        }

        public string P()
        {
            return this.holder.a.i() as string;
        }

        public void K(string b)
        {
            try
            {
                this.holder.a.S(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string u()
        {
            return this.holder.a.L() as string;
        }

        public void E(string b)
        {
            try
            {
                this.holder.a.X(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public byte[] L()
        {
            return this.holder.a.y() as byte[];
        }

        public string i()
        {
            return this.holder.a.a() as string;
        }

        public void w(string b)
        {
            try
            {
                this.holder.a.u(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void r()
        {
            try
            {
                this.holder.a.m();
            }
            catch (CodedException ex)
            {
                object error = ex;
                throw new FpB(error as CodedException);
            }
        }

        public string v(string b)
        {
            try
            {
                return ((ComponentCore)this.holder.a).m(b) as string;
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void Q()
        {
            try
            {
                this.holder.a.Q();
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void y()
        {
            try
            {
                this.holder.a.r();
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void u(Stream b)
        {
            try
            {
                this.holder.a.w((StreamWrapperBase)b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void P(string b, string c)
        {
            try
            {
                this.holder.a.f(b, c);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void a(string b, string c, string e)
        {
            try
            {
                this.holder.a.P(b, c, e);
            }
            catch (CodedException ex)
            {
                object error = ex;
                throw new FpB((CodedException)error);
            }
        }

        public void Q(string b)
        {
            try
            {
                this.holder.a.Z(b);
            }
            catch (CodedException ex)
            {
                object error = ex;
                throw new FpB((CodedException)error);
            }
        }

        public void g(string b)
        {
            try
            {
                this.holder.a.C(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void L(string b, string c, string e)
        {
            try
            {
                this.holder.a.f(b, c, e);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void m(string b)
        {
            try
            {
                this.holder.a.r(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void J(string b)
        {
            try
            {
                this.holder.a.Q(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void i(string b, bool c, bool e)
        {
            try
            {
                this.holder.a.D(b, c, e);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public virtual void YI(int b, string c)
        {
            bool flag = this.owner != null;
            if (flag)
            {
                this.owner.bt(b, c);
            }
        }

        internal sealed class W
        {
            internal RZj q;

            internal FjS O;

            internal W() : base()
            {
            }
        }
    }
}
