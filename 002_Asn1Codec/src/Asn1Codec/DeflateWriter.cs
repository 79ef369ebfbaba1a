/*
 * Pushes input through a block processor in slices and writes each produced block to a Sink,
 * XORing it with the cipher first when one is set. All processor output passes through one reused
 * 4096-byte buffer. Flush and Finish drain the processor until it reports a given state, then
 * finish the sink. Helpers write integers to the sink little-endian.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using EvdeFen.Sql;

namespace Asn1Codec
{
	internal class DeflateWriter
	{
		protected internal ZipCryptoEngine cipher;

		protected internal CodecBase2 deflater;

		protected internal Sink output;

		private byte[] buffer = null;

		internal bool closed = false;

		internal PasswordKeyDeriver crc;

		internal ZipEntry header;

		/// <summary>
		/// The buffer is reused by every Deflate call, so ProcessOutput must consume each block
		/// before the next call.
		/// </summary>
		public DeflateWriter(Sink c, CodecBase2 d)
		{
			cipher = null;
			deflater = null;
			output = null;
			output = c;
			buffer = new byte[4096];
			deflater = d;
		}

		public DeflateWriter(Sink c)
			: this(c, new StoreCompressor())
		{
		}

		public void SetLevel(int c)
		{
			if (deflater is StoreCompressor)
			{
				((StoreCompressor)deflater).SetLevel(c);
			}
		}

		private int Deflate()
		{
			int num = deflater.ProcessBlock(buffer, 0, buffer.Length);
			ProcessOutput(buffer, num);
			return num;
		}

		/// <summary>
		/// Each byte is XORed with the cipher's next byte, and the keys are then updated with the
		/// byte as it was before replacement. Nothing is written when d is 0.
		/// </summary>
		public void ProcessOutput(byte[] c, int d)
		{
			int i;
			byte b;
			if (cipher != null)
			{
				for (i = 0; i < d; i++)
				{
					b = (byte)(c[i] ^ cipher.GetDecryptionByte());
					cipher.UpdateKeys(c[i]);
					c[i] = b;
				}
			}
			if (d > 0)
			{
				output.Write(c, 0, d);
			}
		}

		public virtual void DeflateBlock(byte[] c, int d, int e)
		{
			while (e > 0)
			{
				// Input is fed in slices of at most 1000 bytes, so 2500 bytes go in as 1000, 1000,
				// then 500.
				int num = ((e >= 1000) ? 1000 : e);
				deflater.SetInputRange(c, d, num);
				while (!deflater.IsAtBlockEnd())
				{
					// A call that yields no output while the block is still unfinished is treated
					// as a stall and throws, rather than looping forever.
					if (Deflate() <= 0 && !deflater.IsAtBlockEnd())
					{
						throw new IOException("Failed to deflate input.");
					}
				}
				d += num;
				e -= num;
			}
		}

		public virtual void Flush()
		{
			deflater.MarkDecoding();
			while (!deflater.IsAtFinalState())
			{
				Deflate();
			}
			output.Finish();
		}

		public virtual void Finish()
		{
			deflater.MarkFinished();
			while (!deflater.IsAtStart())
			{
				if (Deflate() <= 0 && !deflater.IsAtStart())
				{
					throw new OpmlException(199, "Unable to deflate all input.");
				}
			}
			// Bytes from ReadRaw go straight to the sink and do not pass through ProcessOutput or
			// the cipher.
			int num2 = deflater.ReadRaw(buffer, 0, buffer.Length);
			if (num2 > 0)
			{
				output.Write(buffer, 0, num2);
			}
			output.Finish();
		}

		public virtual void SyncOutput()
		{
			output.Flush();
		}

		protected internal void WriteInt16(int c)
		{
			// Low byte first, so 0x1234 is written as 0x34 then 0x12.
			output.WriteByte((byte)c);
			output.WriteByte((byte)(c >> 8));
		}

		protected internal void WriteInt32(int c)
		{
			WriteInt16(c);
			WriteInt16(c >> 16);
		}

		protected internal void WriteInt64(long c)
		{
			// The low 32 bits are written first, then the high 32 bits.
			WriteInt32((int)c);
			WriteInt32((int)(c >> 32));
		}

		internal sealed class ReadState
		{
			internal TypedStack<IResultSet> Results;

			internal int Position;

			internal int Length;

			internal ReadState()
			{
			}
		}

		internal sealed class Options
		{
			internal IRawSink Level;

			internal Options()
			{
			}
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct RandomSource
		{
			internal RNGCryptoServiceProvider rng;
		}
	}
}
