/*
 * Writes bytes to a target stream wrapper and, when one is given, to a mirror FRE. Single bytes
 * from zb collect in the 1000-byte buffer i, and every other operation first flushes that buffer
 * with YU(null, 0, 0) so that byte order is kept. With a target and no mirror, zs records labelled
 * stream positions that zh can seek back to, and zd returns to the position saved by zh.
 */
using System.Collections;
using System.IO;

namespace kwo170n
{
	internal sealed class Fpk : IArchiveOutput
	{
		internal ObjectVector f;
		internal ObjectVector l;
		internal long t;
		private FRE mirror;
		internal byte[] i;
		internal int G;
		private Eu.e output;

		public void zj(bool value)
		{
			this.output.l = value;
		}

		public Fpk(StreamWrapperBase target, FRE copy) : base()
		{
			output = new Eu.e();
			f = new ObjectVector();
			l = new ObjectVector();
			t = 0;
			this.output.l = false;
			this.output.f = target;
			this.mirror = copy;
			this.i = new byte[1000];
			this.G = 0;
		}
		/// <summary>
		/// Pending bytes go out before data so both receivers see bytes in call order; null data
		/// with count 0 only flushes.
		/// </summary>
		public void YU(byte[] data, int offset, int count)
		{
			if (this.G != 0 && this.output.f != null)
			{
				this.output.f.ck(this.i, 0, this.G);
			}
			if (this.G != 0 && this.mirror != null)
			{
				this.mirror.YI(this.i, 0, this.G);
			}
			this.G = 0;
			if (count != 0 && this.output.f != null)
			{
				this.output.f.ck(data, offset, count);
			}
			if (count != 0 && this.mirror != null)
			{
				this.mirror.YI(data, offset, count);
			}
		}

		public void zb(int value)
		{
			// Flushes only when the buffer is already full, so the 1001st byte triggers a write of
			// the first 1000.
			if (this.G == this.i.Length)
			{
				if (this.output.f != null)
				{
					this.output.f.ck(this.i, 0, this.i.Length);
				}
				if (this.mirror != null)
				{
					this.mirror.YI(this.i, 0, this.i.Length);
				}
				this.G = 0;
			}
			this.i[this.G++] = (byte) value;
		}

		public void zq()
		{
			this.YU(null, 0, 0);
			if (this.output.f != null)
			{
				this.output.f.bV();
			}
		}

		public void zG()
		{
			this.YU(null, 0, 0);
			if (this.output.f != null)
			{
				if (this.output.l)
				{
					this.output.f.bF();
				}
			}
		}

		public void zs(string label)
		{
			if (this.output.f == null || this.mirror != null)
			{
				return;
			}
			this.YU(null, 0, 0);
			ListAddProxy.R<object, ArrayList>(this.f, label, 898, 993);
			this.l.Add(StreamPositionProxy.A<Stream>(this.output.f.F, 697, 720));
		}

		public bool zh(string label)
		{
			bool found = false;
			if (this.mirror == null && this.output.f != null && RZS.T<Stream>(this.output.f.F, 4, '6'))
			{
				this.YU(null, 0, 0);
				this.t = StreamPositionProxy.A<Stream>(this.output.f.F, 221, 180);
				// Searches from the newest label, so the latest position recorded under a
				// duplicate label wins; if none matches, it returns false without seeking.
				for (int index = this.f.v() - 1; index >= 0; index--)
				{
					if (StringEqualsProxy.Q<string, string>((string)this.f.r(index), label, 48, 10))
					{
						Oa.C<Stream>(this.output.f.F, (long)this.l.r(index), SeekOrigin.Begin, 32, 31);
						found = true;
						break;
					}
				}
			}
			return found;
		}

		public void zd()
		{
			if (this.mirror != null || this.output.f == null || !RZS.T<Stream>(this.output.f.F, 588, 'ɾ'))
			{
				return;
			}
			this.YU(null, 0, 0);
			this.output.f.F.Seek(this.t, SeekOrigin.Begin);
		}

		/// <summary>
		/// Returns false only when there is no mirror, a target is set and the RZS.T check passes;
		/// otherwise it returns true.
		/// </summary>
		public bool zj()
		{
			bool result;
			if (this.mirror == null && this.output.f != null && RZS.T<Stream>(this.output.f.F, 708, '˶'))
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
	}
}
