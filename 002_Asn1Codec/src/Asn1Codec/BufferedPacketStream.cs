/*
 * Streams an OpenPGP packet body through a 131072-byte Buffer in both directions: subclasses
 * refill Buffer in Decompress and drain it in Compress, while callers use ReadByte/Read or
 * Write/WriteByte. When reading, ReadInto pulls raw bytes from the source and counts down the
 * chunk length in lengthState.Position. For new-format packets it also reads the next
 * partial-length header when a chunk runs out. When writing, WriteBytes sends the header once,
 * then sends data either straight to Downstream (old format) or through pending, cut into
 * 131072-byte partial chunks. Finish must come last so that the tail of pending gets a final
 * definite length.
 */
using System;
using static MelmeTro.Formatters.json_max;

namespace Asn1Codec
{
	internal abstract class BufferedPacketStream : OpenPgpPacket, IPacketSource, IPacketWriter
	{
		int IPacketSource.GetAvailable() { return this.GetVersion(); }
		/// <summary>
		/// Set from IsPartialLength on the last length header read, so true means another length
		/// header follows the current chunk.
		/// </summary>
		private bool finished;

		private IPacketSource source;

		protected internal byte[] Buffer;

		protected internal int ReadPos;

		protected internal int BufferLength;

		private ByteBuffer3 pending;

		/// <summary>
		/// Position is the number of chunk bytes left to read, with -1 meaning no limit. IsComplete
		/// stays true until WriteBytes has sent the header. The packet tag lives separately, in the
		/// base class's tagState.
		/// </summary>
		private MaxState lengthState;

		internal ByteBuffer3 RawData;

		internal int Level;

		internal int Flags;

		internal long TotalBytes;

		internal ByteBuffer3 Output;

		internal ByteBuffer3 Staging2;

		internal int Spare;

		public abstract int GetAlgorithmId();

		protected internal abstract void Decompress();

		protected internal abstract void Compress();

		public BufferedPacketStream()
		{
			lengthState = new MaxState();
			Buffer = new byte[131072];
			pending = new ByteBuffer3();
			int num = 0;
			lengthState.Position = num;
			finished = false;
			source = null;
			bool flag = true;
			lengthState.IsComplete = flag;
			base.Downstream = null;
			ReadPos = 0;
			BufferLength = 0;
			pending.l();
		}

		public override bool CanStream()
		{
			return true;
		}

		/// <summary>
		/// Hides the base SetLength, which sets the tag; any negative length is stored as -1.
		/// </summary>
		public new void SetLength(int length)
		{
			bool num = length >= 0;
			if (!num)
			{
				length = -1;
			}
			BufferedPacketStream obj = this;
			obj.lengthState.Position = length;
		}

		public void SetFinished(bool value)
		{
			finished = value;
		}

		public void SetSource(IPacketSource value)
		{
			source = value;
		}

		public void SetDownstream(IPacketWriter value)
		{
			base.Downstream = value;
		}

		/// <summary>
		/// Hides the base ClearState but changes no state; it only returns the remaining chunk
		/// length.
		/// </summary>
		protected internal new int ClearState()
		{
			return lengthState.Position;
		}

		protected internal bool IsFinished()
		{
			return finished;
		}

		protected internal bool GetPassword()
		{
			return !(source == null);
		}

		protected internal bool HasDownstream()
		{
			return !(base.Downstream == null);
		}

		protected internal new IPacketSource GetRoot()
		{
			return source;
		}

		public int GetVersion()
		{
			return 1;
		}

		public int ReadByte()
		{
			int value = -1;
			bool num = ReadPos < BufferLength;
			if (!num)
			{
				Decompress();
				num = !(BufferLength == 0);
				if (!num)
				{
					return value;
				}
			}
			value = Buffer[ReadPos++] & 255;
			return value;
		}

		/// <summary>
		/// Always fills data from index 0. The first byte goes through ReadByte so that an empty
		/// stream returns -1. A refill that yields nothing later on returns the partial total.
		/// </summary>
		public int Read(byte[] data, int count)
		{
			int total = ReadByte();
			bool num = !(total == -1);
			if (!num)
			{
				return total;
			}
			data[0] = (byte)total;
			total = 1;
			count--;
			while (count > 0)
			{
				num = ReadPos < BufferLength;
				if (!num)
				{
					Decompress();
					num = !(BufferLength == 0);
					if (!num)
					{
						return total;
					}
				}
				int chunk = count < BufferLength - ReadPos ? count : BufferLength - ReadPos;
				CryptoHelper4.CopyBytes(Buffer, ReadPos, data, total, chunk);
				count -= chunk;
				ReadPos += chunk;
				total += chunk;
			}
			return total;
		}

		/// <summary>
		/// Hides the base IsEnabled and only rewinds ReadPos, which is why this class calls
		/// base.IsEnabled() to get the header format.
		/// </summary>
		public new void IsEnabled()
		{
			ReadPos = 0;
		}

		public void Write(byte[] data, int count)
		{
			int offset = 0;
			while (count > 0)
			{
				bool num = BufferLength < 131072;
				if (!num)
				{
					Flush();
				}
				int chunk = CryptoHelper4.Min(count, 131072 - BufferLength);
				CryptoHelper4.CopyBytes(data, offset, Buffer, BufferLength, chunk);
				BufferLength += chunk;
				offset += chunk;
				count -= chunk;
			}
		}

		public void WriteByte(int value)
		{
			bool num = BufferLength < 131072;
			if (!num)
			{
				Flush();
			}
			Buffer[BufferLength++] = (byte)(value & 255);
		}

