/*
 * Base for formatters that require exactly one existing value: Format(string[], string[]) rejects
 * several values, no value or a null value, then delegates to the abstract single-value overload.
 */
using System;

namespace MelmeTro.Core
{
	public abstract class ExistingValueFormatter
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

				if ( values.Length < 1 || values[0] == null )
				{
					throw new OpException(FormatterUtil.GetName(this), "The attribute does not exist. This formatter cannot be called with non-existent attributes.");
				}

				result = Format(values[0], args);
			}
			catch ( Exception e )
			{
				throw new OpException(FormatterUtil.GetName(this), FormatterUtil.GetMessage(e));
			}

			return result;
		}

		protected ExistingValueFormatter()
		{
		}
	}
}
