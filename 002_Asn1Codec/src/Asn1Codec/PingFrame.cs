namespace Asn1Codec
{
	internal sealed class PingFrame: Frame
	{
		public const int AckFlagPing = 1;
		private byte[] opaqueData;

		public void SetOpaqueData(byte[] value)
		{
			opaqueData = value;
		}

		public new byte[] GetFrameType()
		{
			return opaqueData;
		}

		public bool IsAck()
		{
			return (this.GetFlags() & 1) == 1;
		}

		public void SetAck()
		{
			SetFlags(this.GetFlags() | 1);
		}

		public override byte[] Serialize()
		{
			PacketBuffer buffer = new PacketBuffer();
			buffer.WriteBytes(opaqueData);
			base.SetFrameType(6);
			SetPayload(buffer.ToArray());
			return base.Serialize();
		}

		public override void Deserialize(byte[] bytes)
		{
			base.Deserialize(bytes);
			PacketBuffer buffer = new PacketBuffer(GetPayload());
			opaqueData = buffer.ReadRemaining();
		}
	}
}
