/*
 * The constructor reads and decrypts the 12-byte header at once, updating the keys in J with each
 * plain byte, so later reads return plain entry data. A failed header check throws before any data
 * is read.
 */
namespace kwo170n
{
	// Input stream that decrypts entries protected with traditional PKZIP encryption.
	internal sealed class FHw : StreamWrapperBase
	{
		
		internal StreamWrapperBase y;
		
		internal FHH J;
		
		internal long job;
		
		internal long D;
		
		public FHw(StreamWrapperBase source, byte[] key, long crc, long time)
		{
			y = source;
			J = new FHH(key);
			job = crc;
			D = time;
			this.ReadHeader();
		}
		
		private void ReadHeader()
		{
			int i = 0;
			while (i < 12)
			{
				int result = y.bM();
				
				if (i == 11)
				{
					// The last header byte is the password check.
					byte check, crch, timeh;
					// Byte 11 must match the top byte of the CRC or bits 8–15 of the time: with
					// crc 0xA1B2C3D4 and time 0x1234, it must decrypt to 0xA1 or 0x12.
					check = (byte) (result ^ J.P());
					crch = (byte) (job >> 24);
					timeh = (byte) (D >> 8);
					if (check != crch && check != timeh)
					{
						throw new CodedException(105, "The password supplied is incorrect.");
					}
				}
				
				J.Q((byte) (result ^ J.P()));
				
				i++;
			}
		}
		
		public override int bM()
		{
			int result = y.bM();
			
			if (result == - 1)
			{
				return - 1;
			}
			
			int decoded = result & 255 ^ J.P();
			J.Q((byte) decoded);
			
			return decoded & 255;
		}
		
		public override int cY(byte[] buffer, int offset, int count)
		{
			int result = y.cY(buffer, offset, count);
			int i = 0;
			// Only the bytes actually read are decrypted in place; a result of -1 skips the loop.
			while (i < result)
			{
				buffer[offset + i] = (byte) (buffer[offset + i] & 255 ^ J.P());
				J.Q(buffer[offset + i]);
				
				i++;
			}
			
			return result;
		}
	}
}
