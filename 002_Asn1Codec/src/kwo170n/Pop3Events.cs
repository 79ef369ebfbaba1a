/*
 * Implements IPop3Events with an empty virtual body for every method here, so a handler derives
 * from it, overrides only the events it needs, and the rest return without reading their
 * arguments.
 */
namespace kwo170n
{
    internal abstract class Pop3Events : IPop3Events
    {
        public virtual void eb(string b, int c, string e)
        {
        }

        public virtual void es(int b, string c, int e)
        {
        }

        public virtual void lA(int b, long c, int e, byte[] f, bool h)
        {
        }

        public virtual void ot(int b)
        {
        }

        public virtual void oU(string b)
        {
        }

        public virtual void oW(int b)
        {
        }

        public virtual void RG(int b, string c)
        {
        }

        public virtual void Ro(int b, string c)
        {
        }

        public virtual void Rq(string b, string c)
        {
        }

        public virtual void z(byte[] b, string c, string e, string f, bool[] h)
        {
        }
    }
}
