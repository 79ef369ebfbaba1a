/*
 * Abstract base declaring Uo and Uq for subclasses; the static K parses its text as an int using
 * the given number styles and format provider.
 */
using System;
using System.Globalization;

namespace kwo170n
{
	internal abstract class ReleasableResult
	{
		internal int x;

		public abstract void Uo();

		public abstract int Uq();

		internal static int K<T0,T1>(T0 text,NumberStyles styles,T1 provider,char keyA,short keyB) where T0 : class where T1 : IFormatProvider
		{
			return int.Parse((string)(object)text, styles, provider);
		}

		protected ReleasableResult()
		{
		}
	}
}
