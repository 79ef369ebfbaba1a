/*
 * Represents a tag-11 packet that carries a format number, a file name, a modification time and a
 * data body. Getters call base.Process before reading, and setters call base.Start only when the
 * value actually changes. WriteBody and OnFinish handle the fields in the same order, and
 * FillBuffer and FlushBuffer move streamed data through Bytes in chunks of at most 131072 bytes.
 */
using System;

namespace Asn1Codec
{
	internal sealed class LiteralDataPacket : BufferedPacket
	{
		private ByteBuffer2 fileName;
		/// <summary>
		/// Defaults are format 98 and the time CryptoHelper.P gives at construction.
		/// </summary>
		public LiteralDataPacket()
		{
			i = new AeadTransformContainer.EncryptingAeadTransform.PlaceholderS();
			fileName = new ByteBuffer2();
			this.Staging = new ByteBuffer2();
			this.SetTag(11);
			int format = 98;
			i.i = format;
			long now = CryptoHelper.P();
			i.x = now;
		}
		public int Rewind()
		{
			base.Process();
			int format = this.i.i;
			return format;
		}
		public void SetFormat(int format)
		{
			bool unchanged = this.i.i == format;
			if (!unchanged)
			{
				LiteralDataPacket packet = this;
				int value = format;
				packet.i.i = value;
				base.Start();
			}
		}
		public string GetOsMajor()
		{
			base.Process();
			System.IComparable<string> name = this.fileName.Q();
			return (string)name;
		}
		public void AppendFileName(string name)
		{
			// A name counts as unchanged only when qr rejects it and jj already matches it; any
			// other call rewrites the name and calls base.Start.
			bool unchanged = !CryptoHelper.qr(name) && this.fileName.jj(name);
			if (!unchanged)
			{
				this.fileName.i(name);
				base.Start();
			}
		}
		public long GetModificationDate()
		{
			base.Process();
			long date = this.i.x;
			return date;
		}
		public void SetModificationDate(long date)
		{
			bool unchanged = this.i.x == date;
			if (!unchanged)
			{
				LiteralDataPacket packet = this;
				long value = date;
				packet.i.x = value;
				base.Start();
			}
		}
		public byte[] Process()
		{
			base.Process();
			object data = this.Staging.j();
			return (byte[])data;
		}
		public int MarkIdle()
		{
			base.Process();
			int length = this.Staging.S();
			return length;
		}
		public void SetData(byte[] data, int length)
		{
			this.Staging.X(data, length);
			base.Start();
		}
		public override int GetVersion()
		{
			int version = 2;
			return version;
		}
		/// <summary>
		/// Adds 4 to the second header byte; for example, header[1] = 10 gives 14.
		/// </summary>
		public int ComputeBodyLength(byte[] header)
		{
			int length = (int)(header[1] & 255) + 4;
			return length;
		}
		protected internal override void WriteBody(ByteBuffer2 output)
		{
			// The layout is one format byte, one name-length byte, the name, the time, then the
			// data. The length is the byte count from EncodeUtf8Bytes rather than the character
			// count, so a name with multi-byte characters writes a larger value than its Length.
			Packet.WriteNumber(output, i.i, 1);
			bool noName = fileName.S() <= 0;
			if (noName)
			{
				Packet.WriteNumber(output, 0, 1);
			}
			else
			{
				Packet.WriteNumber(output, TextCodec3.EncodeUtf8Bytes(fileName.Q()).Length, 1);
				Packet.WriteString(output, fileName.Q());
			}
			Packet.WriteTime(output, i.x);
			output.f(Staging.j(), Staging.S());
		}
		protected internal override void OnFinish()
		{
			LiteralDataPacket packet = this;
			// Reads the fields in WriteBody's order. Everything after the time goes to Staging,
			// and CopyTo is passed -1 there instead of a count.
			int format = ((Packet)this).ReadNumber(1);
			packet.i.i = format;
			fileName.K();
			CopyRangeTo(fileName, ((Packet)this).ReadNumber(1));
			LiteralDataPacket target = this;
			long date = this.ReadFourByteLength();
			target.i.x = date;
			Staging.K();
			CopyTo(Staging, -1);
		}
		protected internal override void FillBuffer()
		{
			this.ReadPosition = 0;
			this.BufferCount = 0;
			int count = 0;
			// A count of zero or less leaves BufferCount at 0.
			count = ReadChunk(Bytes, 131072);
			bool empty = count <= 0;
			if (!empty)
			{
				this.BufferCount = count;
			}
		}
		protected internal override void FlushBuffer()
		{
			this.Append(this.Bytes, this.BufferCount);
			this.BufferCount = 0;
		}
		public override string ToString()
		{
			base.ToString();
			Output.O("\r\n\tFormat: ");
			Output.O(CryptoHelper.qu(Rewind()));
			Output.O("\r\n\tFilename: ");
			Output.O(this.GetOsMajor());
			Output.O("\r\n\tModification Date: ");
			CryptoHelper.Dw(GetModificationDate(), "dd-MMM-yyyy HH:mm:ss", Output);
			Output.O("\r\n\tData: ");
			System.IComparable<string> text;
			// With a receiver or sink attached, the body is not printed. Otherwise formats 116 and
			// 117 print through Q and any other format through Dk.
			bool dynamicData = this.HasReceiver() || this.HasSink();
			if (dynamicData)
			{
				Output.O("[Dynamic Data]");
				dynamicData = this.HasReceiver();
				if (dynamicData)
				{
					Output.O(", len = ");
					Output.S(this.GetTag());
				}
			}
			else
			{
				bool isText = (Rewind() == 116 || Rewind() == 117);
				if (isText)
				{
					CryptoHelper.Q(Output, Process(), 0, MarkIdle());
				}
				else
				{
					CryptoHelper.Dk(Process(), MarkIdle(), Output);
				}
			}
			text = Output.Q();
			return (string)text;
		}
	}
}
