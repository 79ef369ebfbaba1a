using System;
using System.Text;
using kwo170n;
using System.Data.Common;
using System.Management;
namespace kwo170n
{
	internal class ObjectIdentifierElement : BerElement
	{
		internal string R;

		public ObjectIdentifierElement()
		{
			base.x = 6;
		}

		public override void GF(BerEncodingBuffer _)
		{
			_.WriteOid(R, base.x);
		}

		protected internal override void jM()
		{
			R = f(a());
		}

		private int[] a()
		{
			if (m == 0)
			{
				throw new CodedException(446, "Error decoding.");
			}
			int val = default(int);
			// Slot 0 is left empty here; after parsing, slot 1 holds the first combined
			// subidentifier and is split into slots 0 and 1 below.
			int num = 1;
			int[] array = new int[255];
			int num2 = 0;
			for (int num3 = m; num3 > 0; )
			{
				int num4;
				val = 0;
				do
				{
					num4 = t[num2++] & 0xFF;
					// If any of the top seven bits is set, the next 7-bit shift would overflow an
					// int, so the value is rejected.
					if ((val & 0xFE000000u) != 0)
					{
						throw new CodedException(446, "Error decoding: subidentifier too loong.");
					}
					val = (val << 7) + (num4 & 0x7F);
					num3--;
				}
				while ((num4 & 0x80) != 0);
				if (num == 255)
				{
					throw new CodedException(446, "Error decoding: MaxObjID value (" + 255 + ") has been reached.");
				}
				array[num++] = val;
			}
			int[] array2 = new int[num];
			Array.Copy(array, 0, array2, 0, num);
			// The first encoded subidentifier packs two arcs as 40*a+b, e.g. 84 gives arcs 2 and
			// 4.
			val = array2[1];
			array2[0] = val / 40;
			array2[1] = val % 40;
			return array2;
		}

		private static string f(int[] _)
		{
			StringBuilder stringBuilder = new StringBuilder();
			int num = _.Length;
			for (int i = 0; i < num; i++)
			{
				// The mask widens the value to an unsigned number, so an int that went negative
				// prints as its unsigned value.
				stringBuilder.Append(4294967295u & _[i]);
				if (i < num - 1)
				{
					stringBuilder.Append('.');
				}
			}
			return stringBuilder.ToString();
		}
	}
}
