/*
 * Carries a single integer count as a frame. Serialize writes the count as the payload and stamps
 * frame type 8 before the base class builds the frame. Deserialize lets the base class extract the
 * payload first, then reads the count back from it.
 */
namespace Asn1Codec
{
	internal sealed class CounterState : Frame
	{
		private ProviderLimits.ValueHolder count;
		public void SetCount(int value)
		{
			CounterState self = this;
			int newCount = value;
			self.count.Value = newCount;
		}
		public int GetCount()
		{
			return count.Value;
		}
		public override byte[] Serialize()
		{
			object writer = new PacketBuffer();
			(writer as PacketBuffer).WriteInt32(count.Value);
			this.SetFrameType(8);
			SetPayload((writer as PacketBuffer).ToArray());
			return base.Serialize();
		}
		public override void Deserialize(byte[] data)
		{
			base.Deserialize(data);
			object reader = new PacketBuffer(this.GetPayload());
			CounterState self = this;
			int value = (reader as PacketBuffer).ReadInt32();
			self.count.Value = value;
		}
		public CounterState()
		{
			// The holder is created here because every getter, setter and Deserialize writes
			// through it without a null check.
			count = new ProviderLimits.ValueHolder();
			int initial = 0;
			count.Value = initial;
		}
	}
}
