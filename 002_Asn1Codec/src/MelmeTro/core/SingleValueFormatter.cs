/*
 * Base for formatters taking exactly one value: Format(string[], string[]) rejects zero or several
 * values and passes the single one, which may be null, to the abstract overload.
 */
using System;

namespace MelmeTro.Core
{
	public abstract class SingleValueFormatter
	{
		public abstract string Format(string value, string[] args);

		public string Format(string[] values, string[] args)
		{
			string result;

			try
			{
				if ( values.Length > 1 )
				{
					throw new OpException(FormatterUtil.GetName(this), "This formatter accepts only single valued attributes.");
				}

				if ( values.Length < 1 )
				{
					throw new OpException(FormatterUtil.GetName(this), "Attribute value is required.");
				}

				result = Format(values[0], args);
			}
			catch ( Exception e )
			{
				throw new OpException(FormatterUtil.GetName(this), FormatterUtil.GetMessage(e));
			}

			return result;
		}

		protected SingleValueFormatter()
		{
		}
	}
}
