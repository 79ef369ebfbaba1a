/*
 * Writes a framed stream through FSE: ze writes the two zlibHeader bytes and zc the bytes from
 * jht.Mn to d, while ck hands each range to the base and adds it to jht, so zc's value covers
 * every byte passed to ck.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace kwo170n
{
	internal sealed class FpR : FSE
	{
		private static byte[] zlibHeader;

		public FpR(StreamWrapperBase target): base(target)
		{
			jht = new FdC();
		}

		public FpR(StreamWrapperBase target, bool flag) : base(target)
		{
			jht = new FdC();
			w(flag);
		}

		override public void ck(byte[] data, int offset, int count)
		{
			base.ck(data, offset, count);
			jht.cG(data, offset, count);
		}

		protected internal override void ze()
		{
			this.d.YU(FpR.zlibHeader, 0, 2);
		}

		protected internal override void zc()
		{
			byte[] value = jht.Mn() as byte[];
			this.d.YU(value, 0, value.Length);
		}

		static FpR()
		{
			FpR.zlibHeader = new byte[] { 120, 156 };
		}
	}
}
