using System;

namespace MelmeTro.FeedOps
{
	/// <summary>
	/// <p>Contains common methods to be used by other MIROREL feeds.</p>
	/// </summary>
	public class Core
	{
		/// <summary>
		/// The MIROREL Namespace that is to be used by all feedOps.
		/// </summary>
		public const string FEEDNS =
			"<ns prefix='feed' name='http://www.feeds.example/ns?BeldeVio/v2/'/>";

		/// <summary>
		/// <p>Given a string, attempt to convert it to a long. If the string is 
		/// not in an acceptable format, throw an exception.</p>
		/// </summary>
		/// <param name="value">The string to convert to a long.</param>
		/// <returns>The value of the string formatted as a long.</returns>
		/// <exception cref="MelmeTro.MIRORELException">If the string could not be formatted as a long.</exception>
		public static long GetAsLong(string value) 
		{
			// A null input yields 0 rather than an error, so a missing value and "0" look the same
			// to callers.
			if(value == null)
				return 0;

			try
			{
				// Surrounding whitespace is trimmed first, so " 42 " parses as 42; an overflowing
				// or non-numeric value falls through to the catch.
				return long.Parse(value.Trim());
			}
			catch(Exception)
			{
				// Every parse failure, including overflow past long range, is reported under the
				// mirorel:StrFormat code with the raw value in the message.
				throw new MIRORELException("mirorel:StrFormat", "Error parsing long value ["+value+"]");
			}
		}

		/// <summary>
		/// <p>Given a string, attempt to convert it to a long. If the string is 
		/// not in an acceptable format, return the second parameter.</p>
		/// </summary>
		/// <param name="value">The string to convert to a long.</param>
		/// <param name="def">The value to use as a default value if a Parse exception occurs.</param>
		/// <returns>The value of the string formatted as a long.</returns>
		public static long GetAsLongDef(string value, long def) 
		{
			if(value == null)
				return def;

			try
			{
				// Trimmed like GetAsLong, so " 7" gives 7 while "7x" or an overflowing value gives
				// def.
				return long.Parse(value.Trim());
			}
			catch(Exception)
			{
				return def;
			}
		}
	}
}
