/*
 * Lets a decompressor read a CompressedDataPacket's raw body through the StreamAdapter interface.
 * Bytes are pulled through the packet's ReadInto into a 131072-byte buffer and handed out one at a
 * time.
 */
using System;
using static MelmeTro.help.odata.pg_op_filereadline_rst;
using Asn1Codec;

namespace Asn1Codec
{
	internal sealed class CompressedDataReader : StreamAdapter
	{
		protected internal byte[] Buffer6;

		protected internal int Position3;

		protected internal int Limit;

		private ReaderHolder holder;

		internal CompressedDataReader(CompressedDataPacket packet)
		{
			holder = new ReaderHolder();
			holder.Reader = null;
			Buffer6 = new byte[131072];
			BufferedPacketStream target = packet;
			holder.Reader = target as CompressedDataPacket;
		}

		public override int ReadByte()
		{
			int num = -1;
			bool available = Position3 < this.Limit;
			if (!available)
			{
				FillBuffer();
				available = !(this.Limit == 0);
				if (!available)
				{
					return num;
				}
			}
			num = Buffer6[Position3++] & 255;
			return num;
		}

		public override int Read(byte[] data)
		{
			return ReadBlock(data, 0, data.Length);
		}

		/// <summary>
		/// Returns 0 for a count of 0 and -1 only when not even one byte is available. An
		/// IOException after the first byte ends the read early with the bytes already copied.
		/// </summary>
		public override int ReadBlock(byte[] data, int offset, int count)
		{
			bool valid = !(data == null);
			if (!valid)
			{
				throw new System.NullReferenceException();
			}
			valid = offset >= 0 && count >= 0 && !(count > data.Length - offset);
			if (!valid)
			{
				throw new System.Exception();
			}
			if (count == 0)
			{
				return 0;
			}
			int value = ReadByte();
			if (value == -1)
			{
				return -1;
			}
			data[offset] = (byte)value;
			int total = 1;
			try
			{
				while (total < count)
				{
					value = ReadByte();
					if (value == -1)
					{
						break;
					}
					data[offset + total] = (byte)value;
					total++;
				}
			}
			catch (System.IO.IOException)
			{
			}
			return total;
		}

		/// <summary>
		/// Position3 and Limit are reset before the read, so a result of 0 or -1 from ReadInto
		/// leaves Limit at 0, which ReadByte reports as end of data.
		/// </summary>
		protected internal void FillBuffer()
		{
			bool hasReader = !(holder.Reader == null);
			if (!hasReader)
			{
				throw new OpmlException(105, CryptoHelper4.GetErrorMessage(105));
			}
			Position3 = 0;
			this.Limit = 0;
			int num = holder.Reader.ReadInto(Buffer6, 131072);
			hasReader = num <= 0;
			if (!hasReader)
			{
				this.Limit = num;
			}
		}
	}
}
