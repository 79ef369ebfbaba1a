/*
 * Averages the entries that JSON_SUM.GetValues yields from the arguments after each is converted
 * to a string. Each non-null entry is passed through StringUtil.rA and added to a running total.
 * An exception there becomes a localized "not a numeric" function exception naming the entry.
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
	public partial class JSON_AVG : DbFunction
	{
		/// \internal
		public JSON_AVG() : base("JSON_AVG", 8, 1, 2)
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
			double total = 0.0;
			int count = 0;
			foreach (object value in values)
			{
				// Null entries are skipped and do not count toward the divisor.
				if (value != null)
				{
					count++;
					string svalue = (string)value;
					
					try
					{
                        total += StringUtil.rA(svalue, 0d);
					}
					catch (Exception)
					{
						throw FunctionExceptions.Exception(
							"Function",
							FunctionExceptions.LocalizedMessage("The value {0} is not a numeric.", svalue));
					}
				}
			}

            // When no entry was counted, null is returned instead of dividing by zero.
            return (count == 0 ? null : (object)(total / count));
		}
	}
}
