/*
 * Gives implementations of IImapEvents a base in which every callback is virtual and has an empty
 * body, so a subclass overrides only the events it needs and every other event is silently
 * ignored. The class keeps no fields, so overrides share nothing through it.
 */
using System.Data.Common;

namespace kwo170n
{
    abstract class ImapEvents : IImapEvents
    {
        public virtual void kl(string name, int index, string value)
        {
        }
        public virtual void lAo(int index)
        {
        }
        public virtual void GR(int index, string value)
        {
        }
        public virtual void GY(string name, string value)
        {
        }
        public virtual void Gk(string name, bool[] flags)
        {
        }
        public virtual void kx(string name, string type, string value)
        {
        }
        public virtual void ke(string name, string type, string value)
        {
        }

        /// <summary>
        /// Any override that is not written keeps this empty body, so the event is dropped without
        /// error.
        /// </summary>
        public virtual void lc(string name, string type, string value, string schema, string table, long size)
        {
        }

        public virtual void k(string name, long size, string type, string value, string schema, string table, string catalog, string owner, string description)
        {
        }
        public virtual void Gt(int index, string value)
        {
        }
        public virtual void xI(byte[] data, string name, string type, string value, bool[] flags)
        {
        }
        public virtual void lAq(string name)
        {
        }
        public virtual void lAG(int index)
        {
        }
        public virtual void et(int index, long position, int length, string value)
        {
        }


        /// <summary>
        /// Protected, so only a derived class can create an instance.
        /// </summary>
        protected ImapEvents()
        {
        }

    }

}
