using System;
using System.Data.Common;
using System.Windows.Forms;

namespace kwo170n
{
    internal abstract class FBX : FBO
    {
        public virtual void bt(int b, string c)
        {
        }

        protected FBX()
        {
        }

        internal sealed class T
        {
            internal System.DateTime i;

            internal T() : base()
            {
            }
        }

        internal sealed class H
        {
            internal Asn1Codec.TextBuilder2 T;

            internal H() : base()
            {
            }
        }
    }
}
