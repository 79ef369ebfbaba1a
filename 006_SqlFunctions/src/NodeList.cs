using System;

namespace SqlFunctions
{
    /// <summary>
    /// The object list of the certificate, ASN.1 and TLS classes; it is ObjectList under the names
    /// these classes call (C count, f/Get item, Set overwrite, q remove).
    /// </summary>
    internal class NodeList : ObjectList
    {
        public int C()
        {
            return GetCount();
        }

        public Object f(int index)
        {
            return GetAt(index);
        }

        public Object Get(int index)
        {
            return GetAt(index);
        }

        public void Set(Object item, int index)
        {
            Overwrite(item, index);
        }

        public void q(int index)
        {
            RemoveAt(index);
        }
    }
}
