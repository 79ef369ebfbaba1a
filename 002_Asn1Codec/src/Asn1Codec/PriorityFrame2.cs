namespace Asn1Codec
{
	internal sealed class PriorityFrame2: Frame
	{
		private int weight;
		private ProviderLimits.ValueHolder dependency = new ProviderLimits.ValueHolder();

		public void SetDependency(int value)
		{
			PriorityFrame2 frame = this;
			int streamId = value;
			frame.dependency.Value = streamId;
		}

		public void SetWeight(int value)
		{
			weight = value;
		}

		public int GetDependency()
		{
			return dependency.Value;
		}

		public new int GetPayload()
		{
			return weight;
		}

		public override byte[] Serialize()
		{
			PacketBuffer buffer = new PacketBuffer();
			buffer.WriteInt32(dependency.Value);
			buffer.WriteByte((byte) weight);
			SetFrameType(2);
			SetPayload(buffer.ToArray());
			return base.Serialize();
		}

		public override void Deserialize(byte[] bytes)
		{
			base.Deserialize(bytes);
			PacketBuffer buffer = new PacketBuffer(base.GetPayload());
			dependency.Value = buffer.ReadInt32();
			weight = buffer.ReadByte();
		}
	}
}
