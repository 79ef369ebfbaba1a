/*
 * Wraps a target stream for writing, sending every byte through the G writer (FvX), which sits on
 * d (an Fpk around the target). T records whether the ze start hook has run, and it runs lazily
 * before the first data or at close. B marks the stream closed. bF runs the end steps in order:
 * finish G, call zc, then d.zq and d.zG. bV pushes pending data through G and d but leaves the
 * stream open. Subclasses fill in the ze and zc hooks.
 */
#pragma warning disable 1591

namespace kwo170n
{
	using System;
	using System.IO;

    /// <summary>Provides a stream that applies transformations to data.</summary>
    internal class FSE : StreamWrapperBase
	{
		internal FdC jht;

		internal string m;

		internal RjT y;

		protected internal FvX G = null;

		protected internal IArchiveOutput d = null;

		protected internal bool T = false;

		internal bool B = true;

		/// <summary>
		/// Leaves d and G null, so a subclass must assign both before any write, flush or close
		/// reaches them.
		/// </summary>
		public FSE()
		{
			this.d = null;
			this.G = null;
			this.B = false;
		}

		public FSE(StreamWrapperBase output)
		{
			this.d = new Fpk(output, null);
			this.G = new FvX(this.d);
			this.T = false;
			this.B = false;
		}

		internal void w(bool value)
		{
			if (this.d != null)
			{
				this.d.zj(value);
			}
		}

		internal void Q(int value)
		{
			this.G.T(value);
		}

		protected internal virtual void ze()
		{
		}

		protected internal virtual void zc()
		{
		}

		/// <summary>
		/// Keeps only the low 8 bits, so 0x1FF writes the byte 0xFF.
		/// </summary>
		public override void jY(int value)
		{
			byte[] array = new byte[1];
			array[0] = (byte)value;
			this.ck(array, 0, 1);
		}

		public override void jY(byte[] buffer)
		{
			this.ck(buffer, 0, buffer.Length);
		}

		public override void ck(byte[] buffer, int offset, int count)
		{
			if (this.B)
			{
				throw new IOException("Output stream was already closed.");
			}
			if (!(offset >= 0 && offset + count <= buffer.Length))
			{
				throw new Exception("Array index out of bounds.");
			}
			// T is set after ze, so ze runs exactly once, before the first bytes reach G.
			if (!this.T)
			{
				this.ze();
				this.T = true;
			}
			this.G.Yt(buffer, offset, count);
		}

		public override void bF()
		{
			if (!this.B)
			{
				// Closing with no prior writes still runs ze, so even an empty stream gets its
				// start hook before G finishes.
				if (!this.T)
				{
					this.ze();
				}
				this.G.zY();
				this.zc();
				this.d.zq();
				this.d.zG();
				// Set last, so any later bF call does nothing.
				this.B = true;
			}
		}

		public override void bV()
		{
			if (this.B)
			{
				throw new IOException("Output stream was already closed.");
			}
			this.G.C();
			this.d.zq();
		}

		protected internal void C(int value)
		{
			this.G.f(value);
		}

		protected internal void N(int value)
		{
			this.G.Q(value);
		}

		protected internal void u(int value)
		{
			this.G.w(value);
		}
	}
}
