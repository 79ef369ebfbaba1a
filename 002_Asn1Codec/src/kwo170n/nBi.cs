/*
 * Holds one row's values together with a per-column flag array in state.k. P writes a value and
 * sets its flag. y(index) reports the flag, and y(index, type) reads a value, converting it by a
 * type code through the owning nBC's converter.
 */
namespace kwo170n
{
	using System;

	internal class nBi
	{
		private object[] values;

		private nBC cache;

		private const byte Modified = ((byte)1);

		private FFw.akw state = new FFw.akw();

		public nBi(nBC owner, object[] rowValues)
		{
			cache = owner;
			values = rowValues;
			// The flag array gets the same length as rowValues, and every column starts unflagged.
			this.state.k = new byte[rowValues.Length];
		}

		public bool y(int index)
		{
			if (index <= -1 || index >= this.state.k.Length)
			{
				return false;
			}
			return this.state.k[index] == Modified;
		}

		public object[] y()
		{
			return values;
		}

		public object y(int index, int type)
		{
			if (index <= -1 || index >= this.state.k.Length)
			{
				throw new ua("ResultSetCacheRow", ProviderMessages.f("Index out of range: The index must be between 1 and {0}.", new object[] { index }));
			}
			object value = values[index];
			// cache.L() is reached only for a non-null value with a code other than -99. nBM
			// builds its pending row with a null owner and reads it only with -99.
			if (value == null || type == -99)
			{
				return value;
			}
			nin converter = cache.L();
			switch (type)
			{
				case 3:
					return converter.i(value, false);
				case 2:
					return converter.K(value, 0);
				case 10:
					return converter.P(value, 0);
				case 11:
					return converter.T(value, 0);
				case 12:
					return converter.H(value, 0L);
				case 8:
					return converter.g(value, 0d);
				case 15:
					return converter.m(value, 0f);
				case 16:
					return converter.w(value, null);
				case 5:
					return converter.C(value, null);
				default:
					return value;
			}
		}

		public void P(int index, object value)
		{
			// Indexes outside the row are ignored without an error.
			if (-1 < index && index < values.Length)
			{
				values[index] = value;
				this.state.k[index] = Modified;
			}
		}
	}
}
