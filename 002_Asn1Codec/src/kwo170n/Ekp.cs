/*
 * Implements GETUTCDATE by deriving from EkH. Only the descriptor from Iq changes, while Wq, with
 * its no-argument check and its result, is inherited. The two internal static helpers are state
 * machines whose transitions are read from entries of byte and char tables held by other classes.
 * Which cases run is therefore decided by those table contents.
 */
using System;
using System.IO;

namespace kwo170n
{
	/// <summary>
	/// Returns a datetime value containing the current time stamp of the database system formatted as a UTC datetime value. This value is equal to SYSUTCDATETIME.
	/// </summary>
	public class Ekp : EkH, iw
	{
		public override string Iq()
		{
			return @"<mirorel:info title='GETUTCDATE()' desc='Returns the current time stamp of the database system formatted as a UTC datetime value. This value is equal to SYSUTCDATETIME.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='The current time stamp of the database system formatted as a UTC datetime value.' xs:type='datetime'/></mirorel:info>";
		}

		/// <summary>
		/// K starts in the default case (state 11), which resets counter. Cases 0, 4 and 7 read
		/// value.FullName, case 3 clears fullName, and case 6 returns it, so the result is either
		/// the full path or null depending on the states visited. Case 9 compares counter with (i ^
		/// j) - 39 to choose between 7 and 3.
		/// </summary>
		internal static string K<T0> (T0 value, short i, short j) where T0 : System.IO.FileSystemInfo {
			string fullName = null;
			int counter = 0, square = 0;
			byte[] table = nYd.t;
			byte[] table2 = ETd.gW.DI;
			byte[] table3 = wF.y;
			int state;
			for (state = 11; ; ) {
				switch (state) {
					case 0:
					case 4:
					case 7:
						fullName = value.FullName;
						state = 2;
						break;
					case 2:
						++counter;
						// square becomes i*i + i, the product of two consecutive integers, so it
						// is always even. Case 5's odd test therefore never picks state 9 and
						// always takes table3[233].
						square = i * i;
						square = i + square;
						state = table2 [14] - 147;
						break;
					case 3:
						fullName = null;
						state = 2;
						break;
					case 5:
						state = ((square % 2) != 0) ? 9 : table3 [233];
						break;
					case 6:
						return fullName;
					case 8:
					case 10:
						state = table [92] - 113;
						break;
					case 9:
						state = (((i ^ j) - 39 ^ counter) == 0) ? 7 : 3;
						break;
					default:
						counter = 0;
						state = table [473] - 190;
						break;
				}
			}
		}

		/// <summary>
		/// x can return start (case 4) or the LastIndexOf position of needle in haystack (case 0).
		/// Both generic arguments are cast to string, which throws InvalidCastException for other
		/// non-null types. Its default entry case also overwrites ETd.gW.DI[170], a table that K
		/// reads as table2, so calls to x change data that K uses.
		/// </summary>
		internal static int x<T0, U> (U haystack, T0 needle, int start, int last) where T0 : class where U : class {
			int value = 0, limit = 0;
			int counter = 0, step;
			char[] chars = nXQ.DK;
			byte[] table = FvF.e;
			byte[] table2 = nYd.t;
			int state;
			for (state = 1; ; ) {
				switch (state) {
					case 0:
						value = ((string) (object) (haystack)).LastIndexOf ((string) (object) (needle));
						state = 9;
						break;
					case 2:
						state = 10;
						break;
					case 4:
						value = start;
						state = table2 [561] - table2 [277];
						break;
					case 5:
					case 9:
						++counter;
						limit = 230;
						step = 4;
						// limit is 230 here, so 115 < 230 / 2 - 4 = 111 is false and the next
						// state is always 8, which returns value. Case 6 gives the same result
						// with limit still 0.
						state = ((115 < limit / 2 - step) ? 10 : 8);
						break;
					case 6:
						step = 4;
						state = ((115 < limit / 2 - step) ? 10 : 8);
						break;
					case 7:
					case 8:
						return value;
					case 10:
						state = (((start ^ last) - 59 ^ counter) == 0 ? table [22] - table [22] : 4);
						break;
					default:
						counter = 0;
						ETd.gW.DI [170] = (byte) (ETd.gW.DI [170] * last & 33);
						state = chars [75] - 51851;
						break;
				}
			}
		}
	}
}
