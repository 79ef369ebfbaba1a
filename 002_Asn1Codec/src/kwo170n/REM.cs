/*
 * Variant of the REY sponge whose final step pads with byte 31 and can give output longer than one
 * block. After each permutation it takes lanes from the rate part, and while bytes are still
 * needed it absorbs an all-zero block to permute again. J sets the output size in bits.
 */
namespace kwo170n;

internal class REM : REY
	{
		protected int R = 256;

public REM()
		{
			HashSizeValue = 512;
			gct = 136;
		}

public void J(int hashSize)
		{
			HashSizeValue = hashSize;
		}

		/// <summary>
		/// Example with gct 136 and HashSizeValue 2048: the first pass gives 136 bytes from 17
		/// lanes, then a zero block is absorbed and the second pass gives the remaining 120 bytes.
		/// </summary>
		protected override byte[] HashFinal()
		{
			byte[] pad = PadXofMessage(pendingBlock, pendingBlockLength);
			HashValue = new byte[HashSizeValue / 8];
			int i = 0;
			while (i < HashSizeValue / 8)
			{
				Q(pad, this.gct);
				for (int j = 0; j < 5; j++)
				{
					for (int k = 0; k < 5; k++)
					{
						if (k + 5 * j >= this.gct / 8)
						{
							continue;
						}
						ulong value = gcq[k][j];
						for (int l = 0; l < 8 && i < HashSizeValue / 8; l++)
						{
							HashValue[i] = (byte)value;
							i++;
							value >>= 8;
						}
					}
				}
				pad = new byte[this.gct];
			}
			return HashValue;
		}

		/// <summary>
		/// The buffered length is always below gct, so the padded result is one gct-byte block; XOR
		/// with 128 lets the last byte carry both markers when length is gct-1.
		/// </summary>
		private byte[] PadXofMessage(byte[] array, int length)
		{
			int paddedLength = length + gct - length % gct;
			byte[] padded = new byte[paddedLength];
			nFj.x<System.Array, System.Array>(array, 0, padded, 0, length, 891, 811);
			padded[length] = 31;
			padded[gct - 1] ^= 128;
			return padded;
		}

		/// <summary>
		/// Reads a UTF-16 string from pointer up to its terminating null; key and check are
		/// ignored.
		/// </summary>
		internal static string t(System.IntPtr pointer, char key, char check)
		{
			return System.Runtime.InteropServices.Marshal.PtrToStringUni(pointer);
		}
	}
