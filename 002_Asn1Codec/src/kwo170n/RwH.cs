/*
 * Reads and writes a binary message on the Rvp buffer. The empty constructor writes four zero
 * values with uI, and the byte-array constructor consumes four values with m. The remaining
 * methods append or read length-prefixed byte fields.
 */
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Web;
using System.Web.SessionState;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace kwo170n
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class RwH : Rvp
	{
		public const int i = 1060;

		public const int l = 30;

		public const int j = 524;

		public const int C = 526;

		public const int k = 527;

		public RwH()
		{
			this.uI(0);
			this.uI(0);
			this.uI(0);
			this.uI(0);
		}

		public RwH(byte[] b)
            : base(b)
		{
			this.m();
			this.m();
			this.m();
			this.m();
		}
        public override int se()
        {
            // Reports e minus 16; for example, e = 40 gives 24.
            int _sess = this.e - 16;
            return _sess;
            
        }

        public bool Q()
        {
            
             // True while grg, which D advances, is still below e.
             bool _bool = ((this.grg < this.e) ? true : false);
            return _bool;
        }

        public override void jk(byte[] b)
        {
            // The prefix keeps only the low eight bits of the length, so sc reads back at most 255
            // bytes.
            this.uE(b.Length & 255);
            this.w(b, 0, b.Length);
        }

        public override byte[] sc()
        {
            // Reads one length byte with P, then that many bytes with uh; a result that is not a
            // byte array yields null.
            object __object = this.uh(this.P() & 255);
            return (byte[])((__object is byte[]) ? __object : null);
        }

        public void v(int i, byte[] j)
        {
            // Writes i and the length with uY, then the bytes, with no one-byte limit on the
            // length.
            this.uY(i);
            this.uY(j.Length);
            this.w(j, 0, j.Length);
        }

        public void D(int i)
        {
            this.um(i);
            this.grg += i;
        }
    }
}
