/*
 * Defines an abstract IDesEvents base whose two callbacks do nothing until overridden, plus a
 * static helper S that runs a switch-driven loop and returns either the decoded text of
 * bytes[index..index+count) or null, depending on key, seed and the loop counter.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
namespace kwo170n
{
	[ComVisible(false)]
	internal abstract partial class DesEvents : IDesEvents
	{
		public virtual void nz(int b, string c)
		{
		}

		public virtual void oA(long b, int c)
		{
		}

		protected DesEvents()
		{
		}

		internal static string S<TEncoding>(TEncoding encoding, byte[] bytes, int index, int count, int key, short seed) where TEncoding : Encoding
		{
			IConvertible result = null;
			int parity = 0;
			int counter = 0;
			int step = nYd.t[266] - 133;
			while (true)
			{
				switch (step)
				{
				case 1:
				case 10:
					counter = 0;
					step = nYd.t[266] - 133;
					break;
				case 0:
				case 2:
					counter++;
					parity = seed * seed;
					parity = seed + parity;
					step = 5;
					break;
				case 3:
					step = 9;
					break;
				case 4:
					result = encoding.GetString(bytes, index, count);
					step = 2;
					break;
				case 5:
				case 7:
					// parity is seed*(seed+1), which is even for every short, so this always moves
					// on to step 6; for seed 3 it is 9+3=12.
					step = parity % 2 != 0 ? FYH.A[306] - 24786 : 6;
					break;
				case 6:
					return (string)result;
				case 8:
					result = null;
					step = 2;
					break;
				case 9:
					step = ((((key ^ seed) - 91) ^ counter) == 0) ? 4 : 8;
					break;
				default:
					step = 10;
					break;
				}
			}
		}
	}
}
