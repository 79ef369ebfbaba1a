/*
 * Turns a numeric first argument into a formatted string. A count named decimals is taken from the
 * text after the index found for '.', and the value is passed through RoundTo at that count. It is
 * then passed through TruncateTo when a third argument is nonzero, or through RoundTo otherwise,
 * at the second argument's count. The format is "0" or "#" depending on whether the result is
 * zero, plus a decimal part built with nCn when decimals is above 0, and the double is printed
 * with it.
 */
using System;

namespace kwo170n
{
	public class nCF : nvi
	{
		public nCF() : base("ROUND", 16, 2, 3)
		{
		}

		public override object kF(params object[] args)
		{
			this.T(args);
			if (args[0] == null)
			{
				throw nXj.f("Function", nXj.S("The date part cannot be null.", new object[0]), new object[0]);
			}
			string text = nvi.b.w(args[0], null);
			int dotIndex = StringIndexOfProxy.V<string>(text, '.', 'ý', 176);
			int decimals = 0;
			// An index of -1 leaves decimals at 0, so the format gets no decimal part.
			if (dotIndex > -1)
			{
				decimals = aR.h<string>(Ek.n(text, dotIndex + 1), 'Ǵ', 'Ƒ');
			}
			double value = nvi.b.g(args[0], 0.0);
			int length = nvi.b.T(args[1], 0);
			bool truncate = false;
			// Any nonzero third argument, negative ones included, picks truncation; a missing or
			// zero third argument picks rounding.
			if (args.Length > 2)
			{
				int function = nvi.b.T(args[2], 0);
				if (function != 0)
				{
					truncate = true;
				}
			}
			double rounded = this.RoundTo(decimals, value);
			object format;
			if (truncate)
			{
				rounded = this.TruncateTo(length, rounded);
				// The .NET custom format "#" prints zero as an empty string, so a zero result uses
				// "0" to still show a digit.
				format = ((rounded == 0.0) ? "0" : "#");
			}
			else
			{
				rounded = this.RoundTo(length, rounded);
				format = ((rounded == 0.0) ? "0" : "#");
			}
			// With decimals at 0 the format stays "0" or "#", which prints rounded with no decimal
			// places.
			if (decimals > 0)
			{
				nCn replicate = new nCn();
				object[] array = new object[2];
				array[0] = "0";
				array[1] = ConcatProxy.K<object, object>("", decimals, '\u036B', '\u0314');
				object zeros = replicate.kF(array);
				format = StringConcatProxy.K<object, object, object>(format, ".", zeros, '_', 15);
			}
			return rounded.ToString(format as string);
		}

		private double RoundTo(int digits, double value)
		{
			double result;
			// Zero digits call RoundHalfUp on the value itself; positive digits multiply by factor
			// before that call and divide after it, and negative digits divide by factor2 before
			// and multiply after.
			if (digits == 0)
			{
				result = this.RoundHalfUp(value);
			}
			else if (digits > 0)
			{
				double factor = Raw.d(10.0, (double)digits, 291, 'ţ');
				result = this.RoundHalfUp(value * factor) / factor;
			}
			else
			{
				double factor2 = Raw.d(10.0, C.a(digits, '\u0375', 790), 772, '\u0344');
				result = this.RoundHalfUp(value / factor2) * factor2;
			}
			return result;
		}

		private double RoundHalfUp(double value)
		{
			// The sign is read before FFH.F replaces value and is multiplied back onto RCS.F(value
			// + 0.5); zero counts as positive.
			int sign = (value < 0.0) ? -1 : 1;
			value = FFH.F(value, 'ƕ', 480);
			double result = (double)sign * RCS.F(value + 0.5, '\u0312', 895);
			return result;
		}

		private double TruncateTo(int digits, double value)
		{
			double result;
			if (digits == 0)
			{
				// Math.Truncate cuts toward zero, so 2.7 gives 2 and -2.7 gives -2 rather than -3.
				result = Math.Truncate(value);
			}
			else if (digits > 0)
			{
				double factor = Raw.d(10.0, (double)digits, 948, 'ϴ');
				result = Math.Truncate(value * factor) / factor;
			}
			else
			{
				// Negative digits truncate at a power of ten, for example 129 at -1 gives 120.
				double factor2 = Math.Pow(10.0, (double)C.a(digits, '\u035D', 830));
				result = Math.Truncate(value / factor2) * factor2;
			}
			return result;
		}

		internal sealed class w
		{
			internal int o;

			internal EHX W;

			internal System.Threading.ReaderWriterLock r;
		}
	}
}
