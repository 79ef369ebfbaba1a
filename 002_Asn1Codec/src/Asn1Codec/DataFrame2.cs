using System;

namespace Asn1Codec
{
	internal sealed partial class DataFrame2: Frame
	{
		public const int EndStreamFlag = 1;
		public const int PaddedFlag = 8;
		private byte[] data;
		private ProviderLimits.ValueHolder padding = new ProviderLimits.ValueHolder();

		public void SetPadLength(int value)
		{
			DataFrame2 frame = this;
			int length = value;
			frame.padding.Value = length;
		}

		public void SetData(byte[] value)
		{
			data = value;
		}

		public void CopyData(byte[] source, int offset, int length)
		{
			data = new byte[length];
			Clock.c(source, offset, data, 0, length);
		}

		public new int GetFrameType()
		{
			return padding.Value;
		}

		public byte[] GetData()
		{
			return data;
		}

		public bool IsEndStreamSet()
		{
			return (this.GetFlags() & 1) == 1;
		}

		public void SetEndStream()
		{
			SetFlags(this.GetFlags() | 1);
		}

		public override byte[] Serialize()
		{
			PacketBuffer buffer = new PacketBuffer();
			if (padding.Value > 0)
			{
				buffer.WriteByte((byte) padding.Value);
				SetFlags(this.GetFlags() | 8);
			}

			buffer.WriteBytes(data);
			if (padding.Value > 0)
			{
				buffer.WriteBytes(new byte[padding.Value]);
			}

			SetFrameType(0);
			SetPayload(buffer.ToArray());
			return base.Serialize();
		}

		public override void Deserialize(byte[] bytes)
		{
			base.Deserialize(bytes);
			PacketBuffer buffer = new PacketBuffer(this.GetPayload());
			int length = GetPayloadLength();
			if ((this.GetFlags() & 8) == 8)
			{
				padding.Value = buffer.ReadByte();
				length = length - 1 - padding.Value;
				// Padding as long as the whole payload or longer is an error.
				if (!(GetFrameType() < GetPayloadLength()))
				{
					object[] parts = new object[5];
					parts[0] = "PROTOCOL_ERROR: Receive Data Frame with PadLength ";
					parts[1] = GetFrameType();
					parts[2] = " more than dataLen ";
					parts[3] = length;
					parts[4] = ".";
					throw new MimeCodecException(1, ColumnLookup.a(parts, 'Ϳ', 886));
				}
			}

			data = buffer.ReadBytes(length);
		}
	}
}
