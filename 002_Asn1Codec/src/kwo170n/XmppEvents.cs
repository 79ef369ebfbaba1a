using System.Data.Common;

namespace kwo170n
{
    internal abstract partial class XmppEvents : IXmppEvents
    {

        public virtual void oG(int b)
        {
        }

        public virtual void Rb(int b, string c)
        {
        }

        public virtual void eF(string b, int c, string f)
        {
        }

        public virtual void Rs(int b, string c)
        {
        }

        public virtual void lc(int b, string c, string f, bool h)
        {
        }

        public virtual void Rh(int b, string c)
        {
        }

        public virtual void lx(string b, string c, string f, string h, bool[] j)
        {
        }

        public virtual void e(string b, string c, string f, string h, int j, string m, string n, string o, string q, string s)
        {
        }

        public virtual void RM(int b, string c)
        {
        }

        public virtual void le(string b, string c, string f, int h, string j)
        {
        }

        public virtual void qG()
        {
        }

        public virtual void lc(byte[] b, string c, string f, string h, bool[] j)
        {
        }

        public virtual void od(string b)
        {
        }

        public virtual void l(int b, string c, string f, string h, string j, string[] m, string n, long o, bool[] q)
        {
        }

        public virtual void eV(string b, string c, bool[] f)
        {
        }

        public virtual void qd()
        {
        }

        public virtual void l(int b, string c, string f, long h, int j, byte[] m, bool[] n)
        {
        }

        protected XmppEvents()
        {
        }

    }
}
