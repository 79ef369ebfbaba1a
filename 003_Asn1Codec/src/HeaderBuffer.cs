namespace Asn1Codec
{
	internal sealed class HeaderBuffer
	{
		public string label;

		public long start;

		public long end;

		public long size;

		public long limit;

		public byte[] buffer;

		public string prefix = "";

		public string suffix = "";

		public bool isLocked = false;

		public bool isReady = false;

		public const byte PrimaryMarker = 53;

		public const byte SecondaryMarker = 76;

		public HeaderBuffer()
		{
			buffer = new byte[8];
			byte[] array = new byte[3];
			array[0] = 54;
			array[1] = 52;
			array[2] = 52;
			Load(array);
		}

		internal void Load(byte[] time)
		{
			TarHeader.WriteModeField(time, buffer);
		}

		/// <summary>
		/// Each nonzero digit at positions 4 to 6 gets its low bit set, so 2 becomes 3 and 4
		/// becomes 5; a zero stays zero.
		/// </summary>
		internal void NormalizeDigits()
		{
			if (buffer[4] - 48 > 0)
			{
				buffer[4] = (byte)(48 + (buffer[4] - 48 | 1));
			}
			if (buffer[5] - 48 > 0)
			{
				buffer[5] = (byte)(48 + (buffer[5] - 48 | 1));
			}
			if (buffer[6] - 48 > 0)
			{
				buffer[6] = (byte)(48 + (buffer[6] - 48 | 1));
			}
		}
	}
}
