using System;

namespace Asn1Codec
{
	/// <summary>
	/// Each byte array is written as a 32-bit length then its bytes; null and empty arrays both
	/// serialize as length 0.
	/// </summary>
	internal sealed class NtlmPacket
	{
		public byte[] Serialize()
		{
			PacketBuffer ds = new EncodingPacketBuffer();
			ds.WriteInt32(this.HeaderVersion);
			int num = (this.PrimaryBytes == null) ? 0 : this.PrimaryBytes.Length;
			ds.WriteInt32(num);
			bool flag = num > 0;
			if (flag)
			{
				ds.WriteBytes(this.PrimaryBytes);
			}
			// HeaderFlags sits between the primary and secondary arrays, and the tertiary array
			// has no header word, so a reader must follow this exact order.
			ds.WriteInt32(this.HeaderFlags);
			int num2 = (this.SecondaryBytes == null) ? 0 : this.SecondaryBytes.Length;
			ds.WriteInt32(num2);
			bool flag2 = num2 > 0;
			if (flag2)
			{
				ds.WriteBytes(this.SecondaryBytes);
			}
			int num3 = (this.TertiaryBytes == null) ? 0 : this.TertiaryBytes.Length;
			ds.WriteInt32(num3);
			bool flag3 = num3 > 0;
			if (flag3)
			{
				ds.WriteBytes(this.TertiaryBytes);
			}
			return ds.ToArray();
		}

		public byte[] PrimaryBytes;

		public byte[] SecondaryBytes;

		public byte[] TertiaryBytes;

		public int HeaderVersion;

		public int HeaderFlags;

		internal static int NextRandomInt<T0>(T0 c, int d, short e, char f) where T0 : System.Random
		{
			return c.Next(d);
		}
	}
}
