/*
 * Encrypts bytes on their way to a wrapped stream: writes fill a fixed buffer, each full buffer
 * goes through TransformBlock and its output is written on, and what remains goes through
 * TransformFinalBlock when bV or bF runs. bF calls bV first, so the final block reaches the inner
 * stream before the inner bF is called.
 */
using System;
using System.Security.Cryptography;

namespace kwo170n
{
	internal sealed class RwF : StreamWrapperBase
	{
		private byte[] buffer;

		private int position;

		private int count;

		private bool flushed;

		private MonitorExitProxy.o state;

		public RwF(StreamWrapperBase output, ICryptoTransform transform)
		{
			state = new MonitorExitProxy.o();
			state.jtv = null;
			state.W = null as ICryptoTransform;
			buffer = null;
			position = 0;
			count = 0;
			state.r = 0;
			state.h = -1;
			flushed = false;
			state.jtv = (output as StreamWrapperBase);
			state.W = (ICryptoTransform)transform;
			// The buffer length is a multiple of EZd.yk for the transform, so each full buffer
			// handed to TransformBlock holds a whole number of those units.
			buffer = new byte[EZd.yk(transform) * 10000];
		}

		public override void bV()
		{
			S(true);
			state.jtv.bV();
		}

		public override void jY(int value)
		{
			if (position >= buffer.Length)
			{
				S(false);
			}
			buffer[position++] = (byte)value;
		}

		public override void jY(byte[] data)
		{
			ck(data, 0, data.Length);
		}

		public override void ck(byte[] data, int offset, int length)
		{
			int total = 0;
			while (total < length)
			{
				if (position >= buffer.Length)
				{
					S(false);
				}
				int chunk = MathMinProxy.j(length - total, buffer.Length - position, 449, 435);
				System.Array.Copy(data, offset + total, buffer, position, chunk);
				total += chunk;
				position += chunk;
			}
		}

		public void S(bool final)
		{
			if (position != 0)
			{
				try
				{
					// The writes here call S(false) only after finding the buffer full, so this
					// branch encrypts a full buffer and leaves the transform open; S(true) with
					// buffered bytes finishes the transform instead.
					if (position == buffer.Length && !final)
					{
						byte[] encrypted = new byte[EZd.yy(state.W) * 10000];
						int written = state.W.TransformBlock(buffer, 0, position, encrypted, 0);
						state.jtv.ck(encrypted, 0, written);
					}
					else
					{
						state.jtv.jY(state.W.TransformFinalBlock(buffer, 0, position));
					}
				}
				catch (Exception ex)
				{
					throw new CodedException(2801, "Error Encrypting data: " + CodedException.P(ex));
				}
				position = 0;
			}
		}

		public override void bF()
		{
			bV();
			state.jtv.bF();
		}

		internal sealed class ait
		{
			internal RaF f;

			internal RaF d;

			internal int r;

			internal Rad X;
		}
	}
}
