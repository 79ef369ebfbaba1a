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
            catch (RjR)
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
            catch (RjR ex)
            {
                throw new FpB(ex as RjR);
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
            catch (RjR ex)
            {
                throw new FpB(ex as RjR);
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
            catch (RjR ex)
            {
                throw new FpB(ex as RjR);
            }
        }

        public void r()
        {
            try
            {
                this.holder.a.m();
            }
            catch (RjR ex)
            {
                object error = ex;
                throw new FpB(error as RjR);
            }
        }

        public string v(string b)
        {
            try
            {
                return ((Rdd)this.holder.a).m(b) as string;
            }
            catch (RjR ex)
            {
                throw new FpB(ex as RjR);
            }
        }

        public void Q()
        {
            try
            {
                this.holder.a.Q();
            }
            catch (RjR ex)
            {
                throw new FpB(ex as RjR);
            }
        }

        public void y()
        {
            try
            {
                this.holder.a.r();
            }
            catch (RjR ex)
            {
                throw new FpB(ex as RjR);
            }
        }

        public void u(Stream b)
        {
            try
            {
                this.holder.a.w((RdX)b);
            }
            catch (RjR ex)
            {
                throw new FpB(ex as RjR);
            }
        }

        public void P(string b, string c)
        {
            try
            {
                this.holder.a.f(b, c);
            }
            catch (RjR ex)
            {
                throw new FpB(ex as RjR);
            }
        }

        public void a(string b, string c, string e)
        {
            try
            {
                this.holder.a.P(b, c, e);
            }
            catch (RjR ex)
            {
                object error = ex;
                throw new FpB((RjR)error);
            }
        }

        public void Q(string b)
        {
            try
            {
                this.holder.a.Z(b);
            }
            catch (RjR ex)
            {
                object error = ex;
                throw new FpB((RjR)error);
            }
        }

        public void g(string b)
        {
            try
            {
                this.holder.a.C(b);
            }
            catch (RjR ex)
            {
                throw new FpB(ex as RjR);
            }
        }

        public void L(string b, string c, string e)
        {
            try
            {
                this.holder.a.f(b, c, e);
            }
            catch (RjR ex)
            {
                throw new FpB(ex as RjR);
            }
        }

        public void m(string b)
        {
            try
            {
                this.holder.a.r(b);
            }
            catch (RjR ex)
            {
                throw new FpB(ex as RjR);
            }
        }

        public void J(string b)
        {
            try
            {
                this.holder.a.Q(b);
            }
            catch (RjR ex)
            {
                throw new FpB(ex as RjR);
            }
        }

        public void i(string b, bool c, bool e)
        {
            try
            {
                this.holder.a.D(b, c, e);
            }
            catch (RjR ex)
            {
                throw new FpB(ex as RjR);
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
