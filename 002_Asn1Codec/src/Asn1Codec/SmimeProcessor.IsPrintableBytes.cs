namespace Asn1Codec
{
	internal sealed partial class SmimeProcessor
	{
		public static bool IsPrintableBytes(byte[] data, int offset, int count)
		{
			// At most the first 5000 bytes are examined.
			int limit = 5000;
			if (count < 5000)
			{
				limit = count;
			}

			int index = offset;
			while (index < limit)
			{
				// Accepted bytes are 9, 10, 13, 32 and the range 43 to 122.
				bool printable = (data[index] >= 43 || data[index] == 32 || data[index] == 13 || data[index] == 10 || data[index] == 9) && data[index] <= 122;
				if (!printable)
				{
					return false;
				}

				index++;
			}

			return true;
		}
	}
}
