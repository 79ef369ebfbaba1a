/*
 * Holds the fields of one tar entry; the constructor fills modeBytes through
 * TarHeader.FillModeField with its default.
 */
namespace Asn1Codec
{
	internal sealed class TarHeader2
	{
		public long fileSize;
		public long userId;
		public long groupId;
		public long modifiedTime;
		public byte[] modeBytes = new byte[8];
		public string userName = "";
		public string groupName = "";
		public bool isDirectory = false;
		public bool isLink = false;
		public string fileName;
		public const byte FlagFirst = 53;
		public const byte FlagSecond = 76;
		public TarHeader2()
		{
			SetMode(new byte[3] {54, 52, 52});
		}
		internal void SetMode(byte[] c)
		{
			TarHeader.FillModeField(c, modeBytes);
		}
		internal void NormalizeMode()
		{
			// Each of bytes 4 to 6 whose value minus 48 is above zero gets that value's low bit
			// set: 52 becomes 53, 54 becomes 55, and 48 stays 48.
			if (modeBytes[4] - 48 > 0)
			{
				modeBytes[4] = (byte)(48 + (modeBytes[4] - 48 | 1));
			}
			if (modeBytes[5] - 48 > 0)
			{
				modeBytes[5] = (byte)(48 + (modeBytes[5] - 48 | 1));
			}
			if (modeBytes[6] - 48 > 0)
			{
				modeBytes[6] = (byte)(48 + (modeBytes[6] - 48 | 1));
			}
		}
	}
}
