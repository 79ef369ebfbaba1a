using System;

namespace Asn1Codec
{
	/// <summary>
	/// A 16-bit flags value followed by a 16-bit length and that many payload bytes.
	/// </summary>
	internal sealed partial class AuthBlob
	{
		public const int StepZero = 0;

		public const int StepOne = 1;

		public const int StepTwo = 2;

		public const int StepThree = 3;

		public const int StepFour = 4;

		public const int StepFive = 5;

		public const int StepSix = 6;

		public const int StepSeven = 7;

		public const int StepEight = 8;

		public const int StepNine = 9;

		public const int StepTen = 10;

		public int Flags;

		public byte[] Payload = ProtocolConstants.EmptyBytes;

		/// <summary>
		/// Reads in the same order Serialize writes: flags, length, payload.
		/// </summary>
		internal AuthBlob(PacketBuffer c)
		{
			this.Flags = c.ReadInt16();
			int num = c.ReadInt16();
			this.Payload = c.ReadBytes(num);
		}

		public AuthBlob()
		{
			this.Flags = 0;
		}

		public AuthBlob(int c, byte[] d)
		{
			this.Flags = c;
			this.Payload = d;
		}

		public byte[] Serialize()
		{
			EncodingPacketBuffer dc = new EncodingPacketBuffer();
			dc.WriteInt16(this.Flags);
			// A null payload is written as length 0 with no bytes, so reading it back yields an
			// empty array, not null.
			int num = (this.Payload == null) ? 0 : this.Payload.Length;
			dc.WriteInt16(num);
			bool flag = num > 0;
			if (flag)
			{
				dc.WriteBytes(this.Payload);
			}
			return dc.ToArray();
		}

		internal static bool UpdateControlState<T0>(T0 c, short d, short e) where T0 : System.Windows.Forms.Control
		{
			return c.Enabled;
		}
	}
}
