/*
 * Writes and reads a frame whose payload is a four-byte last stream id followed by a one-byte
 * error code, relying on Http2Frame for the nine-byte header. GetType here returns the error code,
 * hiding the base frame type.
 */
using System;
using PacketBuffer = Asn1Codec.PacketBuffer;

namespace Ciphers
{
	internal sealed class GoAwayFrame : Http2Frame
	{
		private int errorCode;

		public void SetLastStreamId(int v)
		{
			this.LastStreamId = v;
		}

		public void SetErrorCode(int v)
		{
			this.errorCode = v;
		}

		public int GetLastStreamId()
		{
			return this.LastStreamId;
		}

		public new int GetType()
		{
			return this.errorCode;
		}

		public override byte[] Serialize()
		{
			PacketBuffer buffer = new PacketBuffer();
			buffer.WriteInt32(this.LastStreamId);
			buffer.AppendByte((byte)this.errorCode);
			this.SetType(2);
			this.SetPayload(buffer.ToArray());
			return base.Serialize();
		}

		public override void Deserialize(byte[] _data)
		{
			base.Deserialize(_data);
			PacketBuffer buffer = new PacketBuffer(this.GetPayload());
			this.LastStreamId = buffer.ReadInt32();
			this.errorCode = buffer.ReadByte();
		}

		public GoAwayFrame()
		{
			this.LastStreamId = 0;
			this.errorCode = 0;
		}

		/// <summary>
		/// Compares the two handles only when seed XOR key is 113; otherwise it returns false
		/// without comparing.
		/// </summary>
		internal static bool IsDifferentHandle(IntPtr handle, IntPtr other, char seed, short key)
		{
			if ((seed ^ key) - 113 != 0)
			{
				return false;
			}
			return handle != other;
		}
	}
}
