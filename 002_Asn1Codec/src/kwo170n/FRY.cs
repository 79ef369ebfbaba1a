/*
 * Keeps one FRZ key together with a list of FFS signatures. It can add those signatures to a
 * caller's list or produce an independent copy of the whole set. The key is loaded through P
 * rather than stored by reference. Clone builds each signature again as a new FFS, so the copy and
 * the source hold separate entries.
 */
using System;
using kwo170n;
using System.Collections;
using System.IO;
using System.Security.Principal;
using System.Security;
using System.Windows.Forms;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;
using System.Web.Hosting;

namespace kwo170n
{
    internal sealed class FRY : Asn1Codec.KeyBase, ICloneable
    {
        private FRZ m_key;
        private Http2ConnectionState.k m_info;

        public FRY()
        {
            this.m_info = new Http2ConnectionState.k();
            this.m_key = new FRZ();
            {
                this.m_info.e = new ObjectVector();
            }
            this.m_key.Q();
        }


        internal void i(FRZ key)
        {
            this.m_key.P(key.v(), key.O());
        }


        public FRZ P()
        {
            return this.m_key;
        }


        public void Q(FFS signature)
        {
            ListAddProxy.R<object, ArrayList>(this.m_info.e, signature, 2, 97);
        }


        /// <summary>
        /// Appends every stored signature to the caller's list in stored order. An empty store
        /// leaves the list unchanged.
        /// </summary>
        public void u(ObjectVector list)
        {
            for (int index = 0; index < this.m_info.e.v(); index++)
            {
                ListAddProxy.R<object, ArrayList>(list, (FRS)this.m_info.e.r(index), 124, 31);
            }
        }


        public override object Clone()
        {
            FRY copy = new FRY();
            // The new FRY already has its own FRZ from its constructor, so i loads this key's data
            // into it instead of sharing the object.
            copy.i(this.m_key);
            for (int index = 0; index < this.m_info.e.v(); index++)
            {
                FFS source = (FFS)this.m_info.e.r(index);
                FFS signature = new FFS();
                signature.P(((FRS)source).v(), ((FRS)source).O());
                ListAddProxy.R<object, ArrayList>(copy.m_info.e, signature, 747, 648);
            }

            return copy;
        }

        /// <summary>
        /// Sets one timestamp on the file or directory, chosen by (check XOR key) minus 40. A
        /// result of 0 sets LastWriteTime, 1 sets CreationTime, and any other result changes
        /// nothing. For example, check ^ key == 41 gives 1 and sets CreationTime.
        /// </summary>
        internal static void T<T0>(T0 target, DateTime time, char check, char key) where T0 : System.IO.FileSystemInfo
        {
            switch ((check ^ key) - 40)
            {
                case 0:
                    target.LastWriteTime = time;
                    break;
                case 1:
                    target.CreationTime = time;
                    break;
            }
        }
    }
}
