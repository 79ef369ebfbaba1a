/*
 * Implements ISDATE. Wq takes a value and an optional format and tries to parse the value through
 * EHa.u when a format is given, or through EHa.f when it is not. It returns "1" if the parse does
 * not throw and "0" otherwise.
 */
using System;
using System.Collections.Generic;

namespace kwo170n
{
	/// <summary>
	/// Determines whether an expression is a valid date. If an expression is a date, returns 1; otherwise 0.
	/// </summary>
	public class Ekj : TemplateFunctionBase, iw
	{
		public string Iq()
		{
			object be9c = @"<mirorel:info title='ISDATE(date, [date_format])' desc='Returns 1 if the value is a valid date, time, or datetime value; otherwise, 0.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='date' desc='The datetime string.' req='true'/><input name='date_format' desc='The optional datetime format.' /><output desc='Returns 1 if the value is a valid date. Otherwise, 0.' xs:type='int'/></mirorel:info>";

			return (be9c as string);
		}

		public override string Wq (string[] args)
		{
			object value;
			System.Collections.Generic.IEnumerable<char> format;
			System.Runtime.Serialization.ISerializable ex;
			System.IConvertible result;
			// One or two arguments are accepted; zero or more than two throw before any parsing.
			bool m9x53 = args.Length >= 1;

			if (!m9x53)
				throw SqlFunctionMessages.f(StringTools.FA(this), "At least one parameter is required.");

			m9x53 = args.Length <= 2;

			if (!m9x53)
				throw SqlFunctionMessages.f(StringTools.FA(this), "You must set two parameters.");

			value = args [0];
			format = "";
			m9x53 = args.Length > 1;

			if (m9x53)
				format = args [1];
			
			// A null or empty value returns "0" without attempting a parse.
			m9x53 = !((value as string != null) && ((value as string).Length > 0));

			if (m9x53)
				result = "0"; 			
			else {
				result = "0";

				try {
					// A missing or empty format falls back to EHa.f, so ISDATE(x, '') behaves like
					// ISDATE(x).
					m9x53 = ((format as string) != null) && ((format as string).Length > 0);

					if (m9x53)
						EHa.u(value as string, format as string);
					else
						EHa.f(value as string);

					result = "1";
				} catch (System.Exception exception) {
					ex = exception;
					result = "0";
				}
			}

			return (result as string);
		}
	}
}
