/*
 * Gives implementations of IMimeEvents a base of empty virtual callbacks that subclasses override
 * one by one.
 */
using System.Data.Common;

namespace kwo170n
{
    abstract class MimeEvents : IMimeEvents
    {
        public virtual void ek(string name, int index, string value)
        {
        }
        public virtual void ol(int index)
        {
        }
        public virtual void Rx(int index, string value)
        {
        }
        public virtual void Re(int index, string value)
        {
        }
        public virtual void M(byte[] data, string name, string type, string value, bool[] flags)
        {
        }
        public virtual void ox(string name)
        {
        }
        public virtual void oe(int index)
        {
        }
        public virtual void et(int index, long position, int length)
        {
        }

        protected MimeEvents()
        { }

        /// <summary>
        /// Both arrays stay null after construction, because the constructor does not allocate
        /// them.
        /// </summary>
        internal sealed class A
        {
            internal uint[] n;

            internal uint[] L;
            internal A()
            {
            }
        }
    }
}
