/*
 * Gives IRssEvents handlers a base in which every callback is an empty virtual method, so a
 * subclass overrides only the callbacks it needs. The nested struct groups an int, an ObjectVector
 * and an RpB, but nothing here uses it.
 */
#pragma warning disable 0109  // new is redundant

using System.Runtime.InteropServices;

namespace kwo170n
{
    abstract class FQE : IRssEvents
    {
        /// <summary>
        /// Auto layout lets the runtime reorder these fields, so the struct has no fixed memory
        /// layout for unmanaged code.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        internal struct t
        {
            internal int Q;
            internal ObjectVector W;
            internal RpB jvu;
        }

        /// <summary>
        /// Only subclasses can create instances of this abstract base.
        /// </summary>
        protected FQE()
        {
        }

        /// <summary>
        /// A callback that is not overridden does nothing and returns.
        /// </summary>
        public virtual void dq(int b, string c)
        {
        }

        public virtual void kd(string b, int c, string e)
        {
        }

        public virtual void dG(int b, string c)
        {
        }

        public virtual void lln(int b)
        {
        }

        public virtual void dd(int b, string c)
        {
        }

        public virtual void dj(string b, string c)
        {
        }

        public virtual void kj(int b, string c, string e)
        {
        }

        public virtual void db(string b, string c)
        {
        }

        public virtual void k(int b, string c, string e, string f, string h, string j, string l, string m, string n, string o)
        {
        }

        public virtual void ds(string b, bool[] c)
        {
        }

        public virtual void lt(string b, string c, string e, string f, string h, bool j)
        {
        }

        public virtual void xn(byte[] b, string c, string e, string f, bool[] h)
        {
        }

        public virtual void llo(string b)
        {
        }

        public virtual void llq(int b)
        {
        }

        public virtual void kb(string b, int c, string e)
        {
        }

        /// <summary>
        /// Unless overridden, all four arguments, including the byte array, are ignored.
        /// </summary>
        public virtual void es(int b, long c, int e, byte[] f)
        {
        }
    }
}
