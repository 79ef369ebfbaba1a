/*
 * Carries two integers, kept as Offset and Count in a parse-state object, plus an optional byte
 * buffer as a frame of type 7. Serialize writes Offset, then Count, then the buffer. Deserialize
 * must read them back in that same order, and it takes the buffer as whatever bytes remain after
 * the two integers.
 */
using System;
namespace Asn1Codec
{
	internal sealed class SessionState2 : Frame
	{
		private byte[] buffer;
		private SafeBag.ParseState state;
		public void SetFirstValue(int value)
		{
			SessionState2 self = this;
			int first = value;
			self.state.Offset = first;
		}
		public void SetSecondValue(int value)
		{
			SessionState2 self = this;
			int second = value;
			self.state.Count = second;
		}
		public void SetBuffer(byte[] value)
		{
			buffer = value;
		}
		public int GetFirstValue()
		{
			return this.state.Offset;
		}
		public int GetSecondValue()
		{
			return this.state.Count;
		}
		public byte[] GetBuffer()
		{
			System.Array data = buffer;
			return (byte[])(object)data;
		}
		public override byte[] Serialize()
		{
			object writer = new PacketBuffer();
			(writer as PacketBuffer).WriteInt32(this.state.Offset);
			(writer as PacketBuffer).WriteInt32(this.state.Count);
			System.Array result;
			// A null buffer contributes no bytes, so the payload then holds only the two integers.
			bool isEmpty = buffer == null;
			if (!isEmpty)
			{
				(writer as PacketBuffer).WriteBytes(buffer);
			}
			this.SetFrameType(7);
			SetPayload((writer as PacketBuffer).ToArray());
			result = base.Serialize();
			return (object)result as byte[];
		}
		public override void Deserialize(byte[] data)
		{
			base.Deserialize(data);
			object reader = new PacketBuffer(this.GetPayload());
			SessionState2 self = this;
			bool noRemaining;
			int first = (reader as PacketBuffer).ReadInt32();
			self.state.Offset = first;
			SessionState2 other = this;
			int second = (reader as PacketBuffer).ReadInt32();
			other.state.Count = second;
			// When nothing follows the integers, the buffer keeps its current value. On a fresh
			// instance, a null buffer and a zero-length buffer therefore both read back as null.
			noRemaining = ((PacketBuffer)reader).GetRemaining() <= 0;
			if (!noRemaining)
			{
				buffer = ((PacketBuffer)reader).ReadRemaining();
			}
		}
		public SessionState2()
		{
			this.state = new SafeBag.ParseState();
			int first = 0;
			this.state.Offset = first;
			int second = 0;
			this.state.Count = second;
			buffer = null;
		}
	}
}
