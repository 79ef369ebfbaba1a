using System.Collections;

namespace Asn1Codec
{
	internal sealed class PushPromiseFrame: Frame
	{
		public const int EndHeadersFlagPush = 4;
		public const int PaddedFlagPush = 8;
		private int padLength;
		private ObjectStack2 headers;
		private FormatContext context;

		public void SetPadLength(int value)
		{
			padLength = value;
		}

		public void SetPromisedStreamId(int value)
		{
			PromisedStreamId = value;
		}

		public void SetRawPayload(byte[] value)
		{
			Payload = value;
		}

		public new ObjectStack2 GetPayload()
		{
			ArrayList value = headers;
			return value as ObjectStack2;
		}

		public bool HasEndHeaders()
		{
			bool set = (this.GetFlags() & 4) == 4;
			return set;
		}

		public PushPromiseFrame(FormatContext formatContext)
		{
			padLength = 0;
			PromisedStreamId = 0;
			Payload = null;
			headers = new ObjectStack2();
			context = null;
			context = formatContext;
		}

		public override byte[] Serialize()
		{
			PacketBuffer buffer = new PacketBuffer();
			if (padLength > 0)
			{
				buffer.WriteByteValue(padLength);
				SetFlags(this.GetFlags() | 8);
			}

			buffer.WriteInt32(PromisedStreamId);
			buffer.WriteBytes(Payload);
			if (padLength > 0)
			{
				buffer.WriteBytes(new byte[padLength]);
			}

			SetFrameType(5);
			SetPayload(buffer.ToArray());
			return base.Serialize();
		}

		public override void Deserialize(byte[] bytes)
		{
			base.Deserialize(bytes);
			PacketBuffer buffer = new PacketBuffer(base.GetPayload());
			int length = GetPayloadLength();
			if ((this.GetFlags() & 8) == 8)
			{
				padLength = buffer.ReadByte();
				length = length - 1 - padLength;
			}

			if (length < 4)
			{
				throw new MimeCodecException(1, "PROTOCOL_ERROR: Received PushPromiseFrame has padLength greater than dataLength");
			}

			PromisedStreamId = buffer.ReadInt32();
			Payload = buffer.ReadBytes(length - 4);
			headers = HeadersFrame2.DecodeHeaders(Payload, 0, Payload.Length, context.H);
		}
	}
}