		public void Flush()
		{
			Compress();
			base.Downstream.Flush();
		}

		/// <summary>
		/// Flush drains Buffer first, and FinishBody then lets the subclass emit its last output.
		/// Only after that is the rest of pending written with a non-partial length, which ends the
		/// chunk sequence.
		/// </summary>
		public void Finish(bool close)
		{
			Flush();
			FinishBody();
			bool num = pending.Q() <= 0;
			if (!num)
			{
				object header = new ByteBuffer3();
				OpenPgpPacket.WriteLength(header as ByteBuffer3, pending.Q(), false);
				base.Downstream.Write((header as ByteBuffer3).r(), ((ByteBuffer3)header).Q());
				base.Downstream.Write(pending.r(), pending.Q());
				pending.l();
			}
			if (close)
			{
				base.Downstream.Finish(close);
			}
		}

		/// <summary>
		/// Caps count at the remaining chunk length unless that is -1; with 0 left, count becomes 0
		/// and -1 is returned as end of body. Example: with 100 left, a 131072 request is capped at
		/// 100, and once the remaining length reaches 0 ReadNextLength looks for the next chunk.
		/// </summary>
		protected internal int ReadInto(byte[] data, int count)
		{
			int read = -1;
			bool num = !(source == null);
			if (!num)
			{
				throw new OpmlException(105, CryptoHelper4.GetErrorMessage(105));
			}
			num = ClearState() < 0;
			if (!num)
			{
				count = CryptoHelper4.Min(count, ClearState());
			}
			num = count > 0;
			if (!num)
			{
				return read;
			}
			read = source.Read(data, count);
			num = read >= 0;
			if (!num)
			{
				return read;
			}
			num = ClearState() < 0;
			if (!num)
			{
				SetLength(ClearState() - read);
				num = !(ClearState() == 0);
				if (!num)
				{
					this.ReadNextLength();
				}
			}
			return read;
		}

		protected internal virtual void FinishBody()
		{
		}

		/// <summary>
		/// On the first call this writes the header byte and the WriteBody output, then clears
		/// IsComplete so this happens only once. New-format data then gathers in pending. While
		/// more than 131072 bytes are held, one 241 length byte (read back as 1 &lt;&lt; 17 =
		/// 131072) and 131072 bytes are sent, and the rest is left for Finish.
		/// </summary>
		protected internal void WriteBytes(byte[] data, int count)
		{
			bool num = lengthState.IsComplete;
			if (num)
			{
				object header = new ByteBuffer3();
				WriteHeader(header as ByteBuffer3);
				base.Downstream.Write(((ByteBuffer3)header).r(), ((ByteBuffer3)header).Q());
				pending.l();
				if (base.IsEnabled())
				{
					pending.S(base.GetRoot(), GetLength());
				}
				else
				{
					base.Downstream.Write(base.GetRoot(), GetLength());
				}
				BufferedPacketStream obj = this;
				obj.lengthState.IsComplete = false;
			}
			if (base.IsEnabled())
			{
				pending.S(data, count);
				while (pending.Q() > 131072)
				{
					object lengthBytes = new ByteBuffer3();
					OpenPgpPacket.WriteLength(lengthBytes as ByteBuffer3, 131072, true);
					base.Downstream.Write((lengthBytes as ByteBuffer3).r(), ((ByteBuffer3)lengthBytes).Q());
					base.Downstream.Write(pending.r(), 131072);
					pending.hw(131072);
				}
			}
			else
			{
				base.Downstream.Write(data, count);
			}
		}

		/// <summary>
		/// Acts only for new-format packets with a source whose last length was partial. It reads
		/// the first length byte, asks DecodeLength how many bytes follow, and reads them. It then
		/// stores the decoded length and whether that length is partial again. A missing byte
		/// throws 105.
		/// </summary>
		private void ReadNextLength()
		{
			bool num = base.IsEnabled() && this.IsFinished() && this.GetPassword();
			if (num)
			{
				object header = new byte[5];
				int value = source.ReadByte();
				if (value < 0)
				{
					throw new OpmlException(105, CryptoHelper4.GetErrorMessage(105));
				}
				((byte[])header)[0] = (byte)value;
				int size = OpenPgpPacket.DecodeLength((byte[])header, base.IsEnabled(), true);
				for (int index = 0; index < size; index++)
				{
					value = source.ReadByte();
					if (value < 0)
					{
						throw new OpmlException(105, CryptoHelper4.GetErrorMessage(105));
					}
					(header as byte[])[index + 1] = (byte)value;
				}
				int length = OpenPgpPacket.DecodeLength((byte[])header, base.IsEnabled(), false);
				SetLength(length);
				this.SetFinished(OpenPgpPacket.IsPartialLength((header as byte[])[0]));
			}
		}

		/// <summary>
		/// New format is 0x80 | 0x40 | six tag bits, so tag 8 gives 0xC8. Old format is 0x80 | four
		/// tag bits shifted left by 2 | length type 3, so tag 8 gives 0xA3.
		/// </summary>
		private void WriteHeader(ByteBuffer3 target)
		{
			int tagByte = 128;
			bool num = base.IsEnabled();
			if (num)
			{
				tagByte |= 64;
				tagByte |= GetTag() & 63;
				target.P((byte)(tagByte & 255));
			}
			else
			{
				tagByte |= (GetTag() & 15) << 2;
				tagByte |= 3;
				target.P((byte)(tagByte & 255));
			}
		}
	}
}
