/*
 * Adapts FHQ calls onto one FHC writer. The file constructor wraps the target in FHu, whose named
 * marks let Q() set a restore point and u() return to it. With the stream constructor, Fpk has no
 * such marks and u() throws.
 */
namespace kwo170n
{
	internal sealed class FHi : FHQ
	{
		private FHC K;
		/// <summary>
		/// Queues existing entries for the central directory.
		/// </summary>
		public void f(FHp[] entries)
		{
			K.C(entries);
		}
		// Enables Zip64 records.
		public void zn(bool enabled)
		{
			K.Q(enabled);
		}
		public void zd(long offset)
		{
			K.N(offset);
		}
		public void zp(int value)
		{
			K.T(value);
		}
		public void zq(bool value)
		{
			K.A.zj(value);
		}
		public FHi(Rja file, Fva settings, string encoding)
		{
			K = new FHC(new FHu(file), settings, encoding);
		}
		public FHi(StreamWrapperBase output, Fva settings, string encoding)
		{
			K = new FHC(new Fpk(output, null), settings, encoding);
		}
		public void zo(FHp entry)
		{
			K.K(entry);
		}
		public void i()
		{
			K.N();
		}
		public void zn()
		{
			K.E();
		}
		public void ck(byte[] buffer, int offset, int count)
		{
			K.Yt(buffer, offset, count);
		}
		public void jY(int value)
		{
			ck(new byte[]{(byte) value}, 0, 1);
		}
		public void zo()
		{
			K.zY();
		}
		public void bF()
		{
			K.zk();
		}
		public void zG(string comment)
		{
			K.w(comment);
		}
		public void Q()
		{
			K.S();
		}
		public void u()
		{
			K.B();
		}
	}
}
