namespace Asn1Codec
{
	internal sealed class RstStreamFrame2: Frame
	{
		private ProviderLimits.ValueHolder errorCode = new ProviderLimits.ValueHolder();

		public void SetErrorCode(int value)
		{
			RstStreamFrame2 frame = this;
			int code = value;
			frame.errorCode.Value = code;
		}

		public int GetErrorCode()
		{
			return errorCode.Value;
		}

		public override byte[] Serialize()
		{
			PacketBuffer buffer = new PacketBuffer();
			buffer.WriteInt32(errorCode.Value);
			SetFrameType(3);
			SetPayload(buffer.ToArray());
			return base.Serialize();
		}

		public override void Deserialize(byte[] bytes)
		{
			base.Deserialize(bytes);
			PacketBuffer buffer = new PacketBuffer(GetPayload());
			errorCode.Value = buffer.ReadInt32();
		}
	}
}
