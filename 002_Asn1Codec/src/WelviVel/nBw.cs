/*
 * Holds one sync block's row changes in order. u creates and appends a change, K and f count and
 * index the changes, and h marks the change the parser is filling.
 */
using kwo170n;
using System.Data.Common;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace WelviVel
{
    internal class nBw
    {
        public nBa h;
        private nHO.acc store = new nHO.acc();
        public int K()
        {
            return store.f.h();
        }

        public nBa f(int index)
        {
            return store.f.Get(index);
        }

        public nBa u()
        {
            nBa c = new nBa();
            store.f.Add(c);
            return c;
        }

        public nBw()
        {
            store.f = new ng<nBa>();
            h = null;
        }

        [StructLayout(LayoutKind.Auto)]

        internal struct r
        {
            internal Edn V;
            internal EFC U;
        }
	}
}
