/*
 * Returns the largest entry that JSON_SUM.GetValues yields from the arguments after each is
 * converted to a string, as a boxed double, or null when no entry is kept. Entries accepted by
 * StringUtil.aR are skipped. The others go through Converter.GetValueAsDouble, and any exception
 * there becomes a localized "not a numeric" function exception.
 */
using System;
using System.Collections;
using System.Data.Common;
using MelmeTro;
using Asn1Codec;

using MelmeTro.help.odata;

namespace EvdeFen.Functions
{
	/// \internal
	public class JSON_MAX : DbFunction
	{
		/// \internal
		public JSON_MAX() : base("JSON_MAX", 8, 1, 2)
		{
		}

		/// \internal
		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			string[] parms = new string[parameters.Length];
			for (int i = 0; i < parameters.Length; ++i)
			{
				object o = parameters[i];
				parms[i] = Converter.GetValueAsString(o, null);
			}

			ArrayList values = JSON_SUM.GetValues(parms);
			// max stays null until the first kept entry, so no sentinel value is needed; entries
			// 3, 7 and 5 leave 7.
			object max = null;
			foreach (string value in values)
			{
				if (!StringUtil.aR(value))
				{
					try
					{
						double nvalue = DbFunction.Converter.GetValueAsDouble(value, 0d);
						if (max == null)
							max = nvalue;
						else
						{
							if (nvalue > (double)max)
								max = nvalue;
						}
					}
					catch (Exception)
					{
						throw FunctionExceptions.Exception(
							"Function",
							FunctionExceptions.LocalizedMessage("The value {0} is not a numeric.", value));
					}
				}
			}

			return max;
		}
	}
}
