/*
 * Converts a number to fixed-width text, with an optional total length and decimal count. Format
 * parses the number and up to two integer options, handles the sign separately and rounds the
 * magnitude. If the integer part does not fit, the whole length is filled with '*'. Otherwise it
 * writes the integer part, followed by a dot and the fraction digits when decimals and room allow.
 * The private helpers truncate a double to a long, write a long as text and round to a scale.
 */
using System;
using System.Linq;

namespace MelmeTro.Formatters
{
	public class str : function, MIRORELFormatter
	{

		public string Info()
		{
			string info = "<mirorel:info title='STR ( float_expression [ , integer_length [ , integer_decimal ] ] )" + "' desc='Returns the character data converted from the numeric data. For example, STR(123.45, 6, 1) returns 123.5.'>";
			info += "<ns prefix=SqlString         name=http://www.formatters.example/formatters/string />";
			info += "<input name='float_expression' desc='The float expression.' req='true' />";
			info += "<input name='length' desc='The optional total length to return. This includes decimal point, sign, digits, and spaces. The default is 10.'/>";
			info += "<input name='decimal' desc='The optional number of places to the right of the decimal point. The decimal must be less than or equal to 16.'/>";
			info += "<output desc='The string.'/>";
			info += "</mirorel:info>";
			return info;
		}

		public override string Format(string[] param)
		{
			if (param.Length < 1)
			{
				throw Asn1Codec.MessageFactory.CreateException("STR", "You must set one parameter.", new object[0]);
			}
			if (param.Length > 3)
			{
				throw Asn1Codec.MessageFactory.CreateException("STR", "You can set at most three parameters.", new object[0]);
			}

			double num = 0;

			try
			{
				num = System.Convert.ToDouble(param[0]);
			}
			catch (System.Exception)
			{
				throw Asn1Codec.MessageFactory.CreateException("STR", "You must provide a number to convert.", new object[0]);
			}

			int total_length = 10;

			if (param.Length > 1)
			{
				// total_length is reset to -1, so a length that fails to convert lands in the
				// negative check and throws.
				total_length = -1;
				try
				{
					total_length = System.Convert.ToInt32(param[1]);
				}
				catch (System.Exception)
				{
				}
				if (total_length < 0)
				{
					throw Asn1Codec.MessageFactory.CreateException("STR", "You must specify a positive number for the length.", new object[0]);
				}
			}

			// A length of 0 returns null. When no length argument is given, the default of 10
			// applies.
			if (total_length == 0)
				return null;

			// The value -1 means no decimals were requested, which the rounding below treats as 0
			// decimal places.
			int space_for_decimals = -1;

			if (param.Length > 2)
			{
				try
				{
					space_for_decimals = System.Convert.ToInt32(param[2]);
				}
				catch (System.Exception)
				{
				}
				if (space_for_decimals < 0)
				{
					throw Asn1Codec.MessageFactory.CreateException("STR", "You must provide a positive number for the decimal parameter.", new object[0]);
				}

				// Decimal counts above 16 are capped at 16. The rounding step further limits
				// itself to 15, because Math.Round accepts at most 15 fractional digits.
				if (space_for_decimals > 16)
					space_for_decimals = 16;
			}


			string result = "";

			// The sign uses up one position of the length. It is only written when the integer
			// part fits; the digits are always built from the absolute value.
			if (num < 0)
			{
				result = "-";
				num = Math.Abs(num);
				total_length--;
			}

			// AwayFromZero turns 2.5 with no decimals into 3, not the even 2.
			num = Math.Round(num, Math.Max(0, Math.Min(space_for_decimals, 15)), MidpointRounding.AwayFromZero);
			long whole = D2l(Math.Floor(num));

			string dstr = "";

			// If the integer part is wider than the remaining length, the result is that many
			// stars. For example, 12345 with length 3 gives "***".
			if (L2a(whole).Length > total_length)
			{
				while (total_length > 0)
				{
					dstr += "*";
					total_length--;
				}
			}
			else
			{
				dstr = L2a(whole);

				total_length -= dstr.Length;

				// With no decimals requested, or with fewer than two positions left, only the sign
				// and the integer part are returned.
				if (space_for_decimals <= 0)
				{
					dstr = result + dstr;
				}
				else
				{
					if (total_length <= 1)
					{
						dstr = result + dstr;
					}
					else
					{
						// One position goes to the dot. The number of fraction digits is the
						// smaller of the positions left and the requested decimals.
						total_length--;
						dstr += ".";
						double round_me = num % 1;
						double round_to = Round(space_for_decimals, round_me);

						int decimals_to_print = Math.Min(total_length, space_for_decimals);

						// Adding 1 before scaling keeps leading zeros in the fraction. For 3.05
						// with length 10 and 2 decimals, the whole part 3 leaves 9 positions and
						// the dot leaves 8. The fraction 0.05 becomes round(1.05 * 100) = 105, and
						// dropping the first digit gives "05", so the result is "3.05".
						dstr = result + dstr + L2a(D2l(Math.Round((round_to + 1) * Math.Pow(10, decimals_to_print)))).Substring(1);
					}
				}
			}

			return dstr;
		}

		/// <summary>
		/// Casts toward zero. It is only called on values that are already floored or rounded, so
		/// no fraction is lost here.
		/// </summary>
		private static long D2l(double d)
		{
			long dAsInt = (Int64)d;
			return dAsInt;
		}

		private static string L2a(long l)
		{
			string result = "" + l;
			return result;
		}

		/// <summary>
		/// Uses Math.Round's default round-half-to-even, unlike the AwayFromZero step in Format.
		/// </summary>
		private static double Round(int scale, double d)
		{
			double result = Math.Round(d, scale);

			return result;
		}
		public str() { }
	}
}
