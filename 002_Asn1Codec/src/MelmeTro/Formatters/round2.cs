/*
 * Rounds or truncates a number while keeping the count of decimals written in the input. Format
 * accepts two or three arguments and counts the characters after the first '.'. It parses the
 * value and precision with the shared converters and first normalises the value to its own decimal
 * count. It then rounds or truncates to the requested precision. Finally it prints the value with
 * a pattern whose decimal count matches the input's, built through the replicate formatter.
 */
using System;

namespace MelmeTro.Formatters
{
	public class round2 : function, MIRORELFormatter
	{
		public string Info()
		{
			string info = "<mirorel:info title='ROUND ( numeric_expression , integer_length [ ,function ] ) " + "' desc='Returns the numeric value rounded to the specified length or precision.'>";
			info += "<ns prefix=SqlMath        name=http://www.formatters.example/formatters/string />";
			info += "<input name='numeric_expression' desc='The expression of a numeric data type.' required='true' />";
			info += "<input name='length' desc='The precision to round the numeric expression to.' required='true' />";
			info += "<input name='function' desc='The optional type of operation to perform. When the function parameter is omitted or has a value of 0 (default), numeric_expression is rounded. When a value other than 0 is specified, numeric_expression is truncated.' />";
			info += "<output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/>";
			info += "</mirorel:info>";
			return info;
		}

		public override string Format(string[] param)
		{
			if (param.Length < 2)
			{
				throw Asn1Codec.MessageFactory.CreateException("ROUND", "You must set at least two parameters.", new object[0]);
			}

			if (param.Length > 3)
			{
				throw Asn1Codec.MessageFactory.CreateException("ROUND", "You can set at most three parameters.", new object[0]);
			}

			if (param[0] == null)
			{
				return null;
			}

			// Every character after the first dot is counted, so "12.345" gives 3 and "12" gives
			// 0. This count drives both the first rounding step and the output pattern.
			int first_dot = param[0].IndexOf('.');
			int decimal_places = 0;

			if (first_dot > -1)
			{
				decimal_places = param[0].Substring(first_dot + 1).Length;
			}

			double[] numeratorParsed = new double[1];

			if (!Asn1Codec.ValueConverter.TryParseDouble(param[0], numeratorParsed))
			{
				Asn1Codec.ValueConverter.ThrowNumberCastError("ROUND", param[0]);
			}

			int[] precisionParsed = new int[1];

			if (!Asn1Codec.ValueConverter.TryParseInt(param[1], precisionParsed))
			{
				Asn1Codec.ValueConverter.ThrowIntegerCastError("ROUND", param[1]);
			}

			bool truncate = false;
			int[] functionParsed = new int[1];

			// Any non-zero third argument selects truncation. A third argument of 0, or none at
			// all, keeps rounding.
			if (param.Length > 2)
			{
				if (!Asn1Codec.ValueConverter.TryParseInt(param[2], functionParsed))
				{
					Asn1Codec.ValueConverter.ThrowIntegerCastError("ROUND", param[2]);
				}

				if (functionParsed[0] != 0)
				{
					truncate = true;
				}
			}

			// The value is rounded to its own written decimal count before the requested precision
			// is applied.
			double result = Asn1Codec.ValueConverter.RoundToDecimals(decimal_places, numeratorParsed[0]);

			if (truncate)
			{
				result = Asn1Codec.ValueConverter.RoundTruncated(precisionParsed[0], result);
			}
			else
			{
				result = Asn1Codec.ValueConverter.RoundToDecimals(precisionParsed[0], result);
			}

			// The integer part uses "0" so that it is never printed as empty. "#" would
			// drop a leading zero, so 0.5 would format as ".5".
			string formatting = "0";

			if (decimal_places > 0)
			{
				// This builds the "0" padding through REPLICATE. With decimal_places 2 the pattern
				// becomes "0.00".
				formatting += "." + new replicate().Format(new string[] { "0", "" + decimal_places });
			}

			// The pattern always carries the input's decimal count, so "12.37" is printed with
			// "0.00" whatever precision was asked for. ToString uses the current culture's decimal
			// separator.
			return result.ToString(formatting);
		}
	}
}
