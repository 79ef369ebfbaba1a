/*
 * Supplies empty, overridable defaults for a set of callbacks on top of Fau, so a derived class
 * overrides only the ones it needs and any other call just returns. Every method here is virtual,
 * returns void and has an empty body, so none reads its arguments, keeps state or depends on call
 * order.
 */
namespace kwo170n
{

    internal abstract partial class FaZ : Fau
    {
        public virtual void dn(string b, string c)
        {
        }

        public virtual void @do(string b, string c)
        {
        }

        /// <summary>
        /// The base body never touches the array, so a null or empty c is accepted here; an
        /// override that reads c must check it itself.
        /// </summary>
        public virtual void dp(string b, bool[] c)
        {
        }

        public virtual void dt(int b, string c)
        {
        }

        public virtual void dU(string b, string[] c)
        {
        }

        public virtual void dW(string b, string c)
        {
        }

        public virtual void dY(int b, string c)
        {
        }

        public virtual void dk(int b, string c)
        {
        }

        /// <summary>
        /// This overload takes an int first and so does not clash with the eb(string, int, string)
        /// handler in Pop3Events; callers pick between them by argument types.
        /// </summary>
        public virtual void eb(int b, long c, int e, byte[] f)
        {
        }

        public virtual void ed(string b, string c, string e, bool f)
        {
        }

        public virtual void ej(string b, string c, string e, bool f)
        {
        }

        public virtual void kG(string b, int c, string e)
        {
        }

        public virtual void ko(string b, int c, string e)
        {
        }

        public virtual void kq(int b, string c, string e)
        {
        }

        public virtual void lk(string b, string c, string e, string f, string h, bool j)
        {
        }

        public virtual void llc(string b)
        {
        }

        public virtual void llI(string b)
        {
        }

        public virtual void llk(string b)
        {
        }

        public virtual void llp(int b)
        {
        }

        public virtual void llR(string b)
        {
        }

        public virtual void llt(string b)
        {
        }

        public virtual void llU(string b)
        {
        }

        public virtual void llW(string b)
        {
        }

        public virtual void llY(int b)
        {
        }

        /// <summary>
        /// Like dp, this default ignores all five arguments, including both arrays, so a null array
        /// only matters once a subclass overrides the method.
        /// </summary>
        public virtual void xp(byte[] b, string c, string e, string f, bool[] h)
        {
        }

    }
}
