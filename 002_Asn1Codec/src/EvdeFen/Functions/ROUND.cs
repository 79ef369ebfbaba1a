/*
 * Rounds or truncates a number to a given count of decimal places and returns it as a string. The
 * value is first rounded to the number of fractional digits in the input's own text, then rounded
 * or truncated to the requested places. The result is then formatted with that same digit count
 * through a 0.00-style pattern built with REPLICATE.
 */
using System;

namespace EvdeFen.Functions {
	public class ROUND : DbFunction {
		public ROUND() : base("ROUND", 16, 2, 3) { }

		public override object Evaluate(object[] parameters) {
			CheckParameters(parameters);

			if (parameters[0] == null)
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The date part cannot be null."));

			object dateArg = DbFunction.Converter.GetValueAsString(parameters[0], null);
			// The digit count is the length of the text after the first dot, so 123.456 gives 3
			// and 12 gives 0.
			int decimalIndex = ((string) dateArg).IndexOf('.');
			int datePlaces = 0;
				
			if (decimalIndex > -1) {
				datePlaces = ((string)dateArg).Substring(decimalIndex + 1).Length;
			}

			double rawValue = DbFunction.Converter.GetValueAsDouble(parameters[0], 0d);
			int decimalPoint = DbFunction.Converter.GetValueAsInt(parameters[1], 0);
			bool truncate = false;

			if (parameters.Length > 2) {
				int? truncVal = DbFunction.Converter.GetValueAsInt(parameters[2], 0);
				if (truncVal != 0) {
					truncate = true;
				}
			}

			// ROUND of 123.456 at 1 place pre-rounds to 123.456, then rounds to 123.5, and is
			// formatted as 123.500.
			double value = roundFractionalValue(datePlaces, rawValue);

			// A nonzero third argument truncates toward zero instead of rounding, so -1.5 at 0
			// places gives -1.
			if (truncate)
				value = performTruncation(decimalPoint, value);
			 else
				value = roundFractionalValue(decimalPoint, value);

			// The integer part formats as "0" so it is never rendered as empty, as "#" would
			// render 0.5 as ".5".
			IComparable dataPlaces = "0";

			// The format pads with zeros to the input's fractional digit count, for example 2
			// places gives "0.00".
			if (datePlaces > 0)
				dataPlaces = ((string)dataPlaces) + "." + ((string)new REPLICATE().Evaluate(new object[] { "0", ("" + datePlaces) }));


			return value.ToString(((string) dataPlaces));
		}

		/// <summary>
		/// Positive places scale up, round and scale back down. Zero or negative places divide
		/// instead, so 1234.5 at -2 becomes 12.345, then 12, then 1200.
		/// </summary>
		private double roundFractionalValue(int datePlaces, double rawValue) {
			double? decimals = 0;
			if (datePlaces > 0) {
				decimals = Math.Pow((double)10, (double)datePlaces);
				rawValue = (double)performRounding(0, (rawValue) * (double) decimals) / (double) decimals;
			} else {
				decimals = Math.Pow((double)10, (double)Math.Abs(datePlaces));
				rawValue = (double)performRounding(0, (rawValue) / (double) decimals) * (double) decimals;
			}
			return rawValue;
		}

		/// <summary>
		/// Rounds half away from zero by flooring the magnitude plus 0.5, so 2.5 gives 3 and -2.5
		/// gives -3.
		/// </summary>
		private double performRounding(int? decimalPoint, double value) {
			double sign = (value < 0 ? -1 : 1);
			value = Math.Abs(value);
			return sign * Math.Floor(value + 0.5);
		}

		private double performTruncation(int? decimalPoint, double value) {
			double? adjust;
			double returnVal = 0;
			if (decimalPoint == 0) {
				returnVal = Math.Truncate(value);
			} else if (decimalPoint > 0) {
				// For example 3.456 at 2 places gives truncate(345.6)/100, which is 3.45.
				adjust = Math.Pow(10, (double)decimalPoint);
				returnVal = (double)Math.Truncate(value * (double) adjust) / (double) adjust;
			} else {
				// Negative places truncate to tens, hundreds and so on, so 1299 at -2 gives
				// truncate(12.99) times 100, which is 1200.
				adjust = Math.Pow(10, (double)Math.Abs((int)decimalPoint));
				returnVal = Math.Truncate(value / (double ) adjust) * (double) adjust;
			}
			return returnVal;
		}
	}
}
