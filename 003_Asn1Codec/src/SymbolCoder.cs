/*
 * Combines a point with two scalars held as uint arrays. M turns each scalar into digit records,
 * where Months is the position and Days is a signed value. The first scalar uses window 4 and a
 * 16-slot table that xv builds from the point; the second uses PointTableCache.Tables. Positions
 * are walked from the highest down, calling QQ at each step and applying every digit whose
 * position matches. Zero digits or unconsumed digits raise CryptographicException.
 */
using System.Security.Cryptography;
namespace Asn1Codec
{
	internal sealed partial class SymbolCoder
	{
		public static void DecodeBlocks(TextCodec2 point, uint[] firstScalar, int firstLength, uint[] secondScalar, int secondLength)
		{
			// Seeds are ensured before tables, and both before TableBits and Tables are read.
			PointTableCache.EnsureSeeds();
			PointTableCache.EnsureTables();
			MonthShifter[] firstDigits;
			MonthShifter[] secondDigits;
			int firstCount;
			int secondCount;
			int secondIndex;
			int firstIndex;
			int position;
			int width = PointTableCache.TableBits;
			// Sizing is length / (window + 1) + 3, so a firstLength of 20 gives 7 slots.
			firstDigits = new MonthShifter[firstLength / 5 + 3];
			secondDigits = new MonthShifter[secondLength / (width + 1) + 3];
			firstCount = M(firstDigits, firstScalar, firstLength, 4);
			secondCount = M(secondDigits, secondScalar, secondLength, width);
			CertificateHolder[] table = new CertificateHolder[4 * 4];
			xv(table, ref point, 4);
			secondIndex = 0;
			firstIndex = 0;
			// Start at the higher leading position; on a tie at or above zero, both leading digits
			// are applied.
			position = firstDigits[0].Months;
			if (position > secondDigits[0].Months)
			{
				HA(ref point, table[firstDigits[0].Days >> 1]);
				firstIndex++;
			}
			else
			{
				if (position == secondDigits[0].Months && position >= 0)
				{
					HA(ref point, table[firstDigits[0].Days >> 1]);
					Ao(ref point, PointTableCache.Tables[secondDigits[0].Days >> 1]);
					firstIndex++;
					secondIndex++;
				}
				else
				{
					position = secondDigits[0].Months;
					HH(ref point, PointTableCache.Tables[secondDigits[0].Days >> 1]);
					secondIndex++;
				}
			}
			// A negative start sends the point to N instead of the loop.
			if (position < 0)
			{
				N(point);
			}
			else
			{
				position--;
				while (position >= 0)
				{
					QQ(point);
					if (position == firstDigits[firstIndex].Months)
					{
						// Table index is the digit's magnitude shifted right once: Days 5 selects
						// entry 2, Days -3 selects entry 1.
						if ((int)firstDigits[firstIndex].Days == 0)
						{
							throw new CryptographicException(ajh);
						}
						if ((int)firstDigits[firstIndex].Days > 0)
						{
							AJ(ref point, table[firstDigits[firstIndex].Days >> 1]);
						}
						else
						{
							AC(ref point, table[-firstDigits[firstIndex].Days >> 1]);
						}
						firstIndex++;
					}
					if (position == secondDigits[secondIndex].Months)
					{
						if ((int)secondDigits[secondIndex].Days == 0)
						{
							throw new CryptographicException(ajh);
						}
						if ((int)secondDigits[secondIndex].Days > 0)
						{
							Ao(ref point, PointTableCache.Tables[(int)secondDigits[secondIndex].Days >> 1]);
						}
						else
						{
							Ai(ref point, PointTableCache.Tables[-(int)secondDigits[secondIndex].Days >> 1]);
						}
						secondIndex++;
					}
					position--;
				}
				// Each digit M counted must have matched a position during the walk.
				if (firstIndex != firstCount)
				{
					throw new CryptographicException(ajh);
				}
				if (secondIndex != secondCount)
				{
					throw new CryptographicException(ajh);
				}
			}
		}
	}
}
